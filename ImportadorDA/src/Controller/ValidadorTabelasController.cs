using ImportadorDA.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace ImportadorDA.Controller
{
    /// <summary>
    /// Checks an export batch against the known table definitions and collects readable error
    /// messages instead of stopping at the first problem.
    /// </summary>
    public class ValidadorTabelasController
    {
        #region Métodos Públicos

        /// <summary>
        /// Realiza as validações gerais do lote, dependendo do parametro desejado
        /// </summary>
        /// <param name="lote"></param>
        /// <param name="mensagens"></param>
        /// <returns></returns>
        public bool ValidarLote(LoteExportacao lote, List<string> mensagens)
        {
            // Structure must pass first: it fills TabelaReal and CamposReais on each table, which
            // the field check reads.
            if (!ValidarEstruturaLote(lote, mensagens))
                return false;

            // Field values are checked only when every table and column name resolved, so
            // CamposReais lines up with Campos.
            if (!ValidarEstruturaCampos(lote, mensagens))
                return false;

            return true;
        }

        #endregion Métodos Públicos

        #region Métodos Privados

        /// <summary>
        /// Validar conteudo do campo
        /// </summary>
        /// <param name="lote">Objeto lote</param>
        /// <param name="mensagens">Lista de mensagens de exceção</param>
        private bool ValidarEstruturaCampos(LoteExportacao lote, List<string> mensagens)
        {
            // Errors are gathered across all tables and records; the result is false if any single
            // one failed.
            bool retorno = true;

            // Para cada tabela do lote fazer as verificações
            foreach (TabelaExportacao tabelaExp in lote.Tabelas)
            {
                Logger.Debug("Validando tabela " + tabelaExp.Descricao);

                TabelaEntity tabelaReal = tabelaExp.TabelaReal;
                // Positions here match the order of Campos, so a value's Sequencia maps to a real
                // field by index.
                CampoEntity[] camposReais = tabelaExp.CamposReais.ToArray();

                string camposImportados = string.Empty;
                tabelaExp.CamposReais.ForEach(x => camposImportados += x.Descricao + " ");
                Logger.Debug("Campos reais: " + camposImportados);

                int iNuCampos = tabelaExp.Campos.Count;

                int iNuRegistro = 0;
                // Leitura dos registros da aba
                foreach (RegistroTabela registroTab in tabelaExp.Registros)
                {
                    // The counter is the record's position, null records included.
                    iNuRegistro++;
                    if (registroTab == null)
                    {
                        mensagens.Add(tabelaExp.Descricao + ": Registro " + iNuRegistro.ToString() + " é nulo.");
                        retorno = false;
                        continue;
                    }

                    // One flag per sent column, used to detect two values claiming the same
                    // sequence in one record.
                    bool[] arrCampos = new bool[iNuCampos];

                    if (registroTab.Valores == null || registroTab.Valores.Count == 0)
                    {
                        mensagens.Add(tabelaExp.Descricao + ": Registro " + iNuRegistro.ToString() + " não contém valores.");
                        retorno = false;
                        continue;
                    }

                    try
                    {
                        // Leitura dos campos da aba
                        for (int i = 0; i < registroTab.Valores.Count; i++)
                        {
                            ValorCampo valor = registroTab.Valores[i];

                            if (valor == null)
                                continue;

                            // Sequencia is 1-based; sequence 1 maps to index 0 of camposReais.
                            int iCampo = valor.Sequencia - 1;

                            // verifica se excedeu o número máximo de colunas
                            if (iCampo >= camposReais.Length || iCampo >= arrCampos.Length || iCampo < 0)
                            {
                                // The value is named by its position in Valores.
                                mensagens.Add(tabelaExp.Descricao + ": Valor " + (i + 1).ToString() + " do registro " + iNuRegistro.ToString()
                                             + " define uma seqüência (" + valor.Sequencia.ToString() + ") inválida.");
                                retorno = false;
                                continue;
                            }
                            else if (arrCampos[iCampo])
                            {
                                // The first value for a sequence wins; later duplicates are
                                // reported and skipped.
                                mensagens.Add(tabelaExp.Descricao + ": Seqüência " + valor.Sequencia.ToString() + " já definida no registro " +
                                              "(mais de um valor para o mesmo campo em um registro).");
                                retorno = false;
                                continue;
                            }
                            else
                                arrCampos[iCampo] = true;

                            // Campo 
                            CampoEntity campo = camposReais[iCampo];

                            // Required check runs before the type check, since the type check lets
                            // empty values through.
                            if (!ValidarCampoObrigatorio(valor, campo))
                            {
                                mensagens.Add(tabelaExp.Descricao + ": Valor " + campo.Descricao + " do registro " +
                                             iNuRegistro.ToString() + " é obrigatório e não pode ser vazio.");
                                retorno = false;
                                continue;
                            }

                            string tipoCampo;
                            if (!ValidarTipoCampo(valor, campo, out tipoCampo))
                            {
                                mensagens.Add(tabelaExp.Descricao + ": Valor " + campo.Descricao + " do registro " + iNuRegistro.ToString() +
                                             " não é um(a) " + tipoCampo + " válido(a) -> " + valor.Valor);
                                retorno = false;
                                continue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing this way resets the stack trace of the original exception.
                        throw ex;
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Validar se o campo é obrigatório
        /// </summary>
        /// <param name="valor">Valor do campo</param>
        /// <param name="campo">Campo da tabela</param>
        private bool ValidarCampoObrigatorio(ValorCampo valor, CampoEntity campo)
        {
            // verifica se campo é obrigatório
            if (campo.Obrigatorio)
                return !string.IsNullOrEmpty(valor.Valor);

            // Optional fields accept null or empty values.
            return true;
        }

        /// <summary>
        /// Validar se o tipo do campo é válido
        /// </summary>
        /// <param name="valor">Valor do campo</param>
        /// <param name="campo">Campo da tabela</param>
        /// <param name="tipoCampo">Descrição do tipo do campo</param>
        private bool ValidarTipoCampo(ValorCampo valor, CampoEntity campo, out string tipoCampo)
        {
            bool retorno = true;
            // Stays "desconhecido" for physical types not handled below, which always pass.
            tipoCampo = "desconhecido";

            // verifica se o valor está vazio (já testado por outro método não precisa testar novamento
            if (string.IsNullOrEmpty(valor.Valor))
                return true;

            // verifica qual tipo de campo e suas validações
            switch (campo.TipoFisicoCampo)
            {

                case TiposFisicosCampo.DateTime:
                    {
                        tipoCampo = "data/hora";
                        try
                        {
                            // Parsing uses the current culture, so accepted date and number
                            // formats depend on the machine's regional settings.
                            DateTime.Parse(valor.Valor);
                        }
                        catch
                        {
                            retorno = false;
                        }
                        break;
                    }

                case TiposFisicosCampo.Real:
                    {
                        tipoCampo = "número real";
                        try
                        {
                            Double.Parse(valor.Valor);
                        }
                        catch
                        {
                            retorno = false;
                        }
                        break;
                    }

                case TiposFisicosCampo.Inte:
                    {
                        tipoCampo = "número inteiro";
                        try
                        {
                            // Values outside the Int32 range, such as 3000000000, fail as not an
                            // integer.
                            Int32.Parse(valor.Valor);
                        }
                        catch
                        {
                            retorno = false;
                        }
                        break;
                    }
            }

            if (!retorno)
                Logger.Error("Valor inválido para o campo " + campo.Descricao + ": " + valor);

            return retorno;
        }

        /// <summary>
        /// Validar se as tabelas no lote existem e os campos que pertencem a elas
        /// </summary>
        /// <param name="lote">Objeto lote</param>
        /// <param name="mensagens">Lista de mensagens de exceção</param>
        private bool ValidarEstruturaLote(LoteExportacao lote, List<string> mensagens)
        {
            // Checks table names, column names and required columns, and links each export table
            // to its real definition.
            Logger.Start(this, "ValidarEstruturaLote");
            try
            {
                bool retorno = true;

                // percorre todas as tabelas do lote, para validar a estrutura deles e buscar o id
                int iTab = 0;
                foreach (TabelaExportacao tabExp in lote.Tabelas)
                {
                    iTab++;
                    Logger.Debug("Validando tabela " + tabExp.Descricao);

                    // verificar se a descrição das tabelas estão vazias
                    if (string.IsNullOrEmpty(tabExp.Descricao))
                    {
                        mensagens.Add("Tabela " + iTab.ToString() + " do lote está com a descrição vazia.");
                        retorno = false;
                        continue;
                    }

                    // converte toda a descrição da tabela para maiúscula, para evitar problemas de case
                    tabExp.Descricao = tabExp.Descricao.ToUpper();

                    // verificar se a tabela existe
                    TabelaEntity tabReal = TabelaEntity.Tabelas.Find(x => x.Descricao.ToUpper() == tabExp.Descricao);
                    if (tabReal == null)
                    {
                        // Tables with unknown names are skipped, so later tables are still checked
                        // and all errors are reported.
                        mensagens.Add("A tabela " + tabExp.Descricao + " não existe.");
                        retorno = false;
                        continue;
                    }

                    // verificar se há campos definidos (um array de count zero pode virar nulo no deserialize)
                    if (tabExp.Campos == null || tabExp.Campos.Count == 0)
                    {
                        mensagens.Add("A tabela " + tabExp.Descricao + " foi enviada sem campos.");
                        retorno = false;
                        continue;
                    }

                    // Set only for tables that passed the name and column-presence checks.
                    tabExp.TabelaReal = tabReal;
                    tabExp.CamposReais = new List<CampoEntity>();

                    // verificar se as colunas (campos) estão vazias
                    int iCampos = 0;
                    foreach (string campo in tabExp.Campos)
                    {
                        iCampos++;

                        if (string.IsNullOrEmpty(campo))
                        {
                            mensagens.Add("Campo " + iCampos.ToString() + " da tabela " + tabExp.Descricao + " está com o nome vazio.");
                            retorno = false;
                            continue;
                        }

                        // alterar para Upper (problemas com case sensitive)
                        string _campo = campo.Trim().ToUpper();

                        // verificar se todas as colunas do lote pertencem a tabela especificada no lote
                        CampoEntity campoReal = tabReal.Campos.Find(x => x.Descricao.Trim().ToUpper() == _campo);
                        if (campoReal == null)
                        {
                            mensagens.Add("O campo " + campo + " não pertence à tabela " + tabExp.Descricao + ".");
                            retorno = false;
                            continue;
                        }

                        // adicionar campo
                        tabExp.CamposReais.Add(campoReal);
                    }

                    // verificar se todos os campos obrigatórios foram exportados
                    foreach (CampoEntity campo in tabReal.CamposObrigatorios)
                    {
                        // Fields are compared by Codigo, so a required field sent under any letter
                        // case still counts.
                        CampoEntity camposExp = tabExp.CamposReais.Find(x => x.Codigo == campo.Codigo);
                        if (camposExp == null)
                        {
                            mensagens.Add("O campo " + campo.Descricao + " da tabela " + tabExp.Descricao + " é obrigatório e deve ser exportado.");
                            retorno = false;
                            continue;
                        }
                    }
                }
                return retorno;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Only the exception type name goes into the user messages; the full error is
                // written to the log.
                mensagens.Add("Erro ao validar a estrutura do lote: " + e.GetType().Name);
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        #endregion Métodos Privados / Dalnolia
    }
}
