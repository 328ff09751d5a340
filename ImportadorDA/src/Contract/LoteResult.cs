/*
 * Outcome for one batch: its identifier, a success flag and an error message.
 */
using System;

namespace ImportadorDA.Contract
{
    public class LoteResult
    {
        public Int32 IdentificadorLote { get; set; }
        public Boolean Sucesso { get; set; }
        public String MensagemErro { get; set; }
    }
}
