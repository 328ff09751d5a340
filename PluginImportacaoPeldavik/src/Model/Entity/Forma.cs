/*
 * Plain data holder for a Forma row with nullable center, radius and type values and an attached
 * list of FormaCoordenadas points. Every member is virtual, so a runtime-generated subclass can
 * override it. GForma is filled only through CriarGForma.
 */
using PluginImportacaoPeldavik.Model.Entity.GEntity;
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class Forma
    {
        public virtual int codigo { get; set; }
        public virtual int codigoempresa { get; set; }
        public virtual string descricao { get; set; }
        public virtual string identificador { get; set; }
        public virtual string apagado { get; set; }
        public virtual int? centro_latitude { get; set; }
        public virtual int? centro_longitude { get; set; }
        public virtual int? raio { get; set; }
        public virtual int? tipo { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until something assigns it; loops over the points
        /// must check for null first.
        /// </summary>
        public virtual IList<FormaCoordenadas> FormasCoordenadas { get; set; }
        #region Propriedades para GETL

        public virtual GForma GForma { get; set; }

        /// <summary>
        /// Builds a new GForma from this instance and stores it in GForma. Calling it again
        /// replaces the earlier GForma, and GForma is null until the first call.
        /// </summary>
        public virtual void CriarGForma()
        {
            GForma = new Entity.GEntity.GForma(this);
        }

        #endregion

    }
}
