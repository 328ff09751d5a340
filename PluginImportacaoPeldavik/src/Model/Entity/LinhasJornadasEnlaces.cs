/*
 * Holds one link entry inside a jornada, tied to it through Codigo_Jornada and to a link record
 * through Codigo_Linhas_Enlace, with an Ordem position.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class LinhasJornadasEnlaces
    {

        public virtual int Codigo { get; set; }
        public virtual int Codigo_Jornada { get; set; }    
        /// <summary>
        /// A char defaults to '\0' rather than a flag letter when it is never set.
        /// </summary>
        public virtual char Apagado { get; set; }        
        public virtual int Codigo_Linhas_Enlace { get; set; }
        /// <summary>
        /// Times are kept as strings, so they must be parsed before any comparison or arithmetic.
        /// </summary>
        public virtual string Hora_Chegada { get; set; }
        public virtual string Identificador_Linhas_Enlace { get; set; }
        public virtual string Id_Guid_Linhas_Enlaces { get; set; }
        public virtual string Hora_Saida { get; set; }
        public virtual int Ordem { get; set; }

    }
}
