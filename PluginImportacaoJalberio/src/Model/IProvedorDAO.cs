/*
 * Everything ImportacaoController needs from storage: batch loading, lookups by description or
 * plate, new codes from sequences, and the inserts. The inserts must fall between IniciarTransacao
 * and AplicarTransacao or CancelarTransacao. DAWrapper implements this contract, and the
 * controller depends only on it.
 */
using System.Collections.Generic;
using TabelasVerticais.Entity;
using PluginImportacaoJalberio.Entity;

namespace PluginImportacaoJalberio.Model
{
    public interface IProvedorDAO
    {
        List<RegistroHorizontalEntity> CarregarRegistros
        (TabelaEntity tabela, int codigoLote);

        /// <summary>
        /// Call order for each unit of work: IniciarTransacao, then the inserts, then exactly one
        /// of AplicarTransacao or CancelarTransacao.
        /// </summary>
        void IniciarTransacao();
        void AplicarTransacao();
        void CancelarTransacao();
        void Inserir_TABELAS_DINAMICAS_ITINERARIO(TabelaFisica_TABELAS_DINAMICAS_ITINERARIO tab_din_itinerario);
        void Inserir_TABELAS_DINAMICAS_VEICULO(TabelaFisica_TABELAS_DINAMICAS_VEICULOS tab_din_veiculo);
        void Inserir_TABELAS_DINAMICAS(TabelaFisica_TABELAS_DINAMICAS tabDinamica);
        void Inserir_TABELAS_DINAMICAS_REGISTRO(TabelaFisica_TABELAS_DINAMICAS_REGISTROS tab_din_registro);

        TabelaFisica_MACROS_TABELA_DINAMICA CarregarMacrosTabelasDinamicas(string descOperacao, string campoReferencia, string descMacro);
        /// <summary>
        /// Both lookups return null when nothing matches.
        /// </summary>
        int? CarregarCodigoOperacao(string descricaoOperacao);
        int? CarregarCodigoVeiculo(string placaVeiculo);

        int ProximoCodigo_TABELAS_DINAMICAS_ITINERARIO();
        int ProximoCodigo_TABELAS_DINAMICAS_REGISTRO();
        int ProximoCodigo_TABELAS_DINAMICAS();
        
    }
}
