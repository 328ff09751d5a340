/*
 * Data access for the import, through a single lazily created instance. It reads batch rows
 * through DAWrapperPluginImpPeldavik, looks up operation, vehicle and macro template codes
 * filtered by Configuracao.CodigoEmpresa, draws new codes from database sequences, and inserts the
 * four dynamic-table row types with native SQL. Inserts run on a session and transaction kept in
 * instance fields. IniciarTransacao opens them, and AplicarTransacao or CancelarTransacao ends
 * them and closes the session, so calls must follow that order; each instance has at most one
 * transaction open at a time.
 */
using Importador.Common;
using Importador.Common.Sql_Fb_Pg;
using NHibernate;
using PluginImportacaoJalberio.Config;
using PluginImportacaoJalberio.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using DAWrapperPluginImpPeldavik = PluginImportacaoPeldavik.Model.DAWrapperPluginImpPeldavik;
using NHibernateConfig = PluginImportacaoPeldavik.NHibernateConfig;


namespace PluginImportacaoJalberio.Model
{
    public class DAWrapper
        : RepositoryNHibernate, IProvedorDAO
    {
        /// <summary>
        /// Shared by every caller of Instancia, along with the session and transaction fields
        /// below.
        /// </summary>
        private static DAWrapper s_Instancia;
        private ISession m_Sessao;
        /// <summary>
        /// Null whenever no transaction is open; FecharSessao clears this field and m_Sessao
        /// together.
        /// </summary>
        private ITransaction m_Transacao;

        public static DAWrapper Instancia
        {
            // Created on the first read and reused from then on.
            get
            {
                if (s_Instancia == null)
                    s_Instancia = new DAWrapper();

                return s_Instancia;
            }
        }

        /// <summary>
        /// As in PluginFuncaoBrirobex, sessions come from PluginImportacaoPeldavik's factory (the
        /// same database, CommonConfig.bd); only native SQL is used, so no maps of this plug-in
        /// are needed.
        /// </summary>
        public override ISession NewSession
        {
            get { return NHibernateConfig.PluginImpPeldavikSessionFactory.AbrirSession(); }
        }

        public List<RegistroHorizontalEntity> CarregarRegistros(TabelaEntity tabela, int codigoLote)
        {
            // Lidos como o PluginImportacaoPeldavik lê os registros de um lote: as linhas verticais
            // agrupadas por codigo_grupo, as tabelas físicas pelo host.
            return DAWrapperPluginImpPeldavik.Instancia.CarregarRegistros(tabela, new LoteEntity() { Codigo = codigoLote });
        }

        public int? CarregarCodigoOperacao(string descricaoOperacao)
        {
            string sql = @"
                select o.codigo from operacoes o
                where o.descricao = :descricao and o.codigoempresa = :codigo_empresa and o.apagado = 'F'";

            // Yields null when no undeleted operation of the current company has this exact
            // description.
            TabelaFisicaRecuperarCodigoOperacao operacao = SelectSqlUniqueResult<TabelaFisicaRecuperarCodigoOperacao>(sql,
                new { descricao = descricaoOperacao, codigo_empresa = Configuracao.CodigoEmpresa });

            return operacao == null ? (int?)null : operacao.CODIGO;
        }

        public int? CarregarCodigoVeiculo(string placaVeiculo)
        {
            string sql = @"
                select v.codigo from veiculos v
                where v.placa = :placa and v.codigoempresa = :codigo_empresa and v.apagado = 'F'";

            // Matches the plate exactly, skipping deleted vehicles and those of other companies;
            // yields null when none match.
            TabelaFisicaRecuperarCodigoVeiculo veiculo = SelectSqlUniqueResult<TabelaFisicaRecuperarCodigoVeiculo>(sql,
                new { placa = placaVeiculo, codigo_empresa = Configuracao.CodigoEmpresa });

            return veiculo == null ? (int?)null : veiculo.CODIGO;
        }

        /// <summary>
        /// O modelo pertence à macro (macros_arvore, pela descrição) da árvore da operação (pela
        /// descrição) e tem o campo de referência informado.
        /// </summary>
        public TabelaFisica_MACROS_TABELA_DINAMICA CarregarMacrosTabelasDinamicas(string descOperacao, string campoReferencia, string descMacro)
        {
            string sql = @"
                select mtd.* from macros_tabela_dinamica mtd
                    inner join macros_arvore ma on ma.codigo = mtd.codigo_macro_arvore
                    inner join operacoes o on o.codigo = ma.codigo_operacao
                where
                    o.descricao = :desc_operacao
                    and o.codigoempresa = :codigo_empresa
                    and o.apagado = 'F'
                    and mtd.descricao_campo_referencia = :campo_referencia
                    and ma.descricao = :desc_macro
                order by mtd.codigo";

            // Only templates under an undeleted operation of the current company qualify; the four
            // conditions together pick the template.
            return SelectSqlUniqueResult<TabelaFisica_MACROS_TABELA_DINAMICA>(sql,
                new { desc_operacao = descOperacao, codigo_empresa = Configuracao.CodigoEmpresa, campo_referencia = campoReferencia, desc_macro = descMacro });
        }

        /// <summary>
        /// Uma sessão e uma transação por veículo; as inserções usam esta sessão.
        /// </summary>
        public void IniciarTransacao()
        {
            // Rolls back and closes whatever is still open, so inserts from an unfinished
            // transaction never join the next one.
            CancelarTransacao();
            m_Sessao = NewSession;
            m_Transacao = m_Sessao.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public void AplicarTransacao()
        {
            // If Commit throws, FecharSessao is skipped and the session stays open until
            // CancelarTransacao or the next IniciarTransacao closes it.
            m_Transacao.Commit();
            FecharSessao();
        }
        
        public void CancelarTransacao()
        {
            // The IsActive check lets this run after a commit, or when nothing is open; in those
            // cases it only clears the fields.
            if (m_Transacao != null && m_Transacao.IsActive)
                m_Transacao.Rollback();
            FecharSessao();
        }

        private void FecharSessao()
        {
            // Clearing both fields afterwards means IsActive is never checked on a transaction
            // whose session has been disposed.
            if (m_Sessao != null)
                m_Sessao.Dispose();
            m_Sessao = null;
            m_Transacao = null;
        }

        /// <summary>
        /// Cada :param recebe a propriedade da linha de mesmo nome.
        /// </summary>
        private void Inserir(string sql, object linha)
        {
            // Runs on m_Sessao, so it must be called between IniciarTransacao and AplicarTransacao
            // or CancelarTransacao; outside that window the session is null.
            Consulta(m_Sessao, sql, linha).ExecuteUpdate();
        }

        public void Inserir_TABELAS_DINAMICAS_ITINERARIO(TabelaFisica_TABELAS_DINAMICAS_ITINERARIO tab_din_itinerario) 
        {
            Inserir(@"
                insert into tabelas_dinamicas_itinerario
                    (codigo, identificador_itinerario, descricao_itinerario, status, datahora_geracao, situacao_atual, operacao, periodo_exe_rota_ini, periodo_exe_rota_fim)
                values
                    (:codigo, :identificador_itinerario, :descricao_itinerario, :status, :datahora_geracao, :situacao_atual, :operacao, :periodo_exe_rota_ini, :periodo_exe_rota_fim)",
                tab_din_itinerario);
        }

        /// <summary>
        /// O controller não define CODIGO desta linha: o valor padrão da coluna o fornece.
        /// </summary>
        public void Inserir_TABELAS_DINAMICAS_VEICULO(TabelaFisica_TABELAS_DINAMICAS_VEICULOS tab_din_veiculo)
        {
            // The column list has no codigo placeholder, so the row's CODIGO property, 0 when
            // unset, is never bound.
            Inserir(@"
                insert into tabelas_dinamicas_veiculos
                    (codigo_veiculo, ativo, codigo_itinerario)
                values
                    (:codigo_veiculo, :ativo, :codigo_itinerario)",
                tab_din_veiculo);
        }

        public void Inserir_TABELAS_DINAMICAS(TabelaFisica_TABELAS_DINAMICAS tabDinamica)
        {
            Inserir(@"
                insert into tabelas_dinamicas
                    (codigo, posicao, tipo, modelo, regra, nivel, datahora_geracao, exige_sequencia, visualizacao_circular, execucao_imediata, codigo_itinerario)
                values
                    (:codigo, :posicao, :tipo, :modelo, :regra, :nivel, :datahora_geracao, :exige_sequencia, :visualizacao_circular, :execucao_imediata, :codigo_itinerario)",
                tabDinamica);
        }

        public void Inserir_TABELAS_DINAMICAS_REGISTRO(TabelaFisica_TABELAS_DINAMICAS_REGISTROS tab_din_registro) 
        {
            // Every registro insert refers to an existing tabelas_dinamicas row through
            // codigo_tabelas_dinamicas, so it must follow Inserir_TABELAS_DINAMICAS in the same
            // transaction.
            Inserir(@"
                insert into tabelas_dinamicas_registros
                    (codigo, codigo_tabelas_dinamicas, latitude, longitude, codigo_grupo, codigo_campo, valor_retorno, texto_exibicao,
                     selecionado, inicio_descarga, fim_descarga, texto_relatorio, texto_descricao_relatorio, executado)
                values
                    (:codigo, :codigo_tabelas_dinamicas, :latitude, :longitude, :codigo_grupo, :codigo_campo, :valor_retorno, :texto_exibicao,
                     :selecionado, :inicio_descarga, :fim_descarga, :texto_relatorio, :texto_descricao_relatorio, :executado)",
                tab_din_registro);
        }

        public int ProximoCodigo_TABELAS_DINAMICAS_ITINERARIO() 
        {
            return ProximoCodigo("SEQ_TABELAS_DINAMICAS_ITINERARIO_CODIGO");
        }

        public int ProximoCodigo_TABELAS_DINAMICAS_REGISTRO() 
        {
            return ProximoCodigo("SEQ_TABELAS_DINAMICAS_REGISTROS_CODIGO");
        }

        public int ProximoCodigo_TABELAS_DINAMICAS() 
        {
            return ProximoCodigo("SEQ_TABELAS_DINAMICAS_CODIGO");
        }

        private int ProximoCodigo(string sequence)
        {
            // Puts the sequence name into the IncrementaSequence_Generator.Sql template and
            // converts the single result to int; no session argument is passed to this query.
            string sql = string.Format(IncrementaSequence_Generator.Sql, sequence);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }
    }
}
