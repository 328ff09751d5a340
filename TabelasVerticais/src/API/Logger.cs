using System;
using System.Collections.Generic;
using System.Threading;

namespace TabelasVerticais.API
{
    /// <summary>
    /// Thrown by Logger.Assert when its condition is false; the message is the text for the user.
    /// </summary>
    public class AssertException : Exception
    {
        public AssertException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Process-wide log. Each thread keeps its own stack of scopes (Start/End) and assertion
    /// context; every line goes to all the registered loggers.
    /// </summary>
    public static class Logger
    {
        private static readonly List<ILogger> s_Loggers = new List<ILogger>();

        [ThreadStatic]
        private static Stack<string> s_Escopos;
        [ThreadStatic]
        private static string s_Contexto;
        [ThreadStatic]
        private static string s_ContextoAssert;

        private static Stack<string> Escopos
        {
            get { return s_Escopos ?? (s_Escopos = new Stack<string>()); }
        }

        public static void Registrar(ILogger logger)
        {
            lock (s_Loggers)
                s_Loggers.Add(logger);
        }

        public static void Remover(ILogger logger)
        {
            lock (s_Loggers)
                s_Loggers.Remove(logger);
        }

        /// <summary>
        /// Names the calling thread in its log lines.
        /// </summary>
        public static void Init(string contexto)
        {
            s_Contexto = contexto;
        }

        public static void Start(object origem, string metodo)
        {
            Start((origem == null ? "" : origem.GetType().Name + ".") + metodo);
        }

        public static void Start(string contexto)
        {
            Escopos.Push(contexto);
            Debug("Início");
        }

        public static void End()
        {
            if (Escopos.Count == 0)
                return;
            Debug("Fim");
            Escopos.Pop();
        }

        public static void Log(string mensagem)
        {
            Escrever(LogLevel.Info, mensagem);
        }

        public static void Debug(string mensagem)
        {
            Escrever(LogLevel.Debug, mensagem);
        }

        public static void Error(string mensagem)
        {
            Escrever(LogLevel.Error, mensagem);
        }

        public static void Error(Exception ex)
        {
            Escrever(LogLevel.Error, ex.ToString());
        }

        public static void Error(Exception ex, string mensagem)
        {
            Escrever(LogLevel.Error, mensagem + ": " + ex);
        }

        /// <summary>
        /// An exception that ends one record and is then swallowed by its caller: an assertion is
        /// logged by its message alone, anything else in full.
        /// </summary>
        public static void ErrorInner(Exception ex)
        {
            Escrever(LogLevel.Error, ex is AssertException ? ex.Message : ex.ToString());
        }

        /// <summary>
        /// The short text shown to the user; the full error goes to the log through Error.
        /// </summary>
        public static string ErrorMessage(Exception ex)
        {
            while (ex.InnerException != null && !(ex is AssertException))
                ex = ex.InnerException;
            return ex.Message;
        }

        /// <summary>
        /// Sets the context written before the messages of the assertions that follow.
        /// </summary>
        public static void BeginAssert(string contexto)
        {
            s_ContextoAssert = contexto;
        }

        public static void ClearAssert()
        {
            s_ContextoAssert = null;
        }

        /// <summary>
        /// Does nothing when the condition holds; otherwise writes the message to the assertion
        /// log and, inside a BeginAssert context, throws AssertException with it, which ends the
        /// record. Outside one the failed assertion is only logged.
        /// </summary>
        public static void Assert(bool condicao, string mensagem)
        {
            if (condicao)
                return;
            string texto = s_ContextoAssert == null ? mensagem : s_ContextoAssert + ": " + mensagem;
            foreach (var logger in Destinos())
                logger.Assert(Formatar(LogLevel.Error, texto));
            Escrever(LogLevel.Error, texto);
            if (s_ContextoAssert != null)
                throw new AssertException(mensagem);
        }

        private static ILogger[] Destinos()
        {
            lock (s_Loggers)
                return s_Loggers.ToArray();
        }

        private static string Formatar(LogLevel nivel, string mensagem)
        {
            string escopo = Escopos.Count > 0 ? Escopos.Peek() : "";
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2,-5} {3}{4}{5}",
                DateTime.Now, s_Contexto ?? Thread.CurrentThread.ManagedThreadId.ToString(), nivel,
                new string(' ', Math.Max(0, Escopos.Count - 1) * 2), escopo == "" ? "" : escopo + ": ", mensagem);
        }

        private static void Escrever(LogLevel nivel, string mensagem)
        {
            var destinos = Destinos();
            if (destinos.Length == 0)
                return;
            string linha = Formatar(nivel, mensagem);
            foreach (var logger in destinos)
            {
                try
                {
                    logger.Log(nivel, linha);
                }
                catch
                {
                }
            }
        }
    }
}
