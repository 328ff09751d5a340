/*
 * Registers the file logger and points the database settings at Configuracao.CaminhoConnection. It
 * then starts the services, blocks until Ctrl+C and disposes them.
 */
using System;
using System.Threading;
using Importador.Common;
using ImportadorDA.Config;
using ImportadorDA.Controller;
using ImportadorDA.Model;
using TabelasVerticais.API;

namespace ImportadorDA
{
    /// <summary>
    /// Starts the three services and keeps them up until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The logger is registered first because Logger drops lines while no logger is
            // registered, so startup messages would be lost.
            Logger.Registrar(new FileLogger());
            // isFirebird false makes the session factory use PostgreSQL; this must run before
            // anything opens a session.
            CommonConfig.bd = new BancoDados() { isFirebird = false, ConexaoBanco = Configuracao.CaminhoConnection };
            Configuracao.ConexaoFisica = Configuracao.CaminhoConnection;

            var fim = new ManualResetEvent(false);
            // Cancelling the event keeps Ctrl+C from ending the process, so control returns past
            // WaitOne and Dispose runs.
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; fim.Set(); };

            ServicoController.Instancia.Iniciar();
            Console.WriteLine(Configuracao.NomeServico + " iniciado:");
            Console.WriteLine("  " + Configuracao.UrlServicoBasic);
            Console.WriteLine("  " + Configuracao.UrlServicoFlat);
            Console.WriteLine("  " + Configuracao.UrlServicoRPC);
            Console.WriteLine("Ctrl+C encerra.");

            fim.WaitOne();
            ServicoController.Instancia.Dispose();
            Console.WriteLine(Configuracao.NomeServico + " encerrado.");
        }
    }
}
