/*
 * Holds the pending changes worked out for realized operations: codes to delete, codes to
 * reprocess and alarm codes to delete, plus operations to insert and difference operations to
 * insert. Callers can only append, because the setters are private.
 */
using PluginImportacaoPeldavik.Model.Entity;
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Controller
{
    class ContainerAcoesOperacoes
    {
        public List<int> CodigosOperacoesExcluir { get; private set; }

        public List<int> CodigosOperacoesReprocessar { get; private set; }

        public List<int> CodigosAlarmesExcluir { get; private set; }

        public List<TabelaFisicaOperacaoRealizada> OperacoesInserir { get; private set; }

        public List<TabelaFisicaOperacaoRealizada> OperacoesInserirDiferenca { get; private set; }

        /// <summary>
        /// Every list starts empty and never null.
        /// </summary>
        public ContainerAcoesOperacoes()
        {
            this.CodigosOperacoesExcluir = new List<int>();
            this.CodigosOperacoesReprocessar = new List<int>();
            this.CodigosAlarmesExcluir = new List<int>();
            this.OperacoesInserir = new List<TabelaFisicaOperacaoRealizada>();
            this.OperacoesInserirDiferenca = new List<TabelaFisicaOperacaoRealizada>();
        }
    }
}
