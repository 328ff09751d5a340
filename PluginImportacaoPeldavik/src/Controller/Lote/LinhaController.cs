/*
 * Turns the line records indexed for a lote into LinhaEntity objects, each with its terminals,
 * collectors, drivers, vehicle, a generated code and start and end times. CriarLinhas is the entry
 * point and must run first, because it sets m_Lote, which every GravarLog call in the helpers
 * uses. A record is dropped when it is blacklisted, already imported, has no terminals, or any of
 * its terminals cannot be resolved; each such case is logged under a TipoInconformidade. When
 * Configuracao.UsarGMT is on, time-zone rows and shape repositories are loaded once per call and
 * shared by all lines. CriarTerminal then uses them to give each terminal GMT copies of its times,
 * shifted by the offset that GetFuso picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.Entity;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Model.Entity;
using GEntity = PluginImportacaoPeldavik.Model.Entity.GEntity;
using PluginImportacaoPeldavik.Enum;
using TabelasVerticais.API;

namespace PluginImportacaoPeldavik.Controller.Lote
{
    /// <summary>
    /// One instance can serve several lotes, since CriarLinhas replaces m_Lote on each call while
    /// the DAO, index and company row stay fixed.
    /// </summary>
    internal class LinhaController
    {
        IProvedorDAO m_DAO;
        IndiceEntity m_Indice;
        /// <summary>
        /// Null until CriarLinhas runs; it is the lote every inconformity is logged against.
        /// </summary>
        LoteEntity m_Lote;
        /// <summary>
        /// Only gmt_default is read from it, as the fallback offset in GetFuso.
        /// </summary>
        TabelaFisicaEmpresa m_Emp;

        public LinhaController(IProvedorDAO dao, IndiceEntity indice, TabelaFisicaEmpresa emp)
        {
            m_DAO = dao;
            m_Indice = indice;
            m_Emp = emp;
        }

        /// <summary>
        /// The three validators are joined with &amp;&amp;, so they short-circuit: a blacklisted
        /// record never reaches the database check in ValidarDuplicidade. CriarTerminais must
        /// succeed before drivers are matched to terminals and before PreencherHorarios, since both
        /// read linha.Terminais. GerarCodigoLinha comes after all child rows exist so it can stamp
        /// the new code on each of them.
        /// </summary>
        public List<LinhaEntity> CriarLinhas(LoteEntity lote)
        {
            m_Lote = lote;
            var ret = new List<LinhaEntity>();
            // Lines are processed in the enumeration order of the IndiceLinhasLote dictionary's
            // values.
            var registros = new List<RegistroHorizontalEntity>(m_Indice.IndiceLinhasLote.Values);
            // Left empty when GMT is off, so each line still gets non-null lists.
            List<fusos_horarios> fusos = new List<fusos_horarios>();
            List<TabVertRepositorio> TabRepFormasCood = new List<TabVertRepositorio>();

            Logger.Debug("CriarLinhas - UsarGmt = " + Configuracao.UsarGMT.ToString());
            if (Configuracao.UsarGMT)
            {
                fusos = m_DAO.CarregarFusos(Configuracao.CodigoEmpresa_Planejamento);
                Logger.Debug("CriarLinhas - fusos.Count = " + fusos.Count.ToString());
                TabRepFormasCood = m_DAO.CarregarRepFormas_Formas(Configuracao.ImportacaoController.CodigoTabelaTerminaisSistema);
            }

            foreach (RegistroHorizontalEntity registro in registros)
            {
                LinhaEntity linha = new LinhaEntity(registro);
                // The same list instances are shared by reference by every line built in this
                // call.
                linha.FusosHorarios = fusos;
                linha.TabRepFormasCood = TabRepFormasCood;

                if (ValidarListaNegra(linha) && ValidarDuplicidade(linha) && ValidarTerminais(linha))
                {
                    // On false the line is discarded even if some terminals were already added to
                    // it.
                    if (CriarTerminais(linha))
                    {
                        CriarCobradores(linha);
                        CriarMotoristas(linha);

                        // A terminal belongs to a driver's shift when it arrives at or after the
                        // driver's entry and leaves at or before the driver's exit. With a shift
                        // of 06:00–10:00, a stop from 07:00 to 07:10 matches, but one from 09:55
                        // to 10:05 does not.
                        foreach (TabelaFisicaLinhasMotorista moto in linha.Motoristas)
                        {
                            List<TabelaFisicaLinhasTerminais> t = linha.Terminais.Where(x => ((x.hora_prevista_chegada >= moto.entrada_prevista && x.hora_prevista_saida <= moto.saida_prevista))).ToList();
                            t.ForEach(x => {
                                // The first driver covering a terminal fixes the entry driver.
                                // Later overlapping drivers only overwrite the exit and current
                                // driver, so with overlaps those two hold the last match in
                                // Motoristas order.
                                if (String.IsNullOrEmpty(x.identificador_motorista_entrada)) {
                                    x.identificador_motorista_entrada = moto.identificador_motorista;
                                    x.identificador_motorista_saida = moto.identificador_motorista;
                                    x.identificador_motorista = moto.identificador_motorista;
                                } else {
                                    x.identificador_motorista_saida = moto.identificador_motorista;
                                    x.identificador_motorista = moto.identificador_motorista;
                                }
                            });
                        }

                        
                        // An unknown vehicle is logged but does not stop the line from being
                        // added.
                        CriarVeiculo(linha);
                        GerarCodigoLinha(linha);
                        PreencherHorarios(linha);
                        ret.Add(linha);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Terminais is never empty here, because ValidarTerminais required at least one terminal
        /// and CriarTerminais added every one before returning true. Under GMT the list was sorted
        /// by GMT arrival, so First and Last are the earliest and latest stops. Otherwise they
        /// follow the lote order.
        /// </summary>
        private void PreencherHorarios(LinhaEntity linha)
        {
            linha.Cabecalho.data_hora_inicio = linha.Terminais.First().hora_prevista_chegada;
            linha.Cabecalho.data_hora_fim_previsto = linha.Terminais.Last().hora_prevista_saida;
            if (Configuracao.UsarGMT)
            {
                linha.Cabecalho.data_hora_inicio_gmt = linha.Terminais.First().hora_prevista_chegada_gmt;
                linha.Cabecalho.data_hora_fim_previsto_gmt = linha.Terminais.Last().hora_prevista_saida_gmt;
            }
        }

        /// <summary>
        /// A code is drawn from the DAO only for lines that passed every check. It replaces the
        /// Cabecalho.codigo value that the child rows received when they were created.
        /// </summary>
        private void GerarCodigoLinha(LinhaEntity linha)
        {
            linha.Codigo = m_DAO.ProximoCodigoLinhaTabela();
            linha.Cobradores.ForEach(x => x.codigo_linhas_tabelas = linha.Codigo);
            linha.Motoristas.ForEach(x => x.codigo_linhas_tabelas = linha.Codigo);
            linha.Terminais.ForEach(x => x.codigo_linhas_tabelas = linha.Codigo);
        }

        /// <summary>
        /// A vehicle row is built when the vehicle is registered or when either configuration flag
        /// allows it. An unregistered vehicle then gets an empty identifier and code 0. Otherwise
        /// the VeiculoDesconhecido inconformity is logged and linha.Veiculo stays unset.
        /// </summary>
        private void CriarVeiculo(LinhaEntity linha)
        {
            TabelaFisicaVeiculos veiculoSistema = m_Indice.IndiceVeiculos.GetValue<string, TabelaFisicaVeiculos>(linha.Registro.ValoresNome["CODIGOVEICULO"], null);

            if (veiculoSistema != null || Configuracao.SetarVeiculoTrocaFcvPlanejamento || Configuracao.IntegrarVeiculosSemCadastroFCVSemVeiculos)
            {
                TabelaFisicaLinhasVeiculos veic = new TabelaFisicaLinhasVeiculos();
                veic.codigo_linha_tabela = linha.Cabecalho.codigo;
                veic.identificador_veiculo = veiculoSistema != null ? veiculoSistema.identificador : "";
                veic.codigo_veiculo = veiculoSistema != null ? veiculoSistema.codigo : 0;
                linha.Veiculo = veic;
                linha.VeiculoSistema = veiculoSistema;
                // The message distinguishes an unregistered vehicle code from an empty
                // CODIGOVEICULO, which means no vehicle was given.
                if (veiculoSistema == null)
                    Logger.Log((linha.Registro.ValoresNome["CODIGOVEICULO"] != "") ? "Planejamento: " + linha.ToLogString() + "| Veículo " + linha.Registro.ValoresNome["CODIGOVEICULO"] + " não está cadastrado." : "Planejamento: Não informou veículo para FCV " + linha.ToLogString());
            }
            else
            {
                m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, linha.ToLogString() + " - Veículo " + linha.Registro.ValoresNome["CODIGOVEICULO"] + " não existe.", TipoInconformidade.VeiculoDesconhecido, false);
                Logger.Assert(veiculoSistema != null && linha.Registro.ValoresNome["CODIGOVEICULO"] != "", (linha.Registro.ValoresNome["CODIGOVEICULO"] != "") ? "Planejamento: " + linha.ToLogString() + "| Veículo " + linha.Registro.ValoresNome["CODIGOVEICULO"] + " não está cadastrado." : "Planejamento: Não informou veículo para FCV " + linha.ToLogString());
            }
        }

        /// <summary>
        /// Driver records are looked up by the line's CODIGO. A record with a missing field or an
        /// unparsable ENTRADAPREVISTA/SAIDAPREVISTA is logged and skipped, and the remaining
        /// drivers are still added.
        /// </summary>
        private void CriarMotoristas(LinhaEntity linha)
        {
            List<RegistroHorizontalEntity> motoristas = m_Indice.IndiceMotoristasLote.GetValue<string, List<RegistroHorizontalEntity>>(linha.Registro.ValoresNome["CODIGO"], null);
            if (motoristas != null && motoristas.Count > 0)
            {
                foreach (RegistroHorizontalEntity motor in motoristas)
                {
                    TabelaFisicaLinhasMotorista mot = new TabelaFisicaLinhasMotorista();
                    try
                    {
                        mot.codigo_linhas_tabelas = linha.Cabecalho.codigo;
                        mot.descricao_motorista = motor.ValoresNome["APELIDOMOTORISTA"];
                        mot.identificador_motorista = motor.ValoresNome["CODIGOMOTORISTA"];
                        mot.entrada_prevista = DateTime.Parse(motor.ValoresNome["ENTRADAPREVISTA"]);
                        mot.saida_prevista = DateTime.Parse(motor.ValoresNome["SAIDAPREVISTA"]);
                        linha.Motoristas.Add(mot);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as CriarMotoristas, applied to collector records: a failing record is
        /// logged and skipped.
        /// </summary>
        private void CriarCobradores(LinhaEntity linha)
        {
            List<RegistroHorizontalEntity> cobradores = m_Indice.IndiceCobradoresLote.GetValue<string, List<RegistroHorizontalEntity>>(linha.Registro.ValoresNome["CODIGO"], null);
            if (cobradores != null && cobradores.Count > 0)
            {
                foreach (RegistroHorizontalEntity cobr in cobradores)
                {
                    TabelaFisicaLinhasCobradores cob = new TabelaFisicaLinhasCobradores();
                    try
                    {
                        cob.codigo_linhas_tabelas = linha.Cabecalho.codigo;
                        cob.descricao_cobrador = cobr.ValoresNome["APELIDOCOBRADOR"];
                        cob.identificador_cobrador = cobr.ValoresNome["CODIGOCOBRADOR"];
                        cob.entrada_prevista = DateTime.Parse(cobr.ValoresNome["ENTRADAPREVISTA"]);
                        cob.saida_prevista = DateTime.Parse(cobr.ValoresNome["SAIDAPREVISTA"]);
                        linha.Cobradores.Add(cob);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
            }
        }

        private bool CriarTerminais(LinhaEntity linha)
        {
            // The indexer would throw on a missing key, but ValidarTerminais has already confirmed
            // the key exists with a non-empty list.
            List<RegistroHorizontalEntity> terminais = m_Indice.IndiceTerminaisLote[linha.Registro.ValoresNome["CODIGO"]];
            string logLinha = linha.ToLogString();
            Logger.Debug("CriarTerminais linha/tabela/jornada = " + linha.Cabecalho.identificador_linha + "/" + linha.Cabecalho.identificador_tabela + "/" + linha.Cabecalho.identificador_jornada);
            int TerminaisMultiLinha = 0;

            // The first pass only counts terminals that carry a LINHAORIGEM. In Automatico mode
            // any such terminal makes the line multi-line. Any other mode is multi-line only when
            // it is LinhaPorTerminal.
            foreach (RegistroHorizontalEntity terminalTmp in terminais)
            {
                string linhaOrigem = terminalTmp.ValoresNome.GetValue("LINHAORIGEM", null);
                if (!String.IsNullOrEmpty(linhaOrigem)) TerminaisMultiLinha++;
            }
            Logger.Debug("Configuracao.ImportacaoController.ModeloPlanejamento  = " + Configuracao.ImportacaoController.ModeloPlanejamento.ToString());
            if (Configuracao.ImportacaoController.ModeloPlanejamento == ModeloPlanejamento.Automatico)
            {
                linha.MultiLinha = (TerminaisMultiLinha > 0);
            }
            else
            {
                linha.MultiLinha = Configuracao.ImportacaoController.ModeloPlanejamento == ModeloPlanejamento.LinhaPorTerminal;
            }
            Logger.Debug("linha.MultiLinha = " + linha.MultiLinha.ToString());
            // The second pass resolves, builds and labels each terminal in lote order. The first
            // failure returns false, and the caller then drops the whole line.
            for (int contador = 0; contador < terminais.Count; contador++)
            {
                RegistroHorizontalEntity terminalLote = terminais[contador];
                Logger.Debug("contador = " + contador.ToString() + " terminal - CODIGOTERMINAL = " + terminalLote.ValoresNome["CODIGOTERMINAL"]);
                Logger.Debug("terminal - HORAPREVISTACHEGADA = " + terminalLote.ValoresNome["HORAPREVISTACHEGADA"]);
                RegistroHorizontalEntity terminal = IdentificarTerminal(linha, terminalLote, logLinha);

                if (terminal == null)
                {
                    return false;
                }

                // SENTIDO "G" on the first or last stop marks a garage stop: the lote record is
                // rewritten to "I" at the start and "V" at the end. With a single terminal, both
                // conditions hold and it ends as "V". CriarTerminal reads the rewritten value,
                // because terminalLote is the same object.
                string Garagem = "F";
                if (terminais[contador].ValoresNome.TryGetValue("SENTIDO", out string s))
                {
                    if ((contador == 0 || contador == terminais.Count - 1) && s == "G")
                    {
                        if (contador == 0) terminais[contador].ValoresNome["SENTIDO"] = "I";
                        if (contador == terminais.Count - 1) terminais[contador].ValoresNome["SENTIDO"] = "V";
                        Garagem = "T";
                    }
                }

                TabelaFisicaLinhasTerminais reg = CriarTerminal(linha, terminalLote, terminal, Garagem);

                if (PreencherLinhaOrigem(linha,reg,terminalLote,contador == (terminais.Count - 1),logLinha))
                {
                    // Links the previous terminal to this one, following lote order. The links are
                    // not recomputed after the GMT sort below.
                    if (linha.Terminais.Count > 0) linha.Terminais.Last().identificador_proximo_terminal = reg.identificador_terminal;
                    linha.Terminais.Add(reg);
                }
                else
                {
                    return false;
                }
            }

            if (Configuracao.UsarGMT)
            {
                // .Value is safe here because CriarTerminal sets the GMT arrival on every terminal
                // whenever UsarGMT is on.
                linha.Terminais.Sort((x, y) => x.hora_prevista_chegada_gmt.Value.CompareTo(y.hora_prevista_chegada_gmt.Value));  // Ordenando os terminais da entrada.
            }

            return true;
        }

        /// <summary>
        /// Zones whose datahora_ini is set are seasonal and are tried first, and only when datahora
        /// falls inside their range, endpoints included. Zones with DateTime.MinValue apply all
        /// year and are tried next. In each pass the first zone whose shape contains the point
        /// wins, in list order. If none matches, the company's default offset is returned.
        /// </summary>
        private int GetFuso(GEntity.GLatLng ponto, DateTime datahora, List<fusos_horarios> fusos)
        {
            int gmt = m_Emp.gmt_default;
            List<fusos_horarios> fv = fusos.Where(x => (x.datahora_ini > DateTime.MinValue)).ToList();
            List<fusos_horarios> fo = fusos.Where(x => (x.datahora_ini == DateTime.MinValue)).ToList();

            foreach (fusos_horarios f in fv)
            {
                if ((datahora >= f.datahora_ini) && (datahora <= f.datahora_fim))
                {
                    Logger.Debug("fv.codigo = " + f.codigo.ToString() + " - fv.descricao = " + f.descricao + " - dentro do horario de verão fv.datahora_ini = " + f.datahora_ini.ToString() + " - fv.datahora_fim = " + f.datahora_fim.ToString());
                    if (f.forma.GForma.Contem(ponto))
                    {
                        Logger.Debug("fv.codigo = " + f.codigo.ToString() + " - fv.descricao = " + f.descricao + " - fv.valor = " + f.valor.ToString());
                        return f.valor;
                    }
                }
            }

            foreach (fusos_horarios f in fo)
            {
                if (f.forma.GForma.Contem(ponto))
                {
                    Logger.Debug("fo.codigo = " + f.codigo.ToString() + " - fo.descricao = " + f.descricao + " - fo.valor = " + f.valor.ToString());
                    return f.valor;
                }
            }

            return gmt;
        }

        /// <summary>
        /// Returns the first coordinate of the first shape that has any. A tipo 3 shape without
        /// coordinates gives its center instead, with a missing center becoming 0. Other shapes
        /// without coordinates are skipped, and null is returned when nothing qualifies.
        /// </summary>
        private FormaCoordenadas GetCoordenada(List<TabVertRepositorio> TabRepFormasCood)
        {
            Logger.Debug("GetCoordenada - TabRepFormasCood.Count = " + TabRepFormasCood.Count);
            foreach (TabVertRepositorio repo in TabRepFormasCood)
            {
                Logger.Debug("GetCoordenada - repo.repformas.Count = " + repo.repformas.Count);
                foreach (TabVertRepFormas repforma in repo.repformas)
                {
                    if (repforma.forma != null)
                    {
                        Logger.Debug("GetCoordenada - repforma.forma.FormasCoordenadas.Count = " + repforma.forma.FormasCoordenadas.Count);
                        if (repforma.forma.FormasCoordenadas.Count > 0)
                        {
                            return repforma.forma.FormasCoordenadas[0];
                        }
                        else
                        {
                            if (repforma.forma.tipo == 3)
                            {
                                FormaCoordenadas coo = new FormaCoordenadas();
                                coo.codigoforma = repforma.forma.codigo;
                                coo.latitude = repforma.forma.centro_latitude.GetValueOrDefault();
                                coo.longitude = repforma.forma.centro_longitude.GetValueOrDefault();
                                return coo;
                            }
                        }
                    }
                }
            }
            return null;    
        }

        /// <summary>
        /// Any exception in the GMT block is logged and leaves fuso at 0, which makes GMT times
        /// equal local times. That includes a null result from GetCoordenada.
        /// </summary>
        private TabelaFisicaLinhasTerminais CriarTerminal(LinhaEntity linha, RegistroHorizontalEntity terminalLote,
            RegistroHorizontalEntity terminalSistema, string Garagem)
        {
            string iti = terminalLote.ValoresNome.GetValue("ITINERARIO", "0");
            int fuso = 0;

            try
            {   
                if (Configuracao.UsarGMT)
                {
                    // The shape group comes from the first entity behind the resolved system
                    // terminal.
                    int codigo_grupo = ((TabelaVerticalRegistrosLote)terminalSistema.Registros[0].Entidade).codigo_grupo.Value;
                    Logger.Debug("CriarTerminal - codigo_grupo = " + codigo_grupo.ToString());
                    List<TabVertRepositorio> TabelaCoordenadas = linha.TabRepFormasCood.Where(x => x.codigo_grupo == codigo_grupo).ToList();
                    
                    FormaCoordenadas fc = GetCoordenada(TabelaCoordenadas);

                    // Stored coordinates are scaled by one million: -23550520 becomes -23.55052
                    // degrees.
                    GEntity.GLatLng ponto = new GEntity.GLatLng { Lat = ((double)fc.latitude) / 1000000, Lng = ((double)fc.longitude) / 1000000 };
                    Logger.Debug("ponto.Lat = " + ponto.Lat.ToString() + " - ponto.Lng = " + ponto.Lng.ToString());

                    DateTime dt_chegada_prevista = DateTime.Parse(terminalLote.ValoresNome["HORAPREVISTACHEGADA"]);
                    // The offset is chosen by the scheduled arrival, so a departure after a
                    // seasonal boundary still uses the arrival's offset.
                    fuso = GetFuso(ponto, dt_chegada_prevista, linha.FusosHorarios);
                    Logger.Debug("CriarTerminal - fuso = " + fuso.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorInner(ex);
            }

            TabelaFisicaLinhasTerminais reg = new TabelaFisicaLinhasTerminais();
            reg.chegada_anulada = "F";
            reg.identificador_itinerario = String.IsNullOrEmpty(iti) ? "0" : iti;
            reg.codigo_grupo_entidade = terminalSistema.CodigoGrupo;
            reg.codigo_linhas_tabelas = linha.Cabecalho.codigo;
            reg.descricao_terminal = terminalSistema.ValoresNome["DESCRICAO"];
            reg.hora_prevista_chegada = DateTime.Parse(terminalLote.ValoresNome["HORAPREVISTACHEGADA"]);
            reg.hora_prevista_saida = DateTime.Parse(terminalLote.ValoresNome["HORAPREVISTASAIDA"]);
            if (Configuracao.UsarGMT)
            {
                // GMT is local time minus the offset: with fuso -3, 08:00 local becomes 11:00 GMT.
                reg.hora_prevista_chegada_gmt = reg.hora_prevista_chegada.Value.AddHours(fuso * -1);
                reg.hora_prevista_saida_gmt = reg.hora_prevista_saida.Value.AddHours(fuso * -1);
            }
            reg.identificador_terminal = terminalLote.ValoresNome["CODIGOTERMINAL"];
            reg.terminal_vigente = "F";
            reg.terminal_avulso = "F";
            string s = "";
            // When SENTIDO is absent, TryGetValue leaves s null, so sentido becomes an empty
            // string.
            if (terminalLote.ValoresNome.TryGetValue("SENTIDO", out s)) reg.sentido = terminalLote.ValoresNome["SENTIDO"]; else reg.sentido = (s == null ? String.Empty : s);
            if (Garagem == "T") reg.garagem = Garagem; else reg.garagem = "F";
            reg.chegada_anulada = "F";
            reg.saida_anulada = "F";
            reg.linha_tabela_origem = null;

            return reg;
        }

        /// <summary>
        /// Lines that are not multi-line copy the header's line onto the terminal. Multi-line
        /// terminals split LINHAORIGEM on '-': "123-Centro" gives id "123" and description
        /// "Centro", "123" gives only the id, and "1-2-3" gives description "2". A fresh reg has no
        /// line id, so the empty check catches terminals without an origin. Only the last terminal
        /// may then fall back to the index's LinhaDeslocamento; any other case logs
        /// TerminalSemLinhaOrigem and rejects the line.
        /// </summary>
        private bool PreencherLinhaOrigem(LinhaEntity linha, TabelaFisicaLinhasTerminais reg, RegistroHorizontalEntity terminalLote,
            bool ultimo, string log)
        {
            if (!linha.MultiLinha)
            {
                reg.identificador_linha = linha.Cabecalho.identificador_linha;
                reg.descricao_linha = linha.Cabecalho.descricao_linha;
            }
            else
            {
                string linhaOrigem = terminalLote.ValoresNome.GetValue("LINHAORIGEM", null);
                Logger.Debug("linhaOrigem = " + linhaOrigem);
                Logger.Debug("reg.IDENTIFICADOR_LINHA = " + reg.identificador_linha);
                if (!String.IsNullOrEmpty(linhaOrigem))
                {
                    var sp = linhaOrigem.Split('-');
                    reg.identificador_linha = sp[0];
                    if (sp.Length > 1) reg.descricao_linha = sp[1];
                }
                
                if (String.IsNullOrEmpty(reg.identificador_linha))
                {
                    Logger.Debug("ultimo = " + ultimo.ToString());
                    Logger.Debug("m_Indice.LinhaDeslocamento = " + m_Indice.LinhaDeslocamento?.ToString());
                    if (ultimo && m_Indice.LinhaDeslocamento != null)
                    {
                        reg.identificador_linha = m_Indice.LinhaDeslocamento.codigo_linha;
                        reg.descricao_linha = m_Indice.LinhaDeslocamento.descricao_linha;
                    }
                    else
                    {
                        Logger.Debug("Terminal " + terminalLote.ValoresNome["CODIGOTERMINAL"] + " está sem linha de origem.");
                        m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, log + " - Terminal " + terminalLote.ValoresNome["CODIGOTERMINAL"]
                            + " está sem linha de origem.", TipoInconformidade.TerminalSemLinhaOrigem,true);
                        return false;
                    }
                }
            }
            return true;
        }

        private RegistroHorizontalEntity IdentificarTerminal(LinhaEntity linha, RegistroHorizontalEntity terminal, string log)
        {
            // Codes are trimmed and left-padded with '0': with a pad of 6, " 42" becomes "000042".
            // The lote record itself is changed, so later logs and identificador_terminal see the
            // padded code.
            terminal.ValoresNome["CODIGOTERMINAL"] = terminal.ValoresNome["CODIGOTERMINAL"].Trim().PadLeft(Configuracao.ImportacaoController.PadCodigoTerminal, '0');
            // Local points are used only when enabled and the line is not flagged to use internal
            // codes; otherwise the code is looked up directly in IndiceTerminais.
            RegistroHorizontalEntity registroHorizontalTerminal = Configuracao.UsarPontosLocais && !linha.UsarCodigosInternos ? IdentificarPontoLocal(linha, terminal, log) : m_Indice.IndiceTerminais.GetValue<string, RegistroHorizontalEntity>(terminal.ValoresNome["CODIGOTERMINAL"], null);

            if (registroHorizontalTerminal == null)
            {
                m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, log + " - Terminal " + terminal.ValoresNome["CODIGOTERMINAL"] + " não existe.", TipoInconformidade.TerminalDesconhecido, true);
                return null;
            }
            else
            {
                // A terminal that exists but has no entry in IndiceFormasGrupo is also rejected.
                TabelaFisicaFormasGrupo forma = m_Indice.IndiceFormasGrupo.GetValue<int, TabelaFisicaFormasGrupo>(registroHorizontalTerminal.CodigoGrupo, null);
                if (forma == null)
                {
                    m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, log + " - Terminal " + terminal.ValoresNome["CODIGOTERMINAL"] + " não tem formas associadas.", TipoInconformidade.TerminalSemFormas, true);
                    return null;
                }
            }

            return registroHorizontalTerminal;
        }

        /// <summary>
        /// Two lookups: the lote code finds a local point, and that point's own CODIGOTERMINAL
        /// finds the system terminal. If the second lookup misses, null is returned without a log
        /// here, and IdentificarTerminal then logs TerminalDesconhecido.
        /// </summary>
        private RegistroHorizontalEntity IdentificarPontoLocal(LinhaEntity linha, RegistroHorizontalEntity terminal, string log)
        {
            RegistroHorizontalEntity pontoLocal = m_Indice.IndicePontosLocais.GetValue<string, RegistroHorizontalEntity>(terminal.ValoresNome["CODIGOTERMINAL"], null);

            if (pontoLocal == null)
            {
                m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, log + " - Ponto local " + terminal.ValoresNome["CODIGOTERMINAL"] + " não existe.", TipoInconformidade.TerminalDesconhecido, true);
                return null;
            }

            Logger.Debug("_pontoLocal.CodigoGrupo = " + pontoLocal.CodigoGrupo.ToString());
            return m_Indice.IndiceTerminais.GetValue<string, RegistroHorizontalEntity>(pontoLocal.ValoresNome["CODIGOTERMINAL"], null);
        }

        /// <summary>
        /// Rejects a line whose CODIGO is absent from IndiceTerminaisLote or maps to an empty list.
        /// This is what lets CriarTerminais index directly and lets PreencherHorarios call First
        /// and Last.
        /// </summary>
        private bool ValidarTerminais(LinhaEntity linha)
        {
            List<RegistroHorizontalEntity> terminaisSistema = null;
            if (!m_Indice.IndiceTerminaisLote.TryGetValue(linha.Registro.ValoresNome["CODIGO"], out terminaisSistema) || terminaisSistema.Count == 0)
            {
                string msg = string.Format("{0} - FCV sem terminais", linha.ToLogString());
                m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, msg, TipoInconformidade.FcvVazia, true);
                Logger.Error(msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Duplicates are detected by the DAO from the header row alone.
        /// </summary>
        private bool ValidarDuplicidade(LinhaEntity linha)
        {
            TabelaFisicaLinhasTabelas tabela = linha.Cabecalho;
            if (m_DAO.ExisteLinhaTabela(tabela))
            {
                string msg = String.Format("{0} - FCV já importada", linha.ToLogString());
                m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, msg, TipoInconformidade.FcvDuplicada, true);
                Logger.Error(msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The line, table and journey keys are each checked, and any one marked true rejects the
        /// line. A key that is absent counts as not blacklisted.
        /// </summary>
        private bool ValidarListaNegra(LinhaEntity linha)
        {
            if (m_Indice.IndiceListaNegra.GetValue(linha.ChaveLinha, false) || m_Indice.IndiceListaNegra.GetValue(linha.ChaveTabela, false) || m_Indice.IndiceListaNegra.GetValue(linha.ChaveJornada, false))
            {
                string msg = String.Format("{0} - FCV em lista negra", linha.ToLogString());
                m_DAO.GravarLog(m_Lote, linha.Registro.CodigoGrupo, msg, TipoInconformidade.FcvListaNegra, true);
                Logger.Error(msg);
                return false;
            }
            return true;
        }
    }
}
