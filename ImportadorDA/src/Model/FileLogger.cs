/*
 * Writes messages to two daily text files, one for Log and one for Assert, in the configured
 * folder or under a Logs folder beside the assembly. The constructor opens both files, and each
 * write passes through Write under one shared lock. When the calendar date has moved past the date
 * the files were opened, Write first reopens both files for the new day. Write errors are
 * swallowed, so logging does not throw to callers.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using ImportadorDA.Config;
using TabelasVerticais.API;

namespace ImportadorDA.Model
{
    internal class FileLogger : ILogger
    {
        #region Atributos

        protected StreamWriter streamLog;
        protected StreamWriter streamAssert;
        protected DateTime DataArquivo;
        /// <summary>
        /// A single lock guards both streams and DataArquivo. C# lock is reentrant, so Log and
        /// Assert taking it before Write takes it again does not deadlock.
        /// </summary>
        protected APIExportador.Threading.Lock writeLock = new APIExportador.Threading.Lock();

        #endregion

        #region Construtores

        public FileLogger()
        {
            Iniciar();
        }

        #endregion

        #region Métodos Privados

        private bool Iniciar()
        {
            DataArquivo = DateTime.Now;

            string dirLog = Configuracao.CaminhoLog;
            // An empty or missing configured path falls back to
            // Logs\Integradores\ImportadorTabelas under the executing assembly's folder.
            if (string.IsNullOrEmpty(dirLog))
            {
                dirLog = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                dirLog = Path.Combine(dirLog, "Logs");
                dirLog = Path.Combine(dirLog, "Integradores");
                dirLog = Path.Combine(dirLog, "ImportadorTabelas");
            }

            Directory.CreateDirectory(dirLog);

            streamLog = AbrirArquivo(dirLog, "Log.txt");
            streamAssert = AbrirArquivo(dirLog, "Assert.txt");

            return true;
        }

        private StreamWriter AbrirArquivo(string dir, string arquivo)
        {
            // The file name is the year, the month and the day run together, then an underscore
            // and the file name. getDecimal pads month 3 to 03, so the names sort by date.
            string log = String.Format("{0}{1}{2}_{3}", getDecimal(DataArquivo.Year), getDecimal(DataArquivo.Month), getDecimal(DataArquivo.Day), arquivo);
            string path = Path.Combine(dir, log);
            StreamWriter stream = null;
            // The loop retries every 500 ms until the file opens, so a file held by another
            // process blocks the caller instead of failing. Only IOException is retried; other
            // errors propagate.
            do
            {
                try
                {
                    stream = File.Exists(path) ? File.AppendText(path) : File.CreateText(path);
                    stream.AutoFlush = true;
                }
                catch (IOException)
                {
                    stream = null;
                    Thread.Sleep(500);
                }
            }
            while (stream == null);
            return stream;
        }

        private String getDecimal(int value)
        {
            return value.ToString().PadLeft(2, '0');
        }
        #endregion

        #region ILogger Members

        public void Dispose()
        {
            try
            {
                streamLog.Close();
                streamAssert.Close();
            }
            catch
            {
            }
        }

        public void Log(LogLevel level, string message)
        {
            // The field is read under the lock, so a rollover on another thread is not missed.
            lock (writeLock)
                Write(streamLog, message);
        }

        public void Assert(string message)
        {
            lock (writeLock)
                Write(streamAssert, message);
        }

        #endregion

        private void Write(StreamWriter stream, String message)
        {
            lock (writeLock)
            {
                if (stream == null)
                    return;

                if (DateTime.Now.Date != DataArquivo.Date)
                {
                    // Dispose closes the stream that was passed in, so the code records which
                    // stream it was and swaps in the newly opened one. For example, the first
                    // message after midnight closes both files and writes to new ones named for
                    // the new day.
                    bool ehAssert = stream == streamAssert;
                    Dispose();
                    Iniciar();
                    stream = ehAssert ? streamAssert : streamLog;
                }

                if (stream != null)
                {
                    // A failed write is dropped so that a logging problem never reaches the
                    // caller.
                    try
                    {
                        stream.WriteLine(message);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
