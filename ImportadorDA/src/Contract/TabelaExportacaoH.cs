/*
 * Same shape as TabelaExportacao, but each row is a single string, not a list of field values;
 * internal properties keep the TabelasVerticais entities.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.Entity;

namespace ImportadorDA.Contract
{
    public class TabelaExportacaoH
    {
        public String Descricao { get; set; }
        public List<String> Campos { get; set; }
        public List<String> Registros { get; set; }

        internal TabelaEntity TabelaReal { get; set; }
        internal List<CampoEntity> CamposReais { get; set; }
        internal List<RegistroHorizontalEntity> RegistrosReais { get; set; }
    }
}
