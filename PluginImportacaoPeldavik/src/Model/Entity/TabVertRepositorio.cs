/*
 * Groups a repository row by nullable group and table codes and holds its TabVertRepFormas
 * children in repformas.
 */
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabVertRepositorio
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_grupo { get; set; }
        public virtual int? codigo_tabela { get; set; }
        public virtual string apagado { get; set; }
        /// <summary>
        /// Null until assigned; no list is created here.
        /// </summary>
        public virtual IList<TabVertRepFormas> repformas { get; set; }
    }
}
