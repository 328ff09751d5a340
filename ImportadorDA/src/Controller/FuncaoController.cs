/*
 * Runs a named function for the configured company. Under a shared lock it loads table and script
 * metadata from the database, validates the call to get the target table and its parameters, and
 * runs that table's first script. The result is a status plus parallel arrays of result field
 * names and values. Every path, early returns included, ends in the finally block, which adds the
 * collected messages to the error text and clears the static table caches.
 */
using System.Collections.Generic;
using ImportadorDA.Config;
using ImportadorDA.Contract;
using ImportadorDA.Model;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace ImportadorDA.Controller
{
	/// <summary>
	/// Controlador das funções.
	/// </summary>
	class FuncaoController
	{
		/// <summary>
		/// Executa uma função.
		/// </summary>
		public FuncaoResult ExecutarFuncao (string funcao, string[] nomesParametros, string[] valoresParametros)
		{
			Logger.Start (this, "ExecutarFuncao(" + funcao + ")");
			var resultado = new FuncaoResult ();
			var mensagens = new List<string> ();
			Dictionary<string, object> parametros;
			TabelaEntity tabelaDestino;

			// The lock makes calls run one at a time, because the DAO instance and the static
			// TabelaEntity caches are shared.
			lock (DAWrapperImportador.Sync)
			{
				using (var DAO = DAWrapperImportador.Instancia)
				{
					try
					{
						if (!this.CarregarMetadados (DAO, mensagens))
						{
							resultado.Status = FuncaoResult.StatusNaoExecutada;
							return resultado;
						}
						// Names are trimmed and upper-cased in the caller's own array, so " codigo
						// " becomes "CODIGO" before validation.
						for (int i = 0; i < nomesParametros.Length; i++)
							nomesParametros [i] = nomesParametros [i].Trim ().ToUpper ();
						parametros = null;
						tabelaDestino = null;
						var validador = new ValidadorFuncoesController ();
						if (!validador.ValidarFuncao (funcao, nomesParametros, valoresParametros, mensagens, out tabelaDestino, out parametros))
						{
							resultado.Status = FuncaoResult.StatusNaoExecutada;
							return resultado;
						}
						if (tabelaDestino.Scripts == null || tabelaDestino.Scripts.Count == 0)
						{
							mensagens.Add ("A função está sem scripts associados.");
							resultado.Status = FuncaoResult.StatusNaoExecutada;
							return resultado;
						}
						// Only the first script of the target table is run.
						using (var controller = new ScriptController (tabelaDestino.Scripts[0], true))
						{
							if (controller.Iniciar (mensagens))
							{
								var camposResultado = new Dictionary<string, string> ();
								string mensagemErro;
								if (controller.ExecutarFuncao (parametros, camposResultado, out mensagemErro))
								{
									resultado.Status = FuncaoResult.StatusSucesso;
									resultado.CamposResultado = new string[camposResultado.Count];
									resultado.ValoresResultado = new string[camposResultado.Count];
									// Field i in CamposResultado pairs with value i in
									// ValoresResultado, both taken in dictionary enumeration
									// order.
									var i = 0;
									foreach (var par in camposResultado)
									{
										resultado.CamposResultado[i] = par.Key;
										resultado.ValoresResultado[i] = par.Value;
										i++;
									}
									resultado.MensagemErro = null;
								}
								else
								{
									resultado.Status = FuncaoResult.StatusExecutadaFalhas;
									resultado.MensagemErro = mensagemErro;
								}
							}
							else
								resultado.Status = FuncaoResult.StatusExecutadaFalhas;
						}
					}
					finally
					{
						// A line break goes between an existing error text and the messages; when
						// MensagemErro is null or empty, the messages alone make up the text.
						if (!string.IsNullOrEmpty (resultado.MensagemErro) && mensagens.Count > 0)
							resultado.MensagemErro += "\r\n";
						mensagens.ForEach (x => resultado.MensagemErro += x + "\r\n");
						TabelaEntity.Tabelas.Clear ();
						TabelaEntity.Cache.Clear ();
						Logger.End ();
					}
				}
			}
			return resultado;
		}

		/// <summary>
		/// Carregar os metadados a partir do banco de dados.
		/// </summary>
		private bool CarregarMetadados (IProvedorDAO DAO, List<string> mensagens)
		{
			Logger.Start (this, "CarregarMetadados");
			try
			{
				Logger.Debug ("Carregando as tabelas.");
				// Tables load before scripts, and an exception from either is logged and turned
				// into false with a user message.
				DAO.CarregarTabelas (Configuracao.CodigoEmpresa);
				Logger.Debug ("Carregando os scripts.");
				DAO.CarregarScripts (Configuracao.CodigoEmpresa);
				return true;
			}
			catch (System.Exception ex)
			{
				mensagens.Add ("Falha ao comunicar com o banco de dados.");
				Logger.Error (ex);
				return false;
			}
			finally
			{
				Logger.End ();
			}
		}
	}
}
