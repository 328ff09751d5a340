/*
 * Holds one cobrador assigned to a line table, with planned entry and exit times.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasCobradores
    {
        public virtual int codigo { get; set; }
        /// <summary>
        /// Non-nullable foreign key to TabelaFisicaLinhasTabelas.codigo; an unset value reads 0.
        /// </summary>
        public virtual int codigo_linhas_tabelas { get; set; }
        public virtual string identificador_cobrador { get; set; }
        public virtual DateTime? entrada_prevista { get; set; }
        public virtual string descricao_cobrador { get; set; }
        public virtual DateTime? saida_prevista { get; set; }
    }
}
