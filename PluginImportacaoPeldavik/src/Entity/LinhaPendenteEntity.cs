/*
 * Plain data holder for a line record: code, description, identifier, active flag, VigenciaDe date
 * and an integer type.
 */
using System;

using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    class LinhaPendenteEntity
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Identificador { get; set; }
        public bool Ativo { get; set; }
        public DateTime VigenciaDe { get; set; }
        public int TipoComboio { get; set; }
    }
}
