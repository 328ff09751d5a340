/*
 * Data class for a LINHAS row. Apart from the integer codes and VigenciaDe, every field is a
 * string, so the values these fields accept are set by the database columns, not by this type.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorLinha
    {
        public virtual int Codigo { get; set; }
        public virtual int CodigoEmpresa { get; set; }
        public virtual string Descricao { get; set; }
        public virtual string Identificador { get; set; }
        public virtual string Apagado { get; set; }
        public virtual string Ativo { get; set; }
        /// <summary>
        /// VigenciaDe is not nullable, so an instance left unset carries DateTime.MinValue, and the
        /// map writes that value to VIGENCIA_DE as it is.
        /// </summary>
        public virtual DateTime VigenciaDe { get; set; }
        public virtual string TipoComboio { get; set; }
        public virtual string Atualizado { get; set; }
        public virtual string AlarmeAdiantPrimeiroRT { get; set; }
        public virtual string BusCriarItinerario { get; set; }
        public virtual string BusCriarPontoOnibus { get; set; }
        public virtual string BusPTOOnibusHomolog { get; set; }
        public virtual string PTOBusCriarAprendizado { get; set; }
        public virtual string AtivoANTT { get; set; }
        public virtual string BusEntrSaidaPorta { get; set; }
    }
}
