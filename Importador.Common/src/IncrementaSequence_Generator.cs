namespace Importador.Common.Sql_Fb_Pg
{
    /// <summary>
    /// Next value of a Firebird generator or PostgreSQL sequence; {0} is its name.
    /// </summary>
    public static class IncrementaSequence_Generator
    {
        public static string Sql
        {
            get
            {
                return CommonConfig.bd.isFirebird
                    ? "select gen_id({0},1) from rdb$database"
                    : "select nextval('{0}')";
            }
        }
    }
}
