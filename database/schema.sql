-- PostgreSQL 15 schema for ImportadorDA and its plug-ins (PluginFuncaoBrirobex,
-- PluginImportacaoJalberio, PluginImportacaoPeldavik), from the SQL text (Sql_Fb_Pg_*), the
-- FluentNHibernate maps and the entity classes.
--
-- Load into an empty database:
--   psql -v ON_ERROR_STOP=1 -d importador -f database/schema.sql
--
-- Rules: lower-case unquoted names; codigo integer keys; no foreign keys;
-- int -> integer, float -> real, DateTime -> timestamp, 'T'/'F' flags -> char(1),
-- byte[] -> bytea. NOT NULL only where the code reads the column into a
-- non-nullable property.
--
-- PluginImportacaoPeldavik writes date literals as 'dd.MM.yyyy' (controle_routes), so the
-- database needs DateStyle 'ISO, DMY'. ALTER DATABASE needs the database's name, so it is taken
-- from current_database(). It applies to sessions opened after this script.
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET DateStyle = %L', current_database(), 'ISO, DMY'); END $$;

-- =====================================================================
-- Sequences / generators
-- (created first: some tables use them as column defaults)
-- =====================================================================

CREATE SEQUENCE seq_linhas;                             -- ImportadorDA ImportadorLinhaMap (ImportadorDA never saves lines)
CREATE SEQUENCE seq_linhas_codigo;                      -- PluginImportacaoPeldavik ProximoCodigoLinha
CREATE SEQUENCE seq_linhas_enlaces;                     -- ImportadorDA ImportadorLinhaEnlaceMap
CREATE SEQUENCE seq_linhas_enlaces_codigo;              -- PluginImportacaoPeldavik TabelaFisicaEnlacesMap
CREATE SEQUENCE seq_linhas_enlaces_itinerarios;         -- ImportadorDA ImportadorLinhaEnlaceItinerarioMap
CREATE SEQUENCE seq_linhas_enlaces_itinerario_codigo;   -- PluginImportacaoPeldavik TabelaFisicaEnlacesItinerariosMap
CREATE SEQUENCE seq_tab_vert_repositorio_codigo;        -- ImportadorDA and PluginImportacaoPeldavik repository and group codes (one generator on Firebird)
CREATE SEQUENCE seq_integracao_controle_codigo;
CREATE SEQUENCE seq_integracao_tabelas_codigo;
CREATE SEQUENCE seq_integracao_logs_codigo;
CREATE SEQUENCE seq_tab_vert_rep_formas;
CREATE SEQUENCE seq_tab_vert_rep_indices_codigo;
CREATE SEQUENCE seq_tab_vert_rep_linhas_codigo;
CREATE SEQUENCE seq_formas;
CREATE SEQUENCE seq_linhas_itinerarios_codigo;          -- named in PluginImportacaoPeldavik, not used (itineraries take seq_linhas_entidades_codigo)
CREATE SEQUENCE seq_linhas_entidades_codigo;            -- linhas_entidades and linhas_itinerarios
CREATE SEQUENCE seq_linha_tabela_jornada_codigo;
CREATE SEQUENCE seq_linhas_jornadas_enlace;
CREATE SEQUENCE seq_linhas_it_coordenadas_codigo;
CREATE SEQUENCE seq_linhas_tabelas_codigo;
CREATE SEQUENCE seq_linhas_terminais_codigo;
CREATE SEQUENCE seq_linhas_tabelas_veiculos_codigo;
CREATE SEQUENCE seq_linhas_motorista_codigo;
CREATE SEQUENCE seq_linhas_cobradores_codigo;
CREATE SEQUENCE seq_veiculos_codigo;
CREATE SEQUENCE seq_veiculos_operacao_realizada_codigo; -- veiculos_operacao_realizada and veiculos_op_real_reproc
CREATE SEQUENCE seq_veiculos_op_real_reproc_codigo;     -- named in PluginImportacaoPeldavik, not used
CREATE SEQUENCE seq_veiculos_alarmes_codigo;
CREATE SEQUENCE seq_veiculos_alarmes_inf_din_codigo;
CREATE SEQUENCE seq_projetos_codigo;
CREATE SEQUENCE seq_projetos_linhas_codigo;
CREATE SEQUENCE seq_projetos_enlaces_codigo;
CREATE SEQUENCE seq_projetos_terminais_codigo;

