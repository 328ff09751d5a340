/*
 * One field value in a row; the planning processor sets Sequencia to the column's 1-based
 * position.
 */
using System;

namespace ImportadorDA.Contract
{
    public class ValorCampo
    {
        public Int32 Sequencia { get; set; }
        public String Valor { get; set; }
    }
}
