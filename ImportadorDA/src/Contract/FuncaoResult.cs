/*
 * Result of a function call: a status taken from the three constants (1 success, 2 not executed, 3
 * executed with failures), an error message, and string arrays of result fields and values.
 */
using System;

namespace ImportadorDA.Contract
{
    public class FuncaoResult
    {
        public const Int32 StatusSucesso = 1;
        public const Int32 StatusNaoExecutada = 2;
        public const Int32 StatusExecutadaFalhas = 3;

        public Int32 Status { get; set; }
        public String MensagemErro { get; set; }
        public String[] CamposResultado { get; set; }
        public String[] ValoresResultado { get; set; }
    }
}