-- PluginImportacaoJalberio: ProximoCodigo_* in its DAWrapper draw from the itinerario,
-- tabelas_dinamicas and registros sequences; the other two only feed column defaults.
CREATE SEQUENCE seq_tabelas_dinamicas_itinerario_codigo;
CREATE SEQUENCE seq_tabelas_dinamicas_veiculos_codigo;
CREATE SEQUENCE seq_tabelas_dinamicas_codigo;
CREATE SEQUENCE seq_tabelas_dinamicas_registros_codigo;
CREATE SEQUENCE seq_macros_tabela_dinamica_codigo;

-- =====================================================================
-- A. Vertical-table metadata (ImportadorDA, read)
-- =====================================================================

CREATE TABLE tabelas_verticais (
    codigo          integer PRIMARY KEY,
    descricao       varchar(100),          -- also the physical table name prefix: <descricao>__<codigo_tipo>
    codigo_tipo     integer NOT NULL,
    fisica          char(1),
    codigo_empresa  integer,
    apagado         char(1)
);

CREATE TABLE tab_vert_campos (
    codigo             integer PRIMARY KEY,
    codigo_tabela      integer,
    descricao          varchar(100),       -- also the physical column name prefix: <descricao>__c
    codigo_campo_tipo  integer NOT NULL,
    mascara            varchar(200),
    tamanho            integer,
    nome_amigavel      varchar(200),
    script             bytea,
    exclusivo          char(1),
    visivel            char(1),
    obrigatorio        char(1),
    label              char(1),
    apagado            char(1)
);

CREATE TABLE tab_vert_scripts (
    codigo         integer PRIMARY KEY,
    codigo_tabela  integer,
    codigo_tipo    integer,
    descricao      varchar(200),
    script         bytea,
    apagado        char(1)
);

CREATE TABLE tab_vert_indices (
    codigo         integer PRIMARY KEY,
    codigo_tabela  integer,
    apagado        char(1)
);

CREATE TABLE tab_vert_indices_campos (
    codigo         integer PRIMARY KEY,
    codigo_indice  integer,
    codigo_campo   integer,
    script         bytea,
    apagado        char(1)
);

CREATE TABLE tab_vert_associacao (
    codigo               integer PRIMARY KEY,
    codigo_tabela_pai    integer NOT NULL,
    codigo_tabela_filho  integer NOT NULL,
    codigo_campo_pai     integer NOT NULL,
    codigo_campo_filho   integer NOT NULL,
    apagado              char(1)
);

-- =====================================================================
-- B. Import control (ImportadorDA writes, PluginImportacaoPeldavik reads)
-- =====================================================================

CREATE TABLE integracao_controle (
    codigo                       integer PRIMARY KEY DEFAULT nextval('seq_integracao_controle_codigo'),
    vigencia_de                  timestamp,
    vigencia_ate                 timestamp,
    lote                         integer,
    status                       char(1),
    apagado                      char(1),
    codigo_empresa               integer,
    codigo_empresa_planejamento  integer
);

CREATE TABLE integracao_tabelas (
    codigo           integer PRIMARY KEY,
    codigo_controle  integer,
    codigo_tabela    integer
);

CREATE TABLE integracao_logs (
    codigo           integer PRIMARY KEY,
    codigo_controle  integer,
    mensagem         text,
    lote             integer,
    nivel            char(1),
    datahora         timestamp,
    codigo_tipo      integer,
    codigo_origem    integer
);

-- =====================================================================
-- C. Vertical repository (key/value store)
-- =====================================================================

CREATE TABLE tab_vert_repositorio (
    codigo           integer PRIMARY KEY DEFAULT nextval('seq_tab_vert_repositorio_codigo'),
    codigo_controle  integer,
    codigo_grupo     integer,
    codigo_pk_pai    integer,
    codigo_campo     integer,
    codigo_tabela    integer,
    valor_string     text,
    valor_inteiro    integer,
    valor_float      real,
    valor_datetime   timestamp,
    apagado          char(1)
);

