/*
 * Export batch whose tables carry their rows as plain strings.
 */
using System;
using System.Collections.Generic;

namespace ImportadorDA.Contract
{
    public class LoteExportacaoH
    {
        public Int32 CodigoLote { get; set; }
        public List<TabelaExportacaoH> Tabelas { get; set; }
    }
}
