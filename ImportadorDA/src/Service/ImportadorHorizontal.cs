using System;
using System.Collections.Generic;
using ImportadorDA.Contract;
using ImportadorDA.Controller;
using TabelasVerticais.API;

namespace ImportadorDA.Service
{
    /// <summary>
    /// The service behind the Basic and Flat endpoints. Every call goes to one ImportadorController,
    /// whose fields carry over between calls.
    /// </summary>
    public class ImportadorHorizontal : IServicoImportadorHorizontal
    {
        private static readonly ImportadorController s_Controller = new ImportadorController();

        public LoteResult EnviarLote(LoteExportacao lote)
        {
            return Receber(() => lote);
        }

        public LoteResult EnviarLoteH(LoteExportacaoH lote)
        {
            return Receber(() => ImportadorController.Converter(lote));
        }

        public LoteResult ExportarLote(string tabela, string[] campos, string[] registros)
        {
            return Receber(() => ImportadorController.Converter(tabela, campos, registros));
        }

        public FuncaoResult ExecutarFuncao(string funcao, string[] nomesParametros, string[] valoresParametros)
        {
            try
            {
                return new FuncaoController().ExecutarFuncao(funcao, nomesParametros, valoresParametros);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return new FuncaoResult() { Status = FuncaoResult.StatusNaoExecutada, MensagemErro = ex.Message };
            }
        }

        public void ReprocessarLote(int codigoLote, bool codigoDalnolia)
        {
            new ReprocessadorController().Reprocessar(codigoLote, codigoDalnolia);
        }

        public void ReprocessarLotes(DateTime data)
        {
            new ReprocessadorController().Reprocessar(data);
        }

        /// <summary>
        /// A code above 0 is the stored batch's control code; -1 is a failure. An exception
        /// becomes a failure with its message.
        /// </summary>
        private static LoteResult Receber(Func<LoteExportacao> lote)
        {
            var resultado = new LoteResult();
            try
            {
                List<string> mensagens;
                resultado.IdentificadorLote = s_Controller.ReceberLote(lote(), out mensagens);
                resultado.Sucesso = resultado.IdentificadorLote > 0;
                if (mensagens.Count > 0)
                    resultado.MensagemErro = string.Join("\r\n", mensagens);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                resultado.IdentificadorLote = -1;
                resultado.Sucesso = false;
                resultado.MensagemErro = ex.Message;
            }
            return resultado;
        }
    }

    /// <summary>
    /// The same operations in RPC/encoded style, for the RPC endpoint.
    /// </summary>
    public class ServicoImportadorRPC : ImportadorHorizontal, IServicoImportadorRPC
    {
    }
}