CREATE TABLE tab_vert_rep_indices (
    codigo           integer PRIMARY KEY,
    codigo_indice    integer,
    codigo_tabela    integer,
    codigo_grupo     integer,
    codigo_controle  integer,
    indice           text,
    apagado          char(1)
);

CREATE TABLE tab_vert_rep_linhas (
    codigo        integer PRIMARY KEY,
    codigo_linha  integer,
    codigo_grupo  integer,
    apagado       char(1)
);

CREATE TABLE tab_vert_rep_formas (
    codigo        integer PRIMARY KEY DEFAULT nextval('seq_tab_vert_rep_formas'),
    codigo_forma  integer,
    codigo_grupo  integer,
    apagado       char(1)
);

-- =====================================================================
-- D. Shapes
-- =====================================================================

CREATE TABLE formas (
    codigo            integer PRIMARY KEY DEFAULT nextval('seq_formas'),
    codigoempresa     integer NOT NULL,
    descricao         varchar(200),
    identificador     varchar(100),
    centro_latitude   integer,
    centro_longitude  integer,
    apagado           char(1),
    status_forma      integer,
    tipo              integer,
    raio              integer
);

-- PluginImportacaoPeldavik maps formas_coordenadas and fusos_horarios with the default (identity) generator.
CREATE TABLE formas_coordenadas (
    codigo       integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
    codigoforma  integer NOT NULL,
    latitude     integer NOT NULL,
    longitude    integer NOT NULL,
    sequencia    integer NOT NULL
);

CREATE TABLE fusos_horarios (
    codigo         integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
    descricao      varchar(200),
    valor          integer NOT NULL,
    datahora_ini   timestamp NOT NULL,
    datahora_fim   timestamp NOT NULL,
    codigoempresa  integer NOT NULL,
    codigoforma    integer NOT NULL,
    apagado        char(1)
);

-- =====================================================================
-- E. Lines, links, itineraries (planning)
-- =====================================================================

-- Columns mapped by only ImportadorDA or only PluginImportacaoPeldavik stay nullable: the other one omits them.
CREATE TABLE linhas (
    codigo                       integer PRIMARY KEY,
    codigoempresa                integer,
    descricao                    varchar(200),
    identificador                varchar(100),
    apagado                      char(1),
    ativo                        char(1),
    vigencia_de                  timestamp,
    tipocomboio                  varchar(50),
    atualizado                   char(1),
    alarme_adiant_primeiro_rt    char(1),
    bus_criar_itinerario         char(1),
    bus_criar_ponto_onibus       char(1),
    bus_pto_onibus_homolog       char(1),
    ptobus_criar_aprendizado     char(1),
    ativo_antt                   char(1),
    bus_entr_saida_porta         char(1),
    maximo_adiantado_inicia_fcv  timestamp,
    codigo_linha_origem          integer,
    tempo_inicia_fcv_segundo_rt  timestamp,
    tempo_limite_ad              timestamp,
    tempo_limite_at              timestamp,
    maximo_atrasado_ativa_fcv    timestamp,
    tempo_set_rg_seguinte_hist   timestamp
);

CREATE TABLE linhas_enlaces (
    codigo                      integer PRIMARY KEY,
    codigolinha                 integer,
    codigogrupoentidadeini      integer,
    codigogrupoentidadefim      integer,
    identificador               varchar(100),
    descricao                   varchar(200),
    distanciatotal              integer,
    apagado                     char(1),
    ativo                       char(1),
    minerado                    char(1),
    terminal_saida              integer,
    vigencia_de                 timestamp,
    vigencia_ate                timestamp,
    identificador_guid          varchar(50),
    tolerancia_cheg_adiantada   timestamp,
    tolerancia_cheg_atrasada    timestamp,
    tolerancia_saida_adiantada  timestamp,
    tolerancia_saida_atrasada   timestamp,
    distancia_afastamento       integer,
    compressao_entrada_ativa    integer,
    compressao_entrada_inativa  integer,
    compressao_saida            integer
);

