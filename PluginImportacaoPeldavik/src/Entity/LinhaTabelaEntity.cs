/*
 * Mutable record holding a code, start and end times, terminal rows, several action flags and two
 * integer lists; it has no logic of its own.
 */
using System;
using System.Collections.Generic;

using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    public class LinhaTabelaEntity
    {
        public int Codigo { get; set; }
        public DateTime Inicio { get; set; }
        public DateTime Fim { get; set; }
        public List<TabelaFisicaLinhasAtuaisTerminais> Terminais { get; set; }
        public bool Finalizar { get; set; }
        public bool Atualizar { get; set; }
        public bool Cancelar { get; set; }
        public List<int> ChegadasAnular { get; set; }
        public List<int> SaidasAnular { get; set; }
        public bool SuprimirPrimeiro { get; set; }
        public bool SuprimirUltimo { get; set; }

        /// <summary>
        /// Only the two integer lists are created here, so Terminais stays null until a caller
        /// assigns it.
        /// </summary>
        public LinhaTabelaEntity()
        {
            ChegadasAnular = new List<int>();
            SaidasAnular = new List<int>();
        }
    }
}
