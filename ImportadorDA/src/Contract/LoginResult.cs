/*
 * Login outcome: a success flag, a token with its lifetime in minutes, an error message and a URL.
 */
using System;

namespace ImportadorDA.Contract
{
    public class LoginResult
    {
        public Boolean Sucesso { get; set; }
        public String Token { get; set; }
        public Int32 ExpiracaoMinutos { get; set; }
        public String MensagemErro { get; set; }

        public String URL { get; set; }
    }
}