CREATE TABLE linhas_enlaces_itinerarios (
    codigo                    integer PRIMARY KEY,
    codigoenlace              integer,
    latitude                  integer,
    longitude                 integer,
    distancia                 integer,
    distanciapercentual       real,
    sequencia                 integer,
    calcula_tempo             char(1),
    proximo_terminal_visivel  char(1)
);

CREATE TABLE linhas_entidades (
    codigo               integer PRIMARY KEY,
    codigolinha          integer NOT NULL,
    codigogrupoentidade  integer NOT NULL,
    tipo                 integer,
    vigencia_de          timestamp,
    apagado              char(1)
);

CREATE TABLE linhas_itinerarios (
    codigo       integer PRIMARY KEY,
    codigolinha  integer,
    apagado      char(1),
    vigencia_de  timestamp
);

CREATE TABLE linhas_it_coordenadas (
    codigo            integer PRIMARY KEY,
    codigoitinerario  integer,
    latitude          integer,
    longitude         integer,
    sequencia         integer
);

CREATE TABLE linhas_tabelas_jornadas (
    codigo                   integer PRIMARY KEY,
    codigo_linha             integer,
    apagado                  char(1),
    codigo_grupo             integer,
    quantidade_viagens       real,
    feriados                 char(1),
    domingo                  char(1),
    segunda                  char(1),
    terca                    char(1),
    quarta                   char(1),
    quinta                   char(1),
    sexta                    char(1),
    sabado                   char(1),
    jornada_dalnolia_routes  char(1),
    codigo_grupo_controle    integer,
    codigo_veiculo           integer
);

-- hora_chegada / hora_saida receive strings such as '00:00': not time.
CREATE TABLE linhas_jornadas_enlace (
    codigo                       integer PRIMARY KEY,
    codigo_jornada               integer,
    apagado                      char(1),
    codigo_linhas_enlace         integer,
    hora_chegada                 varchar(20),
    identificador_linhas_enlace  varchar(100),
    id_guid_linhas_enlaces       varchar(50),
    hora_saida                   varchar(20),
    ordem                        integer
);

-- Only a raw UPDATE touches it; codigo is a surrogate key.
CREATE TABLE controle_routes (
    codigo                    integer PRIMARY KEY,
    codigolinhatabelajornada  integer,
    data_execucao             date,
    codigolinha               varchar(100),
    codigotabela              varchar(100),
    codigojornada             varchar(100)
);

-- =====================================================================
-- F. Timetable execution (FCV) — PluginImportacaoPeldavik
-- =====================================================================

CREATE TABLE linhas_tabelas (
    codigo                         integer PRIMARY KEY,
    codigo_empresa                 integer,
    identificador_linha            varchar(100),
    identificador_tabela           varchar(100),
    identificador_jornada          varchar(100),
    descricao_linha                varchar(200),
    data_execucao                  date,
    data_hora_ativacao             timestamp,
    viagens                        real,
    tipo_veiculo                   varchar(100),
    data_hora_inicio               timestamp,
    data_hora_inicio_gmt           timestamp,
    codigo_linha                   integer,
    carregado                      char(1),
    status_remocao                 char(1),
    data_hora_fim_previsto         timestamp,
    data_hora_fim_previsto_gmt     timestamp,
    data_hora_fim_realizado        timestamp,
    atualizado                     char(1),
    tipo_fim_realizado             integer,
    data_hora_insercao             timestamp NOT NULL,
    cancelado                      char(1),
    troca                          char(1),
    codigo_linha_integracao        integer,
    codigo_operacao                integer,
    status_integracao              integer,
    codigo_grupo_linha             integer,
    identificador_integra_cliente  varchar(100),
    codigo_routes                  integer
);

