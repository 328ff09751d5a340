/*
 * Sets out the data-access contract the importer works through. It covers transaction control, a
 * second "physical" database reached through a connection string, and loading of tables, indices,
 * associations, scripts, batches and records. It also covers inserting records, batches, lines,
 * forms and repository rows. New codes come from ProximoCodigo, which takes a sequence name as a
 * string. The interface itself enforces no order of calls.
 */
using ImportadorDA.Model.Entity;
using System.Collections.Generic;
using TabelasVerticais.Entity;

namespace ImportadorDA.Model
{
    public interface IProvedorDAO
    {
        void AbrirTransacao();
        void AplicarTransacao();
        void AssociarTabelasLote(LoteEntity lote, List<TabelaEntity> tabelas);
        void CancelarTransacao();
        List<AssociacaoTabelaEntity> CarregarAssociacoes(int empresa);
        List<IndiceTabelaEntity> CarregarIndices(int empresa);
        LoteEntity CarregarLote(int codigoLote);
        LoteEntity CarregarLote(int codigoLote, bool codigoInterno);
        List<LoteEntity> CarregarLotes(System.DateTime data);
        List<RegistroHorizontalEntity> CarregarRegistros(int chaveEstrangeira);
        List<RegistroHorizontalEntity> CarregarRegistrosTabelaFisica(int chaveEstrangeira);
        List<ScriptEntity> CarregarScripts(int empresa);
        List<RegistroHorizontalEntity> CarregarTabelaFisica(TabelaEntity tabela, LoteEntity lote);
        List<TabelaEntity> CarregarTabelas(LoteEntity lote);
        List<TabelaEntity> CarregarTabelas(int empresa);
        void ConectarBaseFisica(string connString);
        void DesconectarBaseFisica();
        int ProximoCodigo(string sequencia);
        void ReiniciarTransacao();
        void InserirRegistro(RegistroHorizontalEntity registro);
        void InserirTabelaRepositorio(ImportadorEntidade TabelaRepositorio);
        /// <summary>
        /// BuscarTerminais returns a whole entity, while BuscarCodigoGrupoTerminal returns only an
        /// int; both take the same table, field and terminal-code triple.
        /// </summary>
        ImportadorEntidade BuscarTerminais(int codigotabela,int codigocampo, string codigoTerminal);
        void SalvarIndices(List<IndiceRegistroEntity> indices);
        LoteEntity InserirNovoLote(int chaveEstrangeira, char status);
        void InserirForma(ImportadorForma forma);
        void InserirRepositorioForma(ImportadorRepositorioForma repositorioForma);
        int BuscarCodigoGrupoTerminal(int codigoTabela, int codigoCampo, string codigoTerminal);
        void InserirLinha(ImportadorLinha linha);
        void InserirLinhaEnlace(ImportadorLinhaEnlace enlace);
        void InserirLinhaEnlaceItinerario(ImportadorLinhaEnlaceItinerario itinerario);
    }
}
