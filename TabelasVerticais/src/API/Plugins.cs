using System;
using System.Collections.Generic;
using TabelasVerticais.Entity;

namespace TabelasVerticais.API
{
    /// <summary>
    /// A script that runs on a batch after it is stored.
    /// </summary>
    public interface IPluginImportacao : IDisposable
    {
        string Nome { get; }
        string Descricao { get; }
        bool Iniciar();
        bool ProcessarLoteImportado(LoteEntity lote, out string mensagem, string json);
        bool ProcessarRegistrosImportados(int[] registros, out string mensagem);
        bool ProcessarLoteExportado(LoteEntity lote, out string mensagem);
        bool ProcessarRegistrosExportados(int[] registros, out string mensagem);
    }

    /// <summary>
    /// A script that answers a function call with named results.
    /// </summary>
    public interface IPluginFuncao : IDisposable
    {
        bool Iniciar();
        bool Executar(Dictionary<string, object> parametros, Dictionary<string, string> resultado, out string mensagemErro);
    }

    /// <summary>
    /// What the program running the scripts offers them. A null batch reads every row.
    /// </summary>
    public interface IPluginHost
    {
        List<RegistroHorizontalEntity> CarregarTabelaFisica(TabelaEntity tabela, LoteEntity lote);
    }

    public static class PluginHost
    {
        /// <summary>
        /// The host that runs the scripts now.
        /// </summary>
        public static IPluginHost Host { get; set; }
    }

    public static class PluginSharedMemory
    {
        private static readonly Dictionary<string, object> s_Session = new Dictionary<string, object>();

        /// <summary>
        /// One bag of values for the whole process, shared by the host and the scripts.
        /// </summary>
        public static Dictionary<string, object> Session
        {
            get { return s_Session; }
        }
    }
}