CREATE TABLE linhas_terminais (
    codigo                           integer PRIMARY KEY,
    codigo_linhas_tabelas            integer NOT NULL,
    descricao_terminal               varchar(200),
    terminal_vigente                 char(1),
    identificador_terminal           varchar(100),
    identificador_proximo_terminal   varchar(100),
    codigo_grupo_entidade            integer NOT NULL,
    hora_prevista_chegada            timestamp,
    hora_prevista_saida              timestamp,
    hora_prevista_chegada_gmt        timestamp,
    hora_prevista_saida_gmt          timestamp,
    hora_realizada_chegada           timestamp,
    hora_realizada_saida             timestamp,
    identificador_itinerario         varchar(100),
    chegada_anulada                  char(1),
    saida_anulada                    char(1),
    linha_tabela_origem              integer,
    codigo_linha                     integer,
    codigo_linha_integracao          integer,
    codigo_operacao                  integer,
    identificador_linha              varchar(100),
    terminal_avulso                  char(1),
    descricao_linha                  varchar(200),
    codigo_grupo_linha               integer,
    sentido                          varchar(100),
    garagem                          char(1),
    identificador_motorista          varchar(100),
    identificador_motorista_entrada  varchar(100),
    identificador_motorista_saida    varchar(100),
    distancia_enlace                 integer
);

CREATE TABLE linhas_tabelas_veiculos (
    codigo                 integer PRIMARY KEY,
    codigo_veiculo         integer NOT NULL,
    identificador_veiculo  varchar(100),
    codigo_linha_tabela    integer NOT NULL
);

CREATE TABLE linhas_motorista (
    codigo                   integer PRIMARY KEY,
    codigo_linhas_tabelas    integer NOT NULL,
    identificador_motorista  varchar(100),
    entrada_prevista         timestamp,
    descricao_motorista      varchar(200),
    saida_prevista           timestamp
);

CREATE TABLE linhas_cobradores (
    codigo                  integer PRIMARY KEY,
    codigo_linhas_tabelas   integer NOT NULL,
    identificador_cobrador  varchar(100),
    entrada_prevista        timestamp,
    descricao_cobrador      varchar(200),
    saida_prevista          timestamp
);

-- =====================================================================
-- G. Vehicles, operations, alarms — PluginImportacaoPeldavik
-- =====================================================================

-- PluginImportacaoJalberio looks a vehicle up by placa. The last three columns exist only
-- because TabelaFisicaVeiculosMap maps them; the SQL that reads vehicles uses those names as
-- aliases of other columns (v.utiliza_operacao_temporeal, empresas, operacoes).
CREATE TABLE veiculos (
    codigo                      integer PRIMARY KEY,
    codigoempresa               integer,
    identificador               varchar(100),
    descricao                   varchar(200),
    placa                       varchar(20),
    utiliza_operacao_temporeal  char(1),
    apagado                     char(1),
    veiculo_usa_temporeal       char(1),
    empresa_usa_temporeal       char(1),
    codigo_operacao             integer
);

CREATE TABLE gruposcontrole_veiculos (
    codigo               integer PRIMARY KEY,
    codigoveiculo        integer,
    codigogrupocontrole  integer,
    codigooperacoes      integer
);

CREATE TABLE gruposcontrole (
    codigo   integer PRIMARY KEY,
    apagado  char(1)
);

CREATE TABLE operacoes_tecnologia (
    codigo           integer PRIMARY KEY,
    codigooperacoes  integer
);

-- PluginImportacaoJalberio looks an operation up by descricao.
CREATE TABLE operacoes (
    codigo         integer PRIMARY KEY,
    descricao      varchar(200),
    codigoempresa  integer,
    apagado        char(1)
);

CREATE TABLE veiculos_operacao_realizada (
    codigo                        integer PRIMARY KEY,
    codigo_veiculo                integer NOT NULL,
    codigo_operacao               integer NOT NULL,
    data_hora_ini                 timestamp,
    data_hora_fim                 timestamp,
    data_hora_ultima_atualizacao  timestamp,
    codigo_linha_tabela           integer,
    codigo_origem                 integer,
    apagado                       char(1)
);

CREATE TABLE veiculos_op_real_reproc (
    codigo                   integer PRIMARY KEY,
    codigo_veiculos_op_real  integer,
    processado               char(1)
);

CREATE TABLE veiculos_alarmes (
    codigo                           integer PRIMARY KEY,
    datahora_alarme                  timestamp NOT NULL,
    regra_origem                     integer NOT NULL,
    codigolinha                      integer NOT NULL,
    codigoregistroterminal           integer NOT NULL,
    status                           char(1),
    codigoregistroterminal_ocorrenc  integer NOT NULL,
    codigoveiculo                    integer
);

