/*
 * Holds one project keyed by line, table and jornada identifiers, with a creation time, company
 * and string flags.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{

    public class TabelaFisicaProjetos
    {
        public virtual int codigo { get; set; }
        public virtual string identificador_linha { get; set; }
        public virtual string identificador_tabela { get; set; }
        public virtual string identificador_jornada { get; set; }
        /// <summary>
        /// Nullable, as is codigo_empresa, so both may be missing.
        /// </summary>
        public virtual DateTime? data_hora_criacao { get; set; }
        public virtual string atualizado { get; set; }
        public virtual int? codigo_empresa { get; set; }
        public virtual string apagado { get; set; }
    }
}
