using PluginImportacaoJalberio.Entity;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;


namespace PluginImportacaoJalberio.Model
{
    /// <summary>
    /// Lazily created singleton. The check-then-assign in Instancia is not synchronized.
    /// </summary>
    public class DAWrapper
        : IProvedorDAO
    {
        private static DAWrapper s_Instancia;

        public static DAWrapper Instancia
        {
            get
            {
                if (s_Instancia == null)
                    s_Instancia = new DAWrapper();

                return s_Instancia;
            }
        }

        /// <summary>
        /// The controller iterates the result directly, so a null list here ends the batch with
        /// ProcessarLote returning false.
        /// </summary>
        public List<RegistroHorizontalEntity> CarregarRegistros(TabelaEntity tabela, int codigoLote)
        {
            return null;
        }

        public int? CarregarCodigoOperacao(string descricaoOperacao)
        {
            return null;
        }

        public int? CarregarCodigoVeiculo(string placaVeiculo)
        {
            return null;
        }

        public TabelaFisica_MACROS_TABELA_DINAMICA CarregarMacrosTabelasDinamicas(string descOperacao, string campoReferencia, string descMacro)
        {
            return null;
        }

        public void IniciarTransacao()
        {
        }

        public void AplicarTransacao()
        {
        }
        
        public void CancelarTransacao()
        {
        }

        public void Inserir_TABELAS_DINAMICAS_ITINERARIO(TabelaFisica_TABELAS_DINAMICAS_ITINERARIO tab_din_itinerario) 
        {
        }

        public void Inserir_TABELAS_DINAMICAS_VEICULO(TabelaFisica_TABELAS_DINAMICAS_VEICULOS tab_din_veiculo)
        {
        }

        public void Inserir_TABELAS_DINAMICAS(TabelaFisica_TABELAS_DINAMICAS tabDinamica)
        {
        }

        public void Inserir_TABELAS_DINAMICAS_REGISTRO(TabelaFisica_TABELAS_DINAMICAS_REGISTROS tab_din_registro) 
        {
        }

        /// <summary>
        /// Each ProximoCodigo_ call is expected to return a fresh key. Every inserted row takes its
        /// CODIGO from one of them.
        /// </summary>
        public int ProximoCodigo_TABELAS_DINAMICAS_ITINERARIO() 
        {
            return 0;
        }

        public int ProximoCodigo_TABELAS_DINAMICAS_REGISTRO() 
        {
            return 0;
        }

        public int ProximoCodigo_TABELAS_DINAMICAS() 
        {
            return 0;
        }
    }
}
