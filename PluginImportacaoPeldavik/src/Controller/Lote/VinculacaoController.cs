/*
 * Assigns an operation code to each imported line's header and/or terminals. The lookup strategy
 * depends on the configured operation model: by the operation description carried in the record,
 * by the entity or line identifier for single-line jornadas, or per terminal line group for
 * multi-line ones. Every lookup that finds nothing writes a non-fatal inconformity log and falls
 * back to the operation of the line's vehicle. In the whole-line fallback without a vehicle, a
 * configured jornada description field makes it pick a "FRETAMENTO" operation, and the log entry
 * is written either way. Results are written directly into the LinhaEntity objects passed in.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Enum;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Controller.Lote
{
    internal class VinculacaoController
    {
        /// <summary>
        /// Read-only here: holds the operation and binding indexes used for lookups.
        /// </summary>
        private IndiceEntity m_Indice;
        private IProvedorDAO m_DAO;
        /// <summary>
        /// Batch passed to every log entry written.
        /// </summary>
        private LoteEntity m_Lote;

        #region CONSTRUTOR

        public VinculacaoController(LoteEntity lote, IndiceEntity indice, IProvedorDAO dao)
        {
            m_Indice = indice;
            m_Lote = lote;
            m_DAO = dao;
        }

        #endregion
        /// <summary>
        /// Returns this so calls can be chained; the lines are updated in place.
        /// </summary>
        public VinculacaoController VincularOperacoes(List<LinhaEntity> linhas)
        {
            Logger.Start(this, "VincularOperacoes");
            try
            {
                // In integration mode every line is resolved by description, whether single- or
                // multi-line.
                if (Configuracao.ImportacaoController.ModeloOperacao == ModeloOperacao.OperacaoPorIntegracao)
                    linhas.ForEach(x => VincularOperacaoPorIntegracao(x));
                else
                {
                    //Jornadas dos catálogos normais, só referenciam a linha da tabela 
                    var catalogosNormais = linhas.Where(x => !x.MultiLinha).ToList();
                    catalogosNormais.ForEach(x => VincularOperacaoPorTabela(x));

                    //Jornadas dos Multi-linhas pode ter catálogos de várias linhas
                    var multilinhas = linhas.Where(x => x.MultiLinha).ToList();
                    multilinhas.ForEach(x => VincularOperacaoPorTerminal(x));
                }
                return this;
            }
            finally
            {
                Logger.End();
            }
        }

        private void VincularOperacaoPorIntegracao(LinhaEntity linha)
        {
            Logger.Start(this, $"VincularOperacaoPorIntegracao({linha.ToLogString()})");
            try
            {
                // Reads the OPERACAO value of the imported record and looks the operation up by
                // its description.
                var operacaoDescricao = linha.Registro.ValoresNome["OPERACAO"];
                var operacao = m_Indice.IndiceOperacoesDescricao.GetValue(operacaoDescricao);
                if (operacao != null)
                {
                    Logger.Debug("Operação: " + operacao.CODIGO);
                    // On a match the same code goes to the header and to every terminal.
                    linha.Cabecalho.codigo_operacao = operacao.CODIGO;
                    linha.Terminais.ForEach(x => x.codigo_operacao = operacao.CODIGO);
                }
                else
                {
                    // Unknown description: log an OperacaoDesconhecida inconformity, then try the
                    // vehicle's operation.
                    m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, $"Operação desconhecida: {linha.ToLogString()} -> {operacaoDescricao}", PluginImportacaoPeldavik.Model.TipoInconformidade.OperacaoDesconhecida, false);
                    VincularOperacaoPorVeiculo(linha);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Em jornadas que são em vários terminais/linhas
        /// </summary>
        private void VincularOperacaoPorTerminal(LinhaEntity linha)
        {
            Logger.Start(this, $"VincularOperacaoPorTerminal({linha.ToLogString()})");
            try
            {
                foreach (var terminal in linha.Terminais)
                {
                    // Each terminal is resolved on its own by its line group code; .Value requires
                    // codigo_grupo_linha to be set, since a null nullable throws here.
                    var operacao = m_Indice.IndiceVinculacoesGrupo_PorLinhas.GetValue(terminal.codigo_grupo_linha.Value);
                    if (operacao != null)
                    {
                        Logger.Debug($"Terminal {terminal.identificador_terminal} linha {terminal.identificador_linha} - Operação: {operacao.codigo_operacao}");
                        // This path sets only terminals; the header operation is not set here.
                        terminal.codigo_operacao = operacao.codigo_operacao;
                    }
                    else
                    {
                        m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, $"Linha/terminal sem operação vinculada: {linha.ToLogString()} -> {terminal.descricao_terminal} -> {terminal.codigo_grupo_linha}", PluginImportacaoPeldavik.Model.TipoInconformidade.LinhaSemOperacao, false);
                        // The fallback uses the per-terminal overload, so other terminals keep
                        // their own results.
                        VincularOperacaoPorVeiculo(linha,terminal);
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Nas jornadas normais (só uma linha), a linha da tabela relacionada com uma operação
        /// </summary>
        private void VincularOperacaoPorTabela(LinhaEntity linha)
        {
            //Preenchendo operação nos terminais
            Logger.Start(this, $"VincularOperacaoPorTabela({linha.ToLogString()})");
            try
            {
                //Por algum motivo, as vezes usa código, as vezes usa identificador da linha
                var operacao = m_Indice.IndiceVinculacoesGrupo.GetValue(linha.CodigoEntidade)
                    ?? m_Indice.IndiceVinculacoesLinha.GetValue(linha.IdentificadorLinha);
                if (operacao != null)
                {
                    Logger.Debug($"{linha.CodigoEntidade} - Operação: {operacao.codigo_operacao}");
                    linha.Cabecalho.codigo_operacao = operacao.codigo_operacao;
                    linha.Terminais.ForEach(x => x.codigo_operacao = operacao.codigo_operacao);
                }
                else
                {
                    // No binding either way: log LinhaSemOperacao and fall back to the whole-line
                    // vehicle overload.
                    m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, $"Linha/tabela sem operação vinculada: {linha.ToLogString()} -> {linha.CodigoEntidade}", PluginImportacaoPeldavik.Model.TipoInconformidade.LinhaSemOperacao, false);
                    VincularOperacaoPorVeiculo(linha);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void VincularOperacaoPorVeiculo(LinhaEntity linha, TabelaFisicaLinhasTerminais terminal)
        {
            Logger.Start(this, $"VincularOperacaoPorVeiculo({linha.ToLogString()}, {terminal.descricao_terminal})");
            try
            {
                if (linha.VeiculoSistema != null)
                {
                    // Only this terminal is changed; the header is left untouched.
                    terminal.codigo_operacao = linha.VeiculoSistema.codigo_operacao;
                }
                else
                {
                    // Without a vehicle the terminal's operation stays as it was and only the log
                    // is written, naming the origin table line.
                    m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, $"Linha/terminal sem operação vinculada, e sem veículo: {linha.ToLogString()}, {terminal.descricao_terminal} -> linha origem: {terminal.linha_tabela_origem}", PluginImportacaoPeldavik.Model.TipoInconformidade.LinhaSemOperacao, false);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void VincularOperacaoPorVeiculo(LinhaEntity linha)
        {
            Logger.Start(this, "VincularOperacaoPorVeiculo(" + linha.ToLogString() + ")");
            try
            {
                if (linha.VeiculoSistema != null)
                {
                    // The vehicle's operation overrides header and all terminals.
                    linha.Cabecalho.codigo_operacao = linha.VeiculoSistema.codigo_operacao;
                    linha.Terminais.ForEach(x => x.codigo_operacao = linha.VeiculoSistema.codigo_operacao);
                }
                else
                {
                    //Usa a operação de fretamento, quando configurado o campo de descrição da jornada
                    if (Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0)
                    {
                        // Operations are loaded for the configured company on each call; the first
                        // whose upper-cased description contains FRETAMENTO wins, and with none
                        // FirstOrDefault yields the default value of the code's type.
                        var codigoOperacao = m_DAO.CarregarOperacoes(Configuracao.CodigoEmpresa).Where(x => x.DESCRICAO.ToUpper().Contains("FRETAMENTO")).Select(j => j.CODIGO).FirstOrDefault();
                        linha.Cabecalho.codigo_operacao = codigoOperacao;
                        linha.Terminais.ForEach(x => x.codigo_operacao = codigoOperacao);
                    }

                    // Logged even when the fretamento operation was assigned above.
                    m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, $"Linha sem operação vinculada, e sem veículo: {linha.ToLogString()}", PluginImportacaoPeldavik.Model.TipoInconformidade.LinhaSemOperacao, false);
                }
            }
            finally
            {
                Logger.End();
            }
        }

    }
}
