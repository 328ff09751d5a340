/*
 * Loads an import or function plug-in from a DLL named in a script entry and drives it. Iniciar
 * parses the script text and loads the assembly once per process through a static cache. It then
 * picks the first type that implements the required plug-in interface, creates it with its
 * parameterless constructor, puts the company codes into the shared session and calls the
 * plug-in's Iniciar. ProcessarLoteImportado or ExecutarFuncao work only after Iniciar has returned
 * true, and Dispose releases the plug-in. Errors reach callers as text added to their message
 * list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using ImportadorDA.Model;
using TabelasVerticais.Entity;
using ImportadorDA.Config;
using TabelasVerticais.API;

namespace ImportadorDA.Controller
{
    public class ScriptController : IDisposable
    {
        /// <summary>
        /// Keyed by the trimmed assembly text as written. Entries are never removed, and Dispose
        /// only clears the instance's own reference.
        /// </summary>
        private static Dictionary<string, Assembly> s_LoadedAssemblies = new Dictionary<string,Assembly>(); 
        private ScriptEntity m_Script;        
        private volatile bool m_Disposed = false;        
        private IPluginImportacao m_PluginImportacao;
        private IPluginFuncao m_PluginFuncao;
        private Type m_PluginType;
        private Assembly m_Assembly;
        /// <summary>
        /// When true, Iniciar looks for IPluginFuncao and fills m_PluginFuncao; otherwise it looks
        /// for IPluginImportacao and fills m_PluginImportacao.
        /// </summary>
        private bool m_Funcao = false;

        public ScriptController(ScriptEntity script)
        {
            m_Script = script;
        }

        public ScriptController(ScriptEntity script, bool funcao) : this(script)
        {
            m_Funcao = funcao;
        }

        public bool Iniciar(List<string> mensagens)
        {
            Logger.Start(this, "Iniciar(" + m_Script.Script + ")");
            // The format is "assembly[,class]". For example, "Plugins.dll, MeuPlugin" gives
            // assembly "Plugins.dll" and classe "meuplugin". Without a comma, classe is null and
            // any type may match, and any text after a second comma is ignored.
            string[] dados = m_Script.Script.Split(',');
            string assembly = dados[0].Trim();
            string classe = dados.Length > 1 ? dados[1].Trim().ToLower() : null;

            try
            {
                try
                {
                    if (!s_LoadedAssemblies.TryGetValue(assembly, out m_Assembly))
                    {
                        Logger.Debug("Carregando o assembly " + assembly);
                        string dir = AppDomain.CurrentDomain.BaseDirectory;
                        // A relative name is resolved against the application's base directory.
                        string caminho = Path.Combine(dir, assembly);
                        m_Assembly = Assembly.LoadFrom(caminho);
                        s_LoadedAssemblies[assembly] = m_Assembly;
                    }
                }
                catch(Exception ex)
                {
                    mensagens.Add("O assembly especificado não pode ser carregado: " + ex.GetType().Name);
                    Logger.Error(ex);
                    return false;
                }                

                string nomeClassePlugin = m_Funcao ? typeof(IPluginFuncao).FullName : typeof(IPluginImportacao).FullName;                
                // Interfaces are compared by full name rather than type identity, so a type that
                // implements an interface with the same full name from another loaded assembly
                // still matches. The class filter compares the short type name in lower case, and
                // the first match wins.
                foreach (var type in m_Assembly.GetTypes())
                {
                    if (classe != null && type.Name.ToLower() != classe)
                    {
                        continue;
                    }
                    foreach (var intf in type.GetInterfaces())
                    {
                        if (intf.FullName == nomeClassePlugin)
                        {
                            m_PluginType = type;
                            break;
                        }
                    }
                    if (m_PluginType != null)
                    {
                        break;
                    }
                }

                if (m_PluginType == null)
                {
                    Logger.Error("A biblioteca especificada não contém classes que implementem " + nomeClassePlugin);
                    mensagens.Add("A biblioteca especificada não contém classes que implementem " + nomeClassePlugin);                    
                    return false;
                }
                
                Logger.Log("Encontrou o plugin " + m_PluginType.FullName);

                // For a type with no public parameterless constructor this returns null and the
                // next call throws. The outer catch turns that into a message and false.
                var constructor = m_PluginType.GetConstructor(Type.EmptyTypes);
                object o = constructor.Invoke(new object[] { });
                // Written before the plug-in's Iniciar, so the plug-in can already read them
                // during its startup.
                PluginSharedMemory.Session["CodigoEmpresa"] = Configuracao.CodigoEmpresa;
                PluginSharedMemory.Session["CodigoEmpresa_Planejamento"] = Configuracao.CodigoEmpresa_Planejamento;
                if (m_Funcao)
                {
                    m_PluginFuncao = (IPluginFuncao)o;
                    m_PluginFuncao.Iniciar();
                }
                else
                {
                    m_PluginImportacao = (IPluginImportacao)o;
                    m_PluginImportacao.Iniciar();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                mensagens.Add(Logger.ErrorMessage(ex));
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// A second call returns at once. Exceptions from a plug-in's Dispose are swallowed, so the
        /// remaining fields are still cleared.
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            if (m_PluginImportacao != null)
            {
                try
                {
                    m_PluginImportacao.Dispose();
                }
                catch
                {
                }
                m_PluginImportacao = null;
            }
            if (m_PluginFuncao != null)
            {
                try
                {
                    m_PluginFuncao.Dispose();
                }
                catch { }
                m_PluginFuncao = null;
            }
            m_Assembly = null;
        }

        /// <summary>
        /// Needs a successful Iniciar in import mode; otherwise m_PluginImportacao is null and the
        /// call ends in the catch, which returns false with a message. A non-empty error text from
        /// the plug-in is added to the list even when the plug-in returns true.
        /// </summary>
        public bool ProcessarLoteImportado(LoteEntity lote, List<string> mensagens, string json)
        {
            Logger.Start(this, "ProcessarLoteImportado(" + lote.Codigo.ToString() + ")");
            try
            {
                string mensagemErro;
                bool r = m_PluginImportacao.ProcessarLoteImportado(lote, out mensagemErro, json);
                if (!string.IsNullOrEmpty(mensagemErro))
                    mensagens.Add(mensagemErro);
                return r;
            }
            catch (Exception e)
            {
                mensagens.Add(Logger.ErrorMessage(e));
                Logger.Error(e);
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Executa a função informada como parametro.
        /// </summary>
        /// <param name="parametros">Dicionário que contém os parâmetros da função.</param>
        /// <param name="resultado">Dicionário que será preenchido com o resultado da função.</param>
        /// <param name="mensagemErro">Armazena a mensagem de erro caso ocorra qualquer problema na execução da função.</param>
        public bool ExecutarFuncao(Dictionary<string, object> parametros, Dictionary<string, string> resultado, out string mensagemErro)
        {
            Logger.Start(this, "ExecutarFuncao");
            // The out value must be assigned before the try. If the plug-in throws, the method
            // logs it and returns false with the error's message.
            mensagemErro = null;
            try
            {
                return m_PluginFuncao.Executar(parametros, resultado, out mensagemErro);
            }
            catch (Exception e)
            {                
                mensagemErro = Logger.ErrorMessage(e);
                Logger.Error(e);
            }
            finally
            {
                Logger.End();
            }
            return false;
        }


    }
}
