/*
 * Table in an export batch: a description, ordered field names and rows whose values follow that
 * order. Internal properties hold TabelasVerticais entities alongside and are visible only inside
 * this assembly.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.Entity;

namespace ImportadorDA.Contract
{
    public class TabelaExportacao
    {
        public String Descricao { get; set; }
        public List<String> Campos { get; set; }
        public List<RegistroTabela> Registros { get; set; }

        internal TabelaEntity TabelaReal { get; set; }
        internal List<CampoEntity> CamposReais { get; set; }
        internal List<RegistroHorizontalEntity> RegistrosReais { get; set; }
    }
}
