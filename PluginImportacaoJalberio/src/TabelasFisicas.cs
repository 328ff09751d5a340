/*
 * Plain row classes that mirror database tables and query results. They include lookup holders
 * with a single CODIGO, the macro template read by "select mtd.*", the four dynamic-table rows
 * whose properties fill the named placeholders of DAWrapper's inserts, and two vertical-table
 * value rows of identical shape. None of them has behaviour.
 */
using System;

namespace PluginImportacaoJalberio
{
    public class TabelaFisicaProximoCodigo_TABELAS_DINAMICAS
    {
        public long CODIGO { get; set; }
    }

    public class TabelaFisicaProximoCodigo_TABELAS_DINAMICAS_ITINERARIO
    {
        public long CODIGO { get; set; }
    }

    public class TabelaFisicaProximoCodigo_TABELAS_DINAMICAS_REGISTRO
    {
        public long CODIGO { get; set; }
    }

    public class TabelaFisicaRecuperarCodigoOperacao
    {
        /// <summary>
        /// Result shape for the single-column codigo select in CarregarCodigoOperacao; when no row
        /// matches, the caller gets null instead of an instance.
        /// </summary>
        public int CODIGO { get; set; }
    }

    public class TabelaFisicaRecuperarCodigoVeiculo
    {
        /// <summary>
        /// Result shape for the codigo select in CarregarCodigoVeiculo, read in the same way.
        /// </summary>
        public int CODIGO { get; set; }
    }

    public class TabelaFisica_MACROS_TABELA_DINAMICA
    {
        /// <summary>
        /// Loaded by CarregarMacrosTabelasDinamicas. ImportacaoController copies POSICAO, TIPO,
        /// MODELO, REGRA, EXIGE_SEQUENCIA, VISUALIZACAO_CIRCULAR and EXECUCAO_IMEDIATA into each
        /// new TABELAS_DINAMICAS row, while NIVEL comes from configuration instead.
        /// </summary>
        public int CODIGO { get; set; }
        public int CODIGO_MACRO_ARVORE { get; set; }
        public string SCRIPT_SQL_TECLADO { get; set; }
        public string SCRIPT_SQL_PND { get; set; }
        public int? MODELO { get; set; }
        public int? TIPO { get; set; }
        public int? NIVEL { get; set; }
        public string VISUALIZACAO_CIRCULAR { get; set; }
        public string EXECUCAO_IMEDIATA { get; set; }
        public string EXIGE_SEQUENCIA { get; set; }
        public int? REGRA { get; set; }
        public string POSICAO { get; set; }
    }

/* -----------------------------------
 * Ordem de inserção na tabela TABELAS_DINAMICAS:
 *   1 - TABELAS_DINAMICAS_ITINERARIO
 *   2 - TABELAS_DINAMICAS_VEICULOS
 *   3 - TABELAS DINAMICAS
 *   4 - TABELAS_DINAMICAS_REGISTRO
 * ------------------------------------
 */    

    public class TabelaFisica_TABELAS_DINAMICAS
    {
        /// <summary>
        /// Drawn from SEQ_TABELAS_DINAMICAS_CODIGO; each TABELAS_DINAMICAS_REGISTROS row of the
        /// same vehicle stores it as CODIGO_TABELAS_DINAMICAS.
        /// </summary>
        public int CODIGO { get; set; }
        public string POSICAO { get; set; }
        public int? TIPO { get; set; }
        public int? MODELO { get; set; }
        public int? REGRA { get; set; }
        /// <summary>
        /// Filled from Configuracao.CampoNivelTabelasDinamicas, not from the template.
        /// </summary>
        public int? NIVEL { get; set; }
        public DateTime? DATAHORA_GERACAO { get; set; }
        public string EXIGE_SEQUENCIA { get; set; }
        public string VISUALIZACAO_CIRCULAR { get; set; }
        public string EXECUCAO_IMEDIATA { get; set; }
        /// <summary>
        /// Links the table to the itinerary created earlier in the same transaction.
        /// </summary>
        public int CODIGO_ITINERARIO { get; set; }
    }