-- Read with "select vaid.*": keep exactly these three columns.
CREATE TABLE veiculos_alarmes_inf_din (
    codigo                   integer PRIMARY KEY,
    codigo_veiculos_alarmes  integer NOT NULL,
    informacao               text
);

-- =====================================================================
-- H. Companies and links (vinculações) — PluginImportacaoPeldavik
-- =====================================================================

CREATE TABLE empresas (
    codigo                           integer PRIMARY KEY,
    codigo_operacao_deslocamento     integer,
    utiliza_operacao_temporeal       char(1),
    bus_terminal_saida               integer,
    bus_compressao_entlinha_ativa    integer,
    bus_compressao_entlinha_inativa  integer,
    bus_compressao_saida             integer,
    bus_distancia_afastamento        integer,
    bus_tolerancia_cheg_adiantada    timestamp,
    bus_tolerancia_cheg_atrasada     timestamp,
    bus_tolerancia_saida_adiantada   timestamp,
    bus_tolerancia_saida_atrasada    timestamp,
    bus_tempo_inicia_fcv_segundo_rt  timestamp,
    bus_maximo_atrasado_ativa_fcv    timestamp,
    bus_tempo_limite_ad              timestamp,
    bus_tempo_limite_at              timestamp,
    bus_maximo_adiantado_inicia_fcv  timestamp,
    bus_tempo_set_rg_seguinte_hist   timestamp,
    bus_alarme_adiant_primeiro_rt    char(1),
    gmt_default                      integer NOT NULL
);

CREATE TABLE vinculacoes_tabelas (
    codigo  integer PRIMARY KEY
);

CREATE TABLE vinculacoes_agrupamentos (
    codigo                    integer PRIMARY KEY,
    codigo_vinculacao_tabela  integer,
    apagado                   char(1)
);

-- codigo is a surrogate key (the code never names it).
CREATE TABLE vinculacoes_registros (
    codigo                         integer PRIMARY KEY,
    codigo_vinculacao_agrupamento  integer,
    codigo_registro_pai            integer,
    codigo_registro_fisico         integer,
    codigo_grupo_pai               integer,
    codigo_grupo_filho             integer,
    data_desvinculacao             timestamp,
    apagado                        char(1)
);

-- =====================================================================
-- I. Projects — PluginImportacaoPeldavik
-- =====================================================================

CREATE TABLE projetos (
    codigo                 integer PRIMARY KEY,
    identificador_linha    varchar(100),
    identificador_tabela   varchar(100),
    identificador_jornada  varchar(100),
    data_hora_criacao      timestamp,
    atualizado             char(1),
    codigo_empresa         integer,
    apagado                char(1)
);

CREATE TABLE projetos_linhas (
    codigo          integer PRIMARY KEY,
    codigo_projeto  integer,
    identificador   varchar(100),
    descricao       varchar(200),
    apagado         char(1)
);

CREATE TABLE projetos_enlaces (
    codigo                 integer PRIMARY KEY,
    codigo_projeto_linha   integer,
    codigo_grupo_inicial   integer,
    codigo_grupo_final     integer,
    identificador_inicial  varchar(100),
    identificador_final    varchar(100),
    identificador_enlace   varchar(100),
    apagado                char(1)
);

CREATE TABLE projetos_terminais (
    codigo                 integer PRIMARY KEY,
    codigo_projeto         integer,
    codigo_grupo_entidade  integer,
    apagado                char(1)
);

