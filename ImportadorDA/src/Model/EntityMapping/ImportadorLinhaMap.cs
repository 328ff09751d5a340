/*
 * Maps ImportadorLinha onto LINHAS. Column names are the upper-case property names, with
 * underscores inserted for the longer ones, for example AlarmeAdiantPrimeiroRT to
 * ALARME_ADIANT_PRIMEIRO_RT.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorLinhaMap : ClassMap<ImportadorLinha>
    {
        public ImportadorLinhaMap()
        {
            Table(@"LINHAS");
            // New lines get Codigo from the sequence named by
            // Sql_Fb_Pg_Import.ImportadorLinha.Increment on first save.
            Id(x => x.Codigo).Column("CODIGO").GeneratedBy.Sequence(Sql_Fb_Pg_Import.ImportadorLinha.Increment);
            Map(x => x.CodigoEmpresa).Column("CODIGOEMPRESA");
            Map(x => x.Descricao).Column("DESCRICAO");
            Map(x => x.Identificador).Column("IDENTIFICADOR");
            Map(x => x.Apagado).Column("APAGADO");
            Map(x => x.Ativo).Column("ATIVO");
            // VigenciaDe is a non-nullable DateTime, so this column always receives a value,
            // including DateTime.MinValue when the property was never set.
            Map(x => x.VigenciaDe).Column("VIGENCIA_DE");
            Map(x => x.TipoComboio).Column("TIPOCOMBOIO");
            Map(x => x.Atualizado).Column("ATUALIZADO");
            Map(x => x.AlarmeAdiantPrimeiroRT).Column("ALARME_ADIANT_PRIMEIRO_RT");
            Map(x => x.BusCriarItinerario).Column("BUS_CRIAR_ITINERARIO");
            Map(x => x.BusCriarPontoOnibus).Column("BUS_CRIAR_PONTO_ONIBUS");
            Map(x => x.BusPTOOnibusHomolog).Column("BUS_PTO_ONIBUS_HOMOLOG");
            Map(x => x.PTOBusCriarAprendizado).Column("PTOBUS_CRIAR_APRENDIZADO");
            Map(x => x.AtivoANTT).Column("ATIVO_ANTT");
            Map(x => x.BusEntrSaidaPorta).Column("BUS_ENTR_SAIDA_PORTA");
        }
    }
}
