/*
 * Describes one jornada of a line, with the line, group, vehicle and control group codes. It also
 * holds a trip count and one single-character flag for each weekday, for holidays and for
 * deletion.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class LinhasTabelasJornadas
    {
        public virtual int Codigo { get; set; }
        public virtual int Codigo_Linha { get; set; }
        public virtual int Codigo_Grupo { get; set; }
        public virtual int Codigo_Veiculo { get; set; }
        /// <summary>
        /// Stored as float, so a fractional count such as 2.5 can be held.
        /// </summary>
        public virtual float Quantidade_Viagens { get; set; }
        /// <summary>
        /// Each day flag is a char; an instance that is never filled reads '\0' in every one of
        /// these, not a yes or no letter.
        /// </summary>
        public virtual char Segunda { get; set; }
        public virtual char Terca { get; set; }
        public virtual char Quarta { get; set; }
        public virtual char Quinta { get; set; }
        public virtual char Sexta { get; set; }
        public virtual char Sabado { get; set; }
        public virtual char Domingo { get; set; }
        public virtual char Feriados { get; set; }
        public virtual char Jornada_Dalnolia_Routes { get; set; }
        public virtual char Apagado { get; set; }
        public virtual int Codigo_Grupo_Controle { get; set; }

    }
}