-- =====================================================================
-- J. Sectors — PluginFuncaoBrirobex (same database, through PluginImportacaoPeldavik's session factory)
-- =====================================================================

CREATE TABLE setores (
    codigo             integer PRIMARY KEY,
    descricao          varchar(200),
    apelido            varchar(100),
    chave_estrangeira  varchar(100),
    codigotipo         integer,
    codigomacrosetor   integer,
    apagado            char(1)
);

CREATE TABLE setores_tipo (
    codigo             integer PRIMARY KEY,
    apagado            char(1),
    chave_estrangeira  varchar(100)
);

CREATE TABLE macrosetores (
    codigo         integer PRIMARY KEY,
    descricao      varchar(200),
    apelido        varchar(100),
    apagado        char(1),
    codigoempresa  integer
);

CREATE TABLE setores_areas (
    codigo       integer PRIMARY KEY,
    codigosetor  integer
);

CREATE TABLE setores_areas_coordenadas (
    codigo      integer PRIMARY KEY,
    codigoarea  integer NOT NULL,
    latitude    integer,
    longitude   integer
);

-- =====================================================================
-- K. Dynamic physical tables
-- =====================================================================
-- One table <tabelas_verticais.descricao>__<codigo_tipo> per tabelas_verticais row
-- with fisica = 'T' (e.g. trocaveiculoimp__3), created per deployment from the
-- metadata, so none is created here. Each needs:
--   codigo integer with a DEFAULT (the INSERT omits it), codigo_controle integer,
--   one <tab_vert_campos.descricao>__c column per field: date for ListaSelecao,
--   timestamp for ListaSelecaoCondicional, text/varchar for every other field.

-- =====================================================================
-- L. PluginImportacaoJalberio — tables from its row classes
-- =====================================================================

CREATE TABLE tabelas_dinamicas_itinerario (
    codigo                    integer PRIMARY KEY DEFAULT nextval('seq_tabelas_dinamicas_itinerario_codigo'),
    identificador_itinerario  varchar(100),
    descricao_itinerario      varchar(200),
    status                    varchar(20),     -- 'NIN' / 'INI' / 'FIM' by default (PluginImportacaoJalberio Config)
    datahora_geracao          timestamp,
    situacao_atual            varchar(20),     -- 'ATI' / 'SUS' by default
    operacao                  integer,
    periodo_exe_rota_ini      timestamp,
    periodo_exe_rota_fim      timestamp
);

-- The controller never sets CODIGO for this row: the default supplies it.
CREATE TABLE tabelas_dinamicas_veiculos (
    codigo             integer PRIMARY KEY DEFAULT nextval('seq_tabelas_dinamicas_veiculos_codigo'),
    codigo_veiculo     integer,
    ativo              char(1),
    codigo_itinerario  integer
);

CREATE TABLE tabelas_dinamicas (
    codigo                 integer PRIMARY KEY DEFAULT nextval('seq_tabelas_dinamicas_codigo'),
    posicao                varchar(100),
    tipo                   integer,
    modelo                 integer,
    regra                  integer,
    nivel                  integer,
    datahora_geracao       timestamp,
    exige_sequencia        char(1),
    visualizacao_circular  char(1),
    execucao_imediata      char(1),
    codigo_itinerario      integer
);

CREATE TABLE tabelas_dinamicas_registros (
    codigo                     integer PRIMARY KEY DEFAULT nextval('seq_tabelas_dinamicas_registros_codigo'),
    codigo_tabelas_dinamicas   integer,
    latitude                   integer,
    longitude                  integer,
    codigo_grupo               integer,
    codigo_campo               integer,
    valor_retorno              varchar(100),
    texto_exibicao             varchar(500),
    selecionado                char(1),
    inicio_descarga            char(1),
    fim_descarga               char(1),
    texto_relatorio            varchar(500),
    texto_descricao_relatorio  varchar(500),
    executado                  char(1)
);

-- Template row, read only by PluginImportacaoJalberio.
CREATE TABLE macros_tabela_dinamica (
    codigo                 integer PRIMARY KEY DEFAULT nextval('seq_macros_tabela_dinamica_codigo'),
    codigo_macro_arvore    integer NOT NULL,
    script_sql_teclado     text,
    script_sql_pnd         text,
    modelo                 integer,
    tipo                   integer,
    nivel                  integer,
    visualizacao_circular  char(1),
    execucao_imediata      char(1),
    exige_sequencia        char(1),
    regra                  integer,
    posicao                varchar(100),
    descricao_campo_referencia  varchar(100)   -- DescricaoCampoReferencia ('CD CLIENTE')
);

-- The macro (codigo_macro_arvore) a template belongs to: found by its descricao
-- (DescricaoMacro, 'RSS_SP') in the tree of the operation (operacoes.descricao).
CREATE TABLE macros_arvore (
    codigo           integer PRIMARY KEY,
    codigo_operacao  integer,
    descricao        varchar(100)
);
