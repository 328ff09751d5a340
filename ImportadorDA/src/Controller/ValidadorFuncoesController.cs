/*
 * Checks a function call, given as parallel arrays of parameter names and values, against a table
 * definition and converts each value to the field's physical type. The function is the table in
 * TabelaEntity.Tabelas whose Descricao matches the name without regard to case. ValidarFuncao
 * collects every problem as a message instead of stopping at the first, and fills valores only
 * with parameters that pass.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.Entity;
using TabelasVerticais.API;

namespace ImportadorDA.Controller
{
    public class ValidadorFuncoesController
    {
        /// <summary>
        /// A missing name, an unknown function or arrays of different lengths return false at once.
        /// Missing mandatory fields and bad parameters are all collected before returning. tabela
        /// is set as soon as the function is found, even if validation fails later.
        /// </summary>
        internal bool ValidarFuncao(string funcao, string[] nomesParametros, string[] valoresParametros, List<string> mensagens, out TabelaEntity tabela, out Dictionary<string, object> valores)
        {
            Logger.Start(this, "ValidarFuncao");
            bool sucesso = true;
            valores = new Dictionary<string, object>();
            tabela = null;
            try
            {
                if (string.IsNullOrEmpty(funcao))
                {
                    mensagens.Add("Nome da função não informado.");
                    return false;
                }

                //Encontra a tabela
                var tabelaAlvo = TabelaEntity.Tabelas.Find(x => x.Descricao.ToUpper() == funcao.ToUpper());
                if (tabelaAlvo == null)
                {
                    mensagens.Add("A função " + funcao + " não existe.");
                    return false;
                }
                tabela = tabelaAlvo;
                Dictionary<string, string> parametros = new Dictionary<string, string>();
                if (nomesParametros.Length != valoresParametros.Length)
                {
                    mensagens.Add("O total de parâmetros informados não é igual ao total de valores.");
                    return false;
                }
                // A name repeated in the array keeps its last value.
                for (int i = 0; i < nomesParametros.Length; i++)
                {
                    parametros[nomesParametros[i]] = valoresParametros[i];
                }
                //Verificar se todos os campos obrigatórios foram informados
                foreach (var campoObg in tabelaAlvo.CamposObrigatorios)
                {
                    // Parameter names are used as given while field names are upper-cased, so
                    // names must arrive in upper case to match. "DATA" matches a field "Data", but
                    // "data" is reported both as missing and as not belonging to the function.
                    if (!parametros.ContainsKey(campoObg.Descricao.ToUpper()))
                    {
                        mensagens.Add("O parâmetro " + campoObg.Descricao + " da função é obrigatório e deve ser informado.");
                        sucesso = false;
                    }
                }
                //Verificar se todos os campos informados são realmente da tabela
                foreach (var parametro in parametros)
                {
                    CampoEntity campo = tabelaAlvo.Campos.Find(x => x.Descricao.ToUpper() == parametro.Key);
                    if (campo == null)
                    {
                        mensagens.Add("O parâmetro " + parametro.Key + " não pertence à função.");
                        sucesso = false;
                    }
                    else
                    {
                        object valorConvertido;
                        if (!ValidarValorParametro(campo, parametro.Value, mensagens, out valorConvertido))
                        {
                            sucesso = false;
                        }
                        else
                        {
                            // Keyed by the parameter name as received. For an empty or null value,
                            // the entry holds that value unconverted.
                            valores[parametro.Key] = valorConvertido;
                        }
                    }
                }
                return sucesso;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                mensagens.Add("Erro ao validar a função: " + Logger.ErrorMessage(e));
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// An empty or null value is accepted without conversion. Field types other than DATETIME,
        /// DECIMAL and INT keep the text and always pass.
        /// </summary>
        private bool ValidarValorParametro(CampoEntity campo, string valor, List<string> mensagens, out object valorSaida)
        {
            bool sucesso = true;
            valorSaida = valor;
            string tipo = "desconhecido";
            if(string.IsNullOrEmpty(valor))
            {
                return true;
            }
            switch(campo.TipoFisicoCampo)
            {
                case TiposFisicosCampo.DATETIME:
                    tipo = "uma data/hora válida";
                    try
                    {
                        // DateTime.Parse here uses the current culture.
                        valorSaida = DateTime.Parse(valor);
                    }
                    catch
                    {
                        sucesso = false;
                    }
                    break;
                case TiposFisicosCampo.DECIMAL:
                    tipo = "um número real válido";
                    try
                    {
                        // Dots become commas before parsing with the current culture. So "1.5" is
                        // read as "1,5", which gives 1.5 only under a culture whose decimal
                        // separator is a comma.
                        valorSaida = double.Parse(valor.Replace('.', ','));
                    }
                    catch
                    {
                        sucesso = false;
                    }
                    break;
                case TiposFisicosCampo.INT:
                    tipo = "um número inteiro válido";
                    try
                    {
                        valorSaida = int.Parse(valor);
                    }
                    catch
                    {
                        sucesso = false;
                    }
                    break;                
            }
            // Failure happens only in the three typed cases, so the message always names one of
            // their expected kinds and never "desconhecido".
            if(!sucesso)
            {
                mensagens.Add("O valor informado para o parâmetro " + campo.Descricao + " não é " + tipo + "(" + valor + ").");
                Logger.Error("Valor inválido para o campo " + campo.Descricao + ": " + valor);
            }
            return sucesso;
        }
    }
}
