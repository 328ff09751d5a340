/*
 * Abstract base holding a line code and the date its validity starts.
 */
using System;

namespace PluginImportacaoPeldavik.Entity
{
    internal abstract class ObjetoLinha
    {
        public int CodigoLinha { get; set; }
        public DateTime VigenciaDe { get; set; }

        protected ObjetoLinha() { }
    }
}
