/*
 * Links a line to a group entity from a validity start date, with a deletion flag and a nullable
 * tipo.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasEntidades
    {
        public virtual int codigo { get; set; }
        public virtual int codigolinha { get; set; }
        public virtual int codigogrupoentidade { get; set; }
        public virtual string apagado { get; set; }
        public virtual DateTime? vigencia_de { get; set; }
        /// <summary>
        /// Nullable, so an untyped link reads null rather than 0.
        /// </summary>
        public virtual int? tipo { get; set; }
    }
}