    public class TabelaFisica_TABELAS_DINAMICAS_ITINERARIO
    {
        /// <summary>
        /// Drawn before any other insert, since the vehicle link and the dynamic table store it as
        /// CODIGO_ITINERARIO.
        /// </summary>
        public int CODIGO { get; set; }
        public string IDENTIFICADOR_ITINERARIO { get; set; }
        public string DESCRICAO_ITINERARIO { get; set; }
        /// <summary>
        /// Holds the configured NAOINICIADO code for new rows; SITUACAO_ATUAL likewise holds the
        /// configured ATIVO code.
        /// </summary>
        public string STATUS { get; set; }
        public DateTime? DATAHORA_GERACAO { get; set; }
        public string SITUACAO_ATUAL { get; set; }
        /// <summary>
        /// Null when no operation matches the configured description.
        /// </summary>
        public int? OPERACAO { get; set; }
        public DateTime? PERIODO_EXE_ROTA_INI { get; set; }
        public DateTime? PERIODO_EXE_ROTA_FIM { get; set; }
    }

    public class TabelaFisica_TABELAS_DINAMICAS_REGISTROS
    {
        /// <summary>
        /// Also written out as text in VALOR_RETORNO.
        /// </summary>
        public int CODIGO { get; set; }
        public int CODIGO_TABELAS_DINAMICAS { get; set; }
        /// <summary>
        /// The controller sets both coordinates to 0.
        /// </summary>
        public int? LATITUDE { get; set; }
        public int? LONGITUDE { get; set; }
        public int? CODIGO_GRUPO { get; set; }
        /// <summary>
        /// Always the configured CD_CAMPO_PK_INTERNA.
        /// </summary>
        public int? CODIGO_CAMPO { get; set; }
        public string VALOR_RETORNO { get; set; }
        public string TEXTO_EXIBICAO { get; set; }
        /// <summary>
        /// Single-character flags; the controller writes "F" into SELECIONADO, INICIO_DESCARGA,
        /// FIM_DESCARGA and EXECUTADO.
        /// </summary>
        public string SELECIONADO { get; set; }
        public string INICIO_DESCARGA { get; set; }
        public string FIM_DESCARGA { get; set; }
        public string TEXTO_RELATORIO { get; set; }
        public string TEXTO_DESCRICAO_RELATORIO { get; set; }
        public string EXECUTADO { get; set; }
    }

    public class TabelaFisica_TABELAS_DINAMICAS_VEICULOS
    {
        /// <summary>
        /// Left unset by the controller and absent from the insert's column list.
        /// </summary>
        public int CODIGO { get; set; }
        public int CODIGO_VEICULO { get; set; }
        /// <summary>
        /// The controller writes "F" for every linked vehicle.
        /// </summary>
        public string ATIVO { get; set; }
        public int CODIGO_ITINERARIO { get; set; }
    }

    public class TabelaVerticalRegistrosLote
    {
        /// <summary>
        /// Four typed value slots (VALOR_STRING, VALOR_INTEIRO, VALOR_FLOAT, VALOR_DATETIME) sit
        /// beside control, group, parent, field and table codes; TabelaVerticalRegistrosTabela has
        /// the same properties.
        /// </summary>
        public int CODIGO { get; set; }
        public int? CODIGO_CONTROLE { get; set; }
        public int? CODIGO_GRUPO { get; set; }
        public int? CODIGO_PK_PAI { get; set; }
        public int? CODIGO_CAMPO { get; set; }
        public int? CODIGO_TABELA { get; set; }
        public string VALOR_STRING { get; set; }
        public int? VALOR_INTEIRO { get; set; }
        public float? VALOR_FLOAT { get; set; }
        public DateTime? VALOR_DATETIME { get; set; }
        public string APAGADO { get; set; } // T=true, F=false
    }

    public class TabelaVerticalRegistrosTabela
    {
        public int CODIGO { get; set; }
        public int? CODIGO_CONTROLE { get; set; }
        public int? CODIGO_GRUPO { get; set; }
        public int? CODIGO_PK_PAI { get; set; }
        public int? CODIGO_CAMPO { get; set; }
        public int? CODIGO_TABELA { get; set; }
        public string VALOR_STRING { get; set; }
        public int? VALOR_INTEIRO { get; set; }
        public float? VALOR_FLOAT { get; set; }
        public DateTime? VALOR_DATETIME { get; set; }
        public string APAGADO { get; set; }
    }
}
