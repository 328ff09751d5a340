/*
 * Maps Forma onto the formas table with FluentNHibernate, using codigo as the id and one column
 * per property of the same name.
 */
using FluentNHibernate.Mapping;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaFormasMap : ClassMap<Forma>
    {
        public TabelaFisicaFormasMap()
        {
            this.Table("formas");

            this.Id(x => x.codigo, "codigo");
            this.Map(x => x.codigoempresa, "codigoempresa");
            this.Map(x => x.descricao, "descricao");
            this.Map(x => x.identificador, "identificador");
            this.Map(x => x.centro_latitude, "centro_latitude");
            this.Map(x => x.centro_longitude, "centro_longitude");
            this.Map(x => x.raio, "raio");
            this.Map(x => x.tipo, "tipo");
            this.Map(x => x.apagado, "apagado");

            // The FormasCoordenadas collection is loaded from the rows whose codigoforma column
            // holds this Forma's codigo.
            this.HasMany(x => x.FormasCoordenadas).KeyColumn("codigoforma");
        }
    }
}
