/*
 * Marks a line's stored alarms with status "D" according to the terminals the line passes through,
 * and moves some range alarms to start at its first terminal. All alarms for the line come from
 * one DAO call. Each terminal, in order, is compared with each alarm's terminal and occurrence
 * terminal. Matches go into the caller's return list, except for some rule origins at the first
 * and last terminal. Both ref lists are only appended to, so the caller must pass them non-null.
 */
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using TabelasVerticais.API;

namespace PluginImportacaoPeldavik.Controller
{
    public static class ManipulaAlarmesController
    {

        /// <summary>
        /// An empty ListaTerminais leaves both lists untouched. Status is set on the loaded alarm
        /// objects themselves, so a change made for one terminal is seen when later terminals and
        /// the rule-23 check visit the same alarm.
        /// </summary>
        public static void ValidarAlarmes(IProvedorDAO m_DAO, int CodigoLinhaTabela, List<int> ListaTerminais, bool suprimirPrimeiro, bool suprimirUltimo, ref List<TabelaFisicaVeiculosAlarmes> VeiculosAlarmesRetorno, ref List<TabelaFisicaVeiculosAlarmes_Inf_Din> VeiculosAlarmesInfDinRetorno)
        {
            List<TabelaFisicaVeiculosAlarmes> veiculosAlarmes = m_DAO.CarregarLinhasAlarmes(CodigoLinhaTabela);

            for (int i = 0; i < ListaTerminais.Count; i++)
            {
                foreach (TabelaFisicaVeiculosAlarmes Alarme in veiculosAlarmes)
                {
                    if (Alarme.codigoregistroterminal == ListaTerminais[i] || Alarme.codigoregistroterminal_ocorrenc == ListaTerminais[i])
                    {
                        // With suprimirPrimeiro set, first-terminal matches skip this branch and
                        // fall through to the next ones, so they are marked without the 10/11
                        // exception. With a single terminal they can reach the last-terminal
                        // branch instead.
                        if (i == 0 && !suprimirPrimeiro)
                        {
                            // At the first terminal, a match on the occurrence terminal is spared
                            // for rule origins 10 and 11. A match only on the terminal field is
                            // marked regardless.
                            if (Alarme.codigoregistroterminal_ocorrenc == ListaTerminais[i])
                            {
                                if (Alarme.regra_origem != 10 && Alarme.regra_origem != 11)
                                {
                                    // Looking the alarm up by codigo keeps it from being added
                                    // twice when several terminals match it.
                                    if (VeiculosAlarmesRetorno.Find(ret => ret.codigo == Alarme.codigo) == null)
                                    {
                                        Alarme.status = "D";
                                        VeiculosAlarmesRetorno.Add(Alarme);
                                        Logger.Debug(string.Format("ValidarAlarmes - Para linha : {0} - setou alarme : {1} - como status D", CodigoLinhaTabela, Alarme.codigo));
                                    }
                                }
                            }
                            else
                            {
                                if (VeiculosAlarmesRetorno.Find(ret => ret.codigo == Alarme.codigo) == null)
                                {
                                    Alarme.status = "D";
                                    VeiculosAlarmesRetorno.Add(Alarme);
                                    Logger.Debug(string.Format("ValidarAlarmes - Para linha : {0} - setou alarme : {1} - como status D", CodigoLinhaTabela, Alarme.codigo));
                                }
                            }
                        }
                        else if (i == (ListaTerminais.Count - 1) && !suprimirUltimo)
                        {
                            // At the last terminal, rule origins 12 and 13 are spared whichever
                            // field matched.
                            if (Alarme.regra_origem != 12 && Alarme.regra_origem != 13)
                            {
                                if (VeiculosAlarmesRetorno.Find(ret => ret.codigo == Alarme.codigo) == null)
                                {
                                    Alarme.status = "D";
                                    VeiculosAlarmesRetorno.Add(Alarme);
                                    Logger.Debug(string.Format("ValidarAlarmes - Para linha : {0} - setou alarme : {1} - como status D", CodigoLinhaTabela, Alarme.codigo));
                                }
                            }
                        }
                        else
                        {
                            if (VeiculosAlarmesRetorno.Find(ret => ret.codigo == Alarme.codigo) == null)
                            {
                                Alarme.status = "D";
                                VeiculosAlarmesRetorno.Add(Alarme);
                                Logger.Debug(string.Format("ValidarAlarmes - Para linha : {0} - setou alarme : {1} - como status D", CodigoLinhaTabela, Alarme.codigo));
                            }
                        }
                    }

                    // Runs after the match block of the same iteration, so an alarm just marked D
                    // is not also range-adjusted.
                    if(i == 0 && Alarme.status != "D")
                    {
                        if(Alarme.regra_origem == 23)
                        {
                            // info1 and info2 hold the range bounds. Text that does not parse
                            // gives 0, which fails the > 0 test and skips the alarm. Example:
                            // info1 "5", info2 "20" and first terminal 12 pass, since 5 < 12 < 20.
                            // A first terminal of 5 or 20 does not pass, because both bounds are
                            // exclusive.
                            int terminalInicial = Int32.TryParse(Alarme.info1, out int terminalInicialAux) ? terminalInicialAux : 0;
                            int terminalFinal = Int32.TryParse(Alarme.info2, out int terminalFinalAux) ? terminalFinalAux : 0;
                            if (terminalInicial > 0 && terminalFinal > 0 && ListaTerminais[0] > terminalInicial && ListaTerminais[0] < terminalFinal)
                            {
                                List<TabelaFisicaVeiculosAlarmes_Inf_Din> ListInfDin = m_DAO.CarregarLinhasAlarmesInfDin(Alarme.codigo);
                                // At least three rows are needed because the third row, index 2,
                                // is the one rewritten. Here the alarm is added without the
                                // duplicate check used above.
                                if(ListInfDin.Count > 2)
                                {
                                    Logger.Debug(string.Format("ValidarAlarmes - Para o alarme : {0} - alteror CODIGOREGISTROTERMINAL_OCORRENC de : {1} - para : {2}"
                                        , Alarme.codigo
                                        , Alarme.codigoregistroterminal_ocorrenc
                                        , ListaTerminais[0]));
                                    Alarme.codigoregistroterminal_ocorrenc = ListaTerminais[0];
                                    VeiculosAlarmesRetorno.Add(Alarme);

                                    Logger.Debug(string.Format("ValidarAlarmes - Para o alarme : {0} - alteror range de : {1} - para : {2}"
                                        , Alarme.codigo
                                        , ListInfDin[2].informacao
                                        , ListaTerminais[0]));
                                    ListInfDin[2].informacao = ListaTerminais[0].ToString();
                                    VeiculosAlarmesInfDinRetorno.Add(ListInfDin[2]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
