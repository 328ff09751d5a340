/*
 * Groups the lookup maps used during an import into one object, so a single instance can be passed
 * around and shared. Each field is a dictionary that is created empty along with its owner and is
 * filled and read by callers. The keys are int codes, strings or IndiceProjeto values. Reading
 * with the plain indexer throws KeyNotFoundException on an absent key, so readers use TryGetValue,
 * ContainsKey or the GetValue extension. String keys use the default ordinal, case-sensitive
 * comparer, so "A1" and "a1" are separate entries.
 */
using System.Collections.Generic;

using PluginImportacaoPeldavik.Model.Entity;

using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    class IndiceEntity
    {
        public Dictionary<int, TabelaFisicaLinhasGrupo> IndiceLinhasGrupo = new Dictionary<int, TabelaFisicaLinhasGrupo>();

        public Dictionary<string, TabelaFisicaVeiculos> IndiceVeiculos = new Dictionary<string, TabelaFisicaVeiculos>();

        public Dictionary<string, RegistroHorizontalEntity> IndiceTerminais = new Dictionary<string, RegistroHorizontalEntity>();

        public Dictionary<string, RegistroHorizontalEntity> IndiceLinhasTabelas = new Dictionary<string, RegistroHorizontalEntity>();

        public Dictionary<int, bool> IndiceLinhasDeslocamento = new Dictionary<int, bool>();

        public Dictionary<string, RepositorioEntity> IndiceLinhasRepositorio = new Dictionary<string, RepositorioEntity>();

        public Dictionary<int, List<TabelaFisicaLinhasEntidades>> IndiceTerminaisLinhas = new Dictionary<int, List<TabelaFisicaLinhasEntidades>>();

        public Dictionary<string, RegistroHorizontalEntity> IndicePontosLocais = new Dictionary<string, RegistroHorizontalEntity>();

        public Dictionary<string, TabelaVerticalJornadas> IndiceJornadas = new Dictionary<string, TabelaVerticalJornadas>();

        public Dictionary<int, TabelaVinculacaoOperacaoLinhas> IndiceVinculacoesGrupo = new Dictionary<int, TabelaVinculacaoOperacaoLinhas>();

        public Dictionary<int, TabelaVinculacaoOperacaoLinhas_PorLinhas> IndiceVinculacoesGrupo_PorLinhas = new Dictionary<int, TabelaVinculacaoOperacaoLinhas_PorLinhas>();

        public Dictionary<string, TabelaVinculacaoOperacaoLinhas> IndiceVinculacoesLinha = new Dictionary<string, TabelaVinculacaoOperacaoLinhas>();

        /// <summary>
        /// The same TabelaFisicaOperacoes records can be reached by int code here and by
        /// description string in the next map.
        /// </summary>
        public Dictionary<int, TabelaFisicaOperacoes> IndiceOperacoesCodigo = new Dictionary<int, TabelaFisicaOperacoes>();

        public Dictionary<string, TabelaFisicaOperacoes> IndiceOperacoesDescricao = new Dictionary<string, TabelaFisicaOperacoes>();

        public Dictionary<int, List<TabelaFisicaEnlaces>> IndiceEnlacesLinhas = new Dictionary<int, List<TabelaFisicaEnlaces>>();

        public Dictionary<int, TabelaFisicaCoordenadaForma> IndiceCoordenadas = new Dictionary<int, TabelaFisicaCoordenadaForma>();
        
        /// <summary>
        /// This map keeps a single record per string key, while the three maps after it hold lists
        /// so that several records can share one key. Calling Add with a key that already exists
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<string, RegistroHorizontalEntity> IndiceLinhasLote = new Dictionary<string, RegistroHorizontalEntity>();
        public Dictionary<string, List<RegistroHorizontalEntity>> IndiceTerminaisLote = new Dictionary<string, List<RegistroHorizontalEntity>>();
        public Dictionary<string, List<RegistroHorizontalEntity>> IndiceMotoristasLote = new Dictionary<string, List<RegistroHorizontalEntity>>();
        public Dictionary<string, List<RegistroHorizontalEntity>> IndiceCobradoresLote = new Dictionary<string, List<RegistroHorizontalEntity>>();

        public Dictionary<int, TabelaFisicaFormasGrupo> IndiceFormasGrupo = new Dictionary<int, TabelaFisicaFormasGrupo>();

        /// <summary>
        /// Keyed by the IndiceProjeto struct, whose Equals and GetHashCode use the line, table and
        /// journey strings together, so keys built from equal strings find the same entry.
        /// </summary>
        public Dictionary<IndiceProjeto, TabelaFisicaProjetos> IndiceProjetos = new Dictionary<IndiceProjeto, TabelaFisicaProjetos>();

        public Dictionary<int, List<TabelaFisicaProjetosLinhas>> IndiceProjetosLinhas = new Dictionary<int, List<TabelaFisicaProjetosLinhas>>();

        public Dictionary<int, List<TabelaFisicaProjetosEnlaces>> IndiceProjetosLinhasEnlaces = new Dictionary<int, List<TabelaFisicaProjetosEnlaces>>();

        public Dictionary<int, List<TabelaFisicaProjetosTerminais>> IndiceProjetosTerminais = new Dictionary<int, List<TabelaFisicaProjetosTerminais>>();

        public Dictionary<string, bool> IndiceListaNegra = new Dictionary<string, bool>();

        /// <summary>
        /// Unlike the maps, this starts null and must be assigned before use.
        /// </summary>
        public TabelaVerticalLinhaDeslocamento LinhaDeslocamento = null;
    }
}
