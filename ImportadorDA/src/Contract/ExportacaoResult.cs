/*
 * Outcome of an export job: its identifier, a success flag and an error message.
 */
using System;

namespace ImportadorDA.Contract
{
    public class ExportacaoResult
    {
        public String IdentificadorJob { get; set; }
        public Boolean Sucesso { get; set; }
        public String MensagemErro { get; set; }
    }
}
