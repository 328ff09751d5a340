/*
 * Export batch: its code, its tables of rows, and the lines built from planned routes with their
 * links between stops.
 */
using System;
using System.Collections.Generic;

namespace ImportadorDA.Contract
{
    public class LoteExportacao
    {
        public Int32 CodigoLote { get; set; }
        public List<TabelaExportacao> Tabelas { get; set; }
        public List<ValorLinha> Linhas { get; set; }
    }
}
