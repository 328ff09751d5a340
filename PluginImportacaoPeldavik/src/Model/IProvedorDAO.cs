/*
 * Declares the data-access contract used by the import code. It loads vehicles, lines, journeys,
 * alarms, operations, links and projects, many of them selected by a company or table code, and it
 * inserts, updates and deletes the matching records. Transactions are driven by three
 * parameterless calls, so the open transaction is state kept inside the implementing object. New
 * keys come from the ProximoCodigo methods rather than from callers. Import problems are recorded
 * through GravarLog and classified by the TipoInconformidade values declared next to the
 * interface, and because the contract extends IDisposable an implementation can be released with a
 * using block.
 */
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Model
{
    public interface IProvedorDAO : IDisposable
    {
        /// <summary>
        /// Selects records by whole table and lot entities rather than by numeric codes.
        /// </summary>
        List<RegistroHorizontalEntity> CarregarRegistros(TabelaEntity tabela, LoteEntity lote);
        List<TabelaFisicaVeiculos> CarregarVeiculos(int codigoEmpresa);
        List<TabelaVerticalJornadas> CarregarJornadas(int codigoTabela);
        /// <summary>
        /// Returns a single object rather than a list, chosen by company and link codes plus two
        /// field codes.
        /// </summary>
        TabelaVerticalLinhaDeslocamento CarregarLinhaDeslocamento(int codigoEmpresa, int codigoVinculacao, int campoCodigo, int campoDescricao);
        List<TabelaFisicaVeiculosAlarmes> CarregarLinhasAlarmes(int codigoTabela);
        List<TabelaFisicaVeiculosAlarmes_Inf_Din> CarregarLinhasAlarmesInfDin(int codigoVeiculosAlarmes);
        List<TabelaVinculacaoOperacaoLinhas> CarregarVinculacoes(int codigoVinculacao, int codigoCampo);
        List<TabelaVinculacaoOperacaoLinhas_PorLinhas> CarregarVinculacoes_PorLinhas(int codigoVinculacao, int codigoCampo);
        List<TabelaFisicaEnlaces> CarregarEnlaces(int codigoEmpresa);
        /// <summary>
        /// None of the transaction calls takes or returns a handle, so every insert, update and
        /// delete made between them relies on the transaction held by the same provider instance.
        /// </summary>
        void IniciarTransacao();
        void AplicarTransacao();
        void CancelarTransacao();
        /// <summary>
        /// Answers existence with a bool only and does not return the stored row.
        /// </summary>
        bool ExisteLinhaTabela(TabelaFisicaLinhasTabelas tabela);
        void InserirCobrador(TabelaFisicaLinhasCobradores cobrador);
        void ApagarCobrador(TabelaFisicaLinhasCobradores cobrador);
        void AtualizarCobrador(TabelaFisicaLinhasCobradores cobrador);
        void InserirMotorista(TabelaFisicaLinhasMotorista motorista);
        void ApagarMotorista(TabelaFisicaLinhasMotorista motorista);
        void InserirTerminal(TabelaFisicaLinhasTerminais terminal);
        void InserirLinha(TabelaFisicaLinhasTabelas linha);
        void InserirVeiculo(TabelaFisicaLinhasVeiculos veiculo);

        List<TabelaFisicaLinhasGrupo> CarregarLinhasGrupos(int codigoEmpresa);
        List<TabelaFisicaLinhasEntidades> CarregarLinhasEntidades(int codigoEmpresa);
        /// <summary>
        /// Parameterless generators: each one returns an int code from the provider, so new keys
        /// are supplied by the provider and not computed by the caller.
        /// </summary>
        int ProximoCodigoLinhaTabela();
        int ProximoCodigoLinhaFisica();
        List<TabelaFisicaLinhasTabelas> CarregarFCV(TabelaFisicaLinhasTabelas tabela);
        TabelaFisicaVeiculoIdentificador CarregarVeiculo(string identificadorVeiculo);
        List<TabelaFisicaLinhasTerminais> CarregarLinhasTerminais(TabelaFisicaLinhasTabelas tabela);
        void AtualizarLinha(TabelaFisicaLinhasTabelas tabela);
        void AtualizarTerminal(TabelaFisicaLinhasTerminais terminal);
        void AtualizarVeiculosAlarmes(TabelaFisicaVeiculosAlarmes Alarme);
        void AtualizarVeiculosAlarmesInfDin(TabelaFisicaVeiculosAlarmes_Inf_Din AlarmeInfDin);
        List<TabelaFisicaLinhasMotorista> CarregarMotoristas(int codigoFCV);
        List<TabelaFisicaLinhasCobradores> CarregarCobradores(int codigoFCV);
        /// <summary>
        /// Selects rows by a string vehicle identifier and three DateTime values instead of by a
        /// numeric vehicle code.
        /// </summary>
        List<TabelaFisicaLinhasAtuaisTerminais> CarregarLinhasAtuaisVeiculo(string identificadorVeiculo, DateTime execucao, DateTime inicio, DateTime fim);
        void FinalizarTabela(LinhaTabelaEntity tabela);
        void AtualizarControleRoutes(string codigolinha, string codigotabela, string codigojornada, int codigoLTJ);
        void AtualizarLinhaTerminais(LinhaTabelaEntity tabela);
       
        TabelaFisicaLinhasVeiculos CarregarVeiculoAtual(TabelaFisicaLinhasTabelas tabela);
        /// <summary>
        /// Returns bare lot codes as ints, not LoteEntity objects.
        /// </summary>
        List<int> CarregarLotes(int tabela, int campo, DateTime execucao);
        TabelaFisicaHorariosLinha CarregarHorarios(RegistroHorizontalEntity registro);
        /// <summary>
        /// Because codigoRegistro is nullable, an entry can be tied to the lot alone with no
        /// record, and bloqueante is recorded separately from the tipo classification.
        /// </summary>
        void GravarLog(LoteEntity lote, int? codigoRegistro, string mensagem, TipoInconformidade tipo, bool bloqueante);
        List<TabelaFisicaOperacoes> CarregarOperacoes(int codigoEmpresa);
        List<TabelaFisicaOperacaoRealizada> CarregarOperacoesRealizadas(int codigoVeiculo, DateTime inicio, DateTime fim);
        /// <summary>
        /// Returns alarm codes as ints, the same type DeletarAlarme accepts one at a time.
        /// </summary>
        List<int> CarregarAlarmes(int codigoVeiculo, DateTime inicio, DateTime fim);
        void DeletarAlarme(int alarme);
        /// <summary>
        /// Takes an int code, while CarregarOperacoesRealizadas returns full objects, so callers
        /// pass a code taken from those objects.
        /// </summary>
        void DeletarOperacao(int operacao);
        void InserirOperacao(TabelaFisicaOperacaoRealizada operacao);
        int ProximoCodigoRepositorio();
        void InserirRegistro(TabelaVerticalRegistrosTabela registro);
        void InserirEnlace(TabelaFisicaEnlaces enlace);
        void InserirEnlaceItinerario(TabelaFisicaEnlacesItinerarios itinerario);
        void InserirLinhaTabelaJornada(LinhasTabelasJornadas linhastabelasjornadas);
        void InserirLinhaJornadaEnlace(LinhasJornadasEnlaces linhasjornadasenlaces);
        void InserirTerminalLinha(TabelaFisicaLinhasEntidades ent);
        void ReprocessarOperacao(int codigoOperacao);
        void InserirLinhaGrupo(TabelaFisicaLinhasGrupoInsert insert);
        void InserirLinhaPlanejamento(TabelaFisicaLinhasInsert insert);
        void InserirTabelaRepositorio(TabelaVerticalRegistrosTabela TabelaRepositorio);
        TabelaFisicaEmpresa CarregarEmpresa(int codigoEmpresa);
        TabelaFisicaCoordenadaForma CarregarCoordenadaForma(int codigoGrupo);
        int ProximoCodigoItinerario();
        int ProximoCodigoTabelaRepositorio();
        void InserirItinerario(TabelaFisicaLinhasItinerarios tabelaFisicaLinhasItinerarios);
        void InserirCoordenadaItinerario(TabelaFisicaLinhasItinerariosCoordenadas tabelaFisicaLinhasItinerariosCoordenadas);
        List<TabelaFisicaFormasGrupo> CarregarFormasGrupo(int codigoEmpresa);
        List<TabelaFisicaProjetos> CarregarProjetos(int codigoEmpresa);
        List<TabelaFisicaProjetosLinhas> CarregarLinhasProjetos(int codigoEmpresa);
        List<TabelaFisicaProjetosEnlaces> CarregarEnlacesProjetos(int codigoEmpresa);
        List<TabelaFisicaProjetosTerminais> CarregarTerminaisProjetos(int codigoEmpresa);
        int ProximoCodigoProjeto();
        int ProximoCodigoProjetoLinha();
        int ProximoCodigoProjetoEnlace();
        int ProximoCodigoProjetoTerminal();
        /// <summary>
        /// The result is a dictionary with int keys, so each key appears at most once even if
        /// codigosTabelas repeats a code.
        /// </summary>
        Dictionary<int, LoteEntity> BuscarLotesTabelas(int codigoLote,int[] codigosTabelas);
        void InserirProjeto(TabelaFisicaProjetos projeto);
        void InserirProjetoTerminal(TabelaFisicaProjetosTerminais projetoTerminal);
        void InserirProjetoLinha(TabelaFisicaProjetosLinhas projetoLinha);
        void InserirProjetoEnlace(TabelaFisicaProjetosEnlaces projetoEnlace);
        List<fusos_horarios> CarregarFusos(int codigoEmpresa);
        List<TabVertRepositorio> CarregarRepFormas_Formas(int codigoTabela);
    }

    /// <summary>
    /// Numbering starts at 1, so default(TipoInconformidade), which is 0, matches none of the named
    /// members.
    /// </summary>
    public enum TipoInconformidade
    {
        OperacaoDesconhecida = 1,
        LinhaSemOperacao = 2,
        VeiculoDesconhecido = 3,
        FcvDuplicada = 4,
        FcvVazia = 5,
        CadastroTerminaisDuplicado = 6,
        CadastroVeiculosDuplicado = 7,
        LinhaDesconhecida = 8,
        TerminalSemLinhaOrigem = 9,
        TerminalDesconhecido = 10,
        TerminalSemFormas = 11,
        FcvListaNegra = 12,
    }
}
