/*
 * Holds one motorista assigned to a line table, with planned entry and exit times; same shape as
 * TabelaFisicaLinhasCobradores.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasMotorista
    {
        public virtual int codigo { get; set; }
        /// <summary>
        /// Non-nullable link to TabelaFisicaLinhasTabelas.codigo; 0 when never set.
        /// </summary>
        public virtual int codigo_linhas_tabelas { get; set; }
        public virtual string identificador_motorista { get; set; }
        public virtual DateTime? entrada_prevista { get; set; }
        public virtual string descricao_motorista { get; set; }
        public virtual DateTime? saida_prevista { get; set; }
    }
}
