/*
 * One table row: its field values and the shapes attached to it.
 */
using System.Collections.Generic;

namespace ImportadorDA.Contract
{
    public class RegistroTabela
    {
        public List<ValorCampo> Valores { get; set; }
        public List<ValorForma> Formas { get; set; }
    }
}
