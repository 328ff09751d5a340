namespace Importador.Common
{
    /// <summary>
    /// The database the process works on; set once at the start, before the first session.
    /// </summary>
    public static class CommonConfig
    {
        public static BancoDados bd { get; set; }
    }

    public class BancoDados
    {
        public bool isFirebird { get; set; }
        public string ConexaoBanco { get; set; }
    }
}
