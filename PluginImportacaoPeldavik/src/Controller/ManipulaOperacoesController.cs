/*
 * Works out, for a vehicle and a time range, what to do with each realized operation that overlaps
 * it: delete it, queue it for reprocessing, or replace it with clones covering the parts outside
 * the range. It also collects alarms to delete. The public overloads act only for vehicles whose
 * company and vehicle both use real time. The period-list overload merges overlapping periods
 * through Periodo.Comprimir first. Nothing is written here; results are appended to a
 * ContainerAcoesOperacoes for the caller to apply.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.API;

namespace PluginImportacaoPeldavik.Controller
{
    internal static class ManipulaOperacoesController
    {
        private static void ManipulaOperacoesVeiculoPeriodo(IProvedorDAO dao, int codigoVeiculo, DateTime inicio, DateTime fim, ContainerAcoesOperacoes acoes, int codigoFcv)
        {
            // Returns before Logger.Start, so no End is owed, when the configuration switch is
            // off, either bound is DateTime.MinValue, or the range is reversed. acoes is then left
            // as it was.
            if (!Configuracao.TrocaVeiculoController.ManipularOperacoesTroca || inicio == DateTime.MinValue || fim == DateTime.MinValue || inicio > fim)
                return;
            Logger.Start(string.Format("ManipulaOperacoesVeiculoPeriodo( vei = {0}, ini = {1:G}, fim = {2:G}, fcv = {3} )", codigoVeiculo, inicio, fim, codigoFcv));
            try
            {
                // Operations are read up to fim less one second and sorted by start, so the log
                // and the insert lists follow time order.
                List<TabelaFisicaOperacaoRealizada> listOperacaoOrigem = dao.CarregarOperacoesRealizadas(codigoVeiculo, inicio, fim.AddSeconds(-1)).OrderBy(x => x.data_hora_ini).ToList();
                // A positive codigoFcv keeps only operations of that line table; zero or less
                // keeps all of them.
                if (codigoFcv > 0)
                    listOperacaoOrigem = listOperacaoOrigem.Where(x => x.codigo_linha_tabela == codigoFcv).ToList();
                List<int> operacoesExcluir = new List<int>();
                List<int> operacoesReprocessar = new List<int>();
                List<TabelaFisicaOperacaoRealizada> operacoesInserir = new List<TabelaFisicaOperacaoRealizada>();
                List<TabelaFisicaOperacaoRealizada> operacoesInserirDiferenca = new List<TabelaFisicaOperacaoRealizada>();
                List<int> alarmesExcluir = new List<int>();

                // Scenarios are tested in this order, and only the first that fits is applied to
                // each operation.
                foreach (TabelaFisicaOperacaoRealizada operacaoOrigem in listOperacaoOrigem)
                {
                    Logger.Debug(string.Format("Desabilitando operação realizada código {0} - veículo {1} - operação {2} - fcv {3}"
                        , operacaoOrigem.codigo, operacaoOrigem.codigo_veiculo, operacaoOrigem.codigo_operacao, operacaoOrigem.codigo_linha_tabela));
                    Logger.Debug(string.Format("Início: {0:G}, fim: {1:G}", operacaoOrigem.data_hora_ini, operacaoOrigem.data_hora_fim));

                    // Operação realizada inteiramente encoberta pelo range de troca
                    if (operacaoOrigem.data_hora_ini.Between(inicio, fim) && operacaoOrigem.data_hora_fim.Between(inicio, fim))
                    {
                        Logger.Debug("Cenário 1: range encoberto completamente pela troca.");
                        operacoesExcluir.Add(operacaoOrigem.codigo);
                        operacoesReprocessar.Add(operacaoOrigem.codigo);
                    }
                    else
                    // Troca 'cabe' dentro do range original
                    if (inicio > operacaoOrigem.data_hora_ini && inicio < operacaoOrigem.data_hora_fim && fim > operacaoOrigem.data_hora_ini && fim < operacaoOrigem.data_hora_fim)
                    {
                        Logger.Debug("Cenário 2: troca 'interna' ao range.");
                        operacoesInserir.Add(ClonarOperacao(operacaoOrigem, operacaoOrigem.data_hora_ini.Value, inicio));
                        operacoesInserir.Add(ClonarOperacao(operacaoOrigem, fim, operacaoOrigem.data_hora_fim));
                        alarmesExcluir.AddRange(CarregarAlarmes(dao, codigoVeiculo, inicio, fim));
                        operacoesExcluir.Add(operacaoOrigem.codigo);
                        operacoesReprocessar.Add(operacaoOrigem.codigo);
                    }
                    else
                    // Início do range encoberto pela troca
                    if (operacaoOrigem.data_hora_ini.Between(inicio, fim))
                    {
                        Logger.Debug("Cenário 3: início do range encoberto pela troca.");
                        operacoesInserir.Add(ClonarOperacao(operacaoOrigem, fim, operacaoOrigem.data_hora_fim));
                        operacoesExcluir.Add(operacaoOrigem.codigo);
                        operacoesReprocessar.Add(operacaoOrigem.codigo);
                    }
                    else
                    // Fim do range encoberto pela troca
                    if (operacaoOrigem.data_hora_fim.Between(inicio, fim) || operacaoOrigem.data_hora_fim == null)
                    {
                        Logger.Debug("Cenário 4: fim do range encoberto pela troca, ou range sem fim.");
                        operacoesInserir.Add(ClonarOperacao(operacaoOrigem, operacaoOrigem.data_hora_ini.Value, inicio));
                        operacoesInserirDiferenca.Add(ClonarOperacao(operacaoOrigem, inicio, operacaoOrigem.data_hora_ultima_atualizacao.Value));
                        operacoesExcluir.Add(operacaoOrigem.codigo);
                    }
                    else
                    {
                        Logger.Debug("Cenário 5: wtf am I doing here?");
                        operacoesExcluir.Add(operacaoOrigem.codigo);
                        operacoesReprocessar.Add(operacaoOrigem.codigo);
                    }
                }

                // Duplicates are removed only within this range, since two scenario-2 operations
                // can return the same alarm codes. The reprocess list is not deduplicated, and
                // nothing is checked against what acoes already holds from earlier ranges.
                alarmesExcluir = alarmesExcluir.Distinct().ToList();
                operacoesExcluir = operacoesExcluir.Distinct().ToList();

                // acoes is appended only after every operation has been classified, so a failure
                // mid-loop adds nothing for this range.
                acoes.CodigosOperacoesExcluir.AddRange(operacoesExcluir);
                acoes.CodigosOperacoesReprocessar.AddRange(operacoesReprocessar);
                acoes.CodigosAlarmesExcluir.AddRange(alarmesExcluir);
                acoes.OperacoesInserir.AddRange(operacoesInserir);
                acoes.OperacoesInserirDiferenca.AddRange(operacoesInserirDiferenca);
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Copies the line table, operation and vehicle codes and the last-update time, and sets
        /// the given bounds. codigo_origem points at the source's codigo; codigo itself is left
        /// unset, and apagado is "F".
        /// </summary>
        private static TabelaFisicaOperacaoRealizada ClonarOperacao(TabelaFisicaOperacaoRealizada operacao, DateTime inicio, DateTime? fim)
        {
            Logger.Start("ClonarOperacao");
            try
            {
                Logger.Debug(string.Format("Clonando operação realizada veículo {0} - operação {1} - fcv {2} - pk vor = {3}", operacao.codigo_veiculo,
                    operacao.codigo_operacao, operacao.codigo_linha_tabela, operacao.codigo));
                Logger.Debug(string.Format("Início: {0:G}, fim: {1:G}", inicio, fim));

                TabelaFisicaOperacaoRealizada clone = new TabelaFisicaOperacaoRealizada();
                clone.codigo_linha_tabela = operacao.codigo_linha_tabela;
                clone.codigo_operacao = operacao.codigo_operacao;
                clone.codigo_veiculo = operacao.codigo_veiculo;
                clone.data_hora_ini = inicio;
                clone.data_hora_fim = fim;
                clone.data_hora_ultima_atualizacao = operacao.data_hora_ultima_atualizacao;
                clone.codigo_origem = operacao.codigo;
                clone.apagado = "F";
                return clone;
            }
            finally
            {
                Logger.End();
            }
        }

        private static List<int> CarregarAlarmes(IProvedorDAO dao, int codigoVeiculo, DateTime inicio, DateTime fim)
        {
            Logger.Start(string.Format("CarregarAlarmes({0}, {1:G}, {2:G})", codigoVeiculo, inicio, fim));
            try
            {
                // The DAO returns alarm codes for the vehicle in the range. The debug text lists
                // them as "Alarmes: 3, 7, " with a trailing separator.
                List<int> codigosAlarmes = dao.CarregarAlarmes(codigoVeiculo, inicio, fim);
                if (codigosAlarmes.Count > 0)
                {
                    string dbg = string.Empty;
                    codigosAlarmes.ForEach(x => dbg += string.Format("{0}, ", x));
                    Logger.Debug("Alarmes: " + dbg);
                }
                else
                {
                    Logger.Debug("Sem alarmes.");
                }
                return codigosAlarmes;
            }
            finally
            {
                Logger.End();
            }
        }

        /// Une os períodos sobrepostos e manipula as operações realizadas de cada período resultante.
        private static void ManipularOperacoesRealizadasPeriodos(IProvedorDAO dao, int codigoVeiculo, List<Periodo> periodos, ContainerAcoesOperacoes acoes, int codigoFcv)
        {
            // Fewer than two periods are used as given, which also keeps an empty list away from
            // Comprimir, since it reads the first element. Otherwise the merged copies are
            // processed, each in its own call.
            List<Periodo> comprimido = periodos.Count < 2 ? periodos : Periodo.Comprimir(periodos);
            comprimido.ForEach(x => ManipulaOperacoesVeiculoPeriodo(dao, codigoVeiculo, x.Inicio, x.Fim, acoes, codigoFcv));
        }

        /// <summary>
        /// Proceeds only when the vehicle exists and both empresa_usa_temporeal and
        /// veiculo_usa_temporeal equal "T" exactly. codigoVeiculo is passed separately and is not
        /// read from veiculo.
        /// </summary>
        public static void ManipularOperacoesRealizadasPeriodos(IProvedorDAO dao, TabelaFisicaVeiculos veiculo, int codigoVeiculo, List<Periodo> periodos, ContainerAcoesOperacoes acoes, int codigoFcv)
        {
            if (veiculo == null || (!"T".Equals(veiculo.empresa_usa_temporeal)) || (!"T".Equals(veiculo.veiculo_usa_temporeal)))
                return;
            ManipularOperacoesRealizadasPeriodos(dao, codigoVeiculo, periodos, acoes, codigoFcv);
        }

        /// <summary>
        /// Same real-time gate as the period-list overload, for a single range that is not merged
        /// with anything.
        /// </summary>
        public static void ManipulaOperacoesVeiculoPeriodo(IProvedorDAO m_DAO, TabelaFisicaVeiculos veiculo, int codigoVeiculo, DateTime inicio, DateTime fim, ContainerAcoesOperacoes acoes, int codigoFcv)
        {
            if (veiculo == null || (!"T".Equals(veiculo.empresa_usa_temporeal)) || (!"T".Equals(veiculo.veiculo_usa_temporeal)))
                return;
            ManipulaOperacoesVeiculoPeriodo(m_DAO, codigoVeiculo, inicio, fim, acoes, codigoFcv);
        }
    }
}
