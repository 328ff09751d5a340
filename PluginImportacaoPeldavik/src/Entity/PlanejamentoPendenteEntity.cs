/*
 * Collects the pending planning items of one import in typed lists. The constructor creates each
 * list empty, so callers can add without null checks. The first six lists have private setters, so
 * they stay the instances built here. The project lists and ProjetosAtualizar are settable, so
 * callers may replace them. The class only holds data and does no checking of its contents.
 */
using System.Collections.Generic;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    internal class PlanejamentoPendenteEntity
    {
        public List<LinhaPendenteEntity> Linhas { get; private set; }
        public List<VinculacaoTerminalPendenteEntity> VinculacoesTerminais { get; private set; }
        public List<EnlacePendenteEntity> Enlaces { get; private set; }
        public List<VinculacaoLinhaPendenteEntity> VinculacoesLinhas { get; private set; }
        public List<RepositorioEntity> Entidades { get; private set; }
        public List<ItinerarioPendenteEntity> Itinerarios { get; private set; }
        public List<ProjetoPendente> Projetos { get; set; }
        public List<ProjetoLinhaPendente> ProjetosLinhas { get; set; }
        public List<ProjetoEnlacePendente> ProjetosEnlaces { get; set; }
        public List<ProjetoTerminalPendente> ProjetosTerminais { get; set; }
        /// <summary>
        /// Codes of projects to update, kept as plain integers.
        /// </summary>
        public List<int> ProjetosAtualizar { get; set; }

        public PlanejamentoPendenteEntity()
        {
            Linhas = new List<LinhaPendenteEntity>();
            VinculacoesTerminais = new List<VinculacaoTerminalPendenteEntity>();
            Enlaces = new List<EnlacePendenteEntity>();
            VinculacoesLinhas = new List<VinculacaoLinhaPendenteEntity>();
            Entidades = new List<RepositorioEntity>();
            Itinerarios = new List<ItinerarioPendenteEntity>();
            Projetos = new List<ProjetoPendente>();
            ProjetosLinhas = new List<ProjetoLinhaPendente>();
            ProjetosEnlaces = new List<ProjetoEnlacePendente>();
            ProjetosTerminais = new List<ProjetoTerminalPendente>();
            ProjetosAtualizar = new List<int>();
        }
    }
}
