namespace APIExportador.Threading
{
    /// <summary>
    /// An object to lock on.
    /// </summary>
    public class Lock
    {
    }
}
