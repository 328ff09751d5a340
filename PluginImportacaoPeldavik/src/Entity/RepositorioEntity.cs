/*
 * Holds one group of a vertical table, made of an optional key value plus other field values, and
 * turns it into TabelaVerticalRegistrosTabela rows. Instances come from a loaded horizontal
 * record, from a journey row, or empty as new; Novo tells the last case apart.
 * ConverterParaRegistros stamps each row with the group and table codes and stores its value in
 * the column for the field's physical type.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Model.Entity;
using PluginImportacaoPeldavik.Extender;

namespace PluginImportacaoPeldavik.Entity
{
    internal class RepositorioEntity
    {
        /// <summary>
        /// True only for instances built with the parameterless constructor; the other two set it
        /// false after chaining to it.
        /// </summary>
        public bool Novo { get; private set; }
        public int CodigoGrupo { get; set; }
        public int CodigoTabela { get; set; }
        public RepositorioValorEntity Chave { get; set; }
        public List<RepositorioValorEntity> Valores { get; set; }
        public string Indice { get; set; }

        public RepositorioEntity()
        {
            Valores = new List<RepositorioValorEntity>();
            Novo = true;
        }

        public RepositorioEntity(RegistroHorizontalEntity registro, string indice) : this()
        {
            // The key is the field entry whose Codigo equals the group code. If none matches, Find
            // returns null and the RepositorioValorEntity constructor throws on it.
            Chave = new RepositorioValorEntity(registro.Registros.Find(x => x.Codigo == registro.CodigoGrupo));
            CodigoGrupo = registro.CodigoGrupo;
            CodigoTabela = registro.Tabela.Codigo;
            Indice = indice;
            Novo = false;
        }

        public RepositorioEntity(TabelaVerticalJornadas jornada, string indice) : this()
        {
            // Journey groups carry no key, so conversion emits only Valores. The table code comes
            // from configuration, and codigo_grupo must be non-null.
            Chave = null;
            CodigoGrupo = jornada.codigo_grupo.Value;
            CodigoTabela = Configuracao.TabelasVerticais.Jornadas.Tabela;
            Indice = indice;
            Novo = false;
        }

        /// <summary>
        /// Emits one row for the key, then one for each value, in that order. A null Chave, as left
        /// by the jornada constructor, emits no row.
        /// </summary>
        internal List<TabelaVerticalRegistrosTabela> ConverterParaRegistros()
        {
            var registros = new List<TabelaVerticalRegistrosTabela>();
            // The capacity leaves room for the key.
            var valores = new List<RepositorioValorEntity>(Valores.Count + 1);
            if (Chave != null)
                valores.Add(Chave);
            valores.AddRange(Valores);
            foreach (var valor in valores)
            {
                var registro = new TabelaVerticalRegistrosTabela();
                registro.apagado = "F";
                registro.codigo = valor.Codigo;
                registro.codigo_campo = valor.CodigoCampo;
                registro.codigo_grupo = CodigoGrupo;
                registro.codigo_pk_pai = valor.CodigoPai;
                registro.codigo_tabela = CodigoTabela;
                // When a journey description field is configured and the planning company differs
                // from the working company, every value goes to the string column. The `as string`
                // cast leaves valor_string null for a non-string value such as a boxed int.
                if (Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0 && !(Configuracao.CodigoEmpresa_Planejamento == Configuracao.CodigoEmpresa))
                {
                    registro.valor_string = valor.Valor as string;
                }
                else
                {
                    // Otherwise the field's physical type from the cache picks the column. Each
                    // `as` cast yields null when the boxed value is of another type, e.g. a double
                    // for a float field.
                    switch (CampoEntity.Cache[valor.CodigoCampo].TipoFisicoCampo)
                    {
                        case TiposFisicosCampo.data:
                            registro.valor_datetime = valor.Valor as DateTime?;
                            break;
                        case TiposFisicosCampo.float_:
                            registro.valor_float = valor.Valor as float?;
                            break;
                        case TiposFisicosCampo.int_:
                            registro.valor_inteiro = valor.Valor as int?;
                            break;
                        case TiposFisicosCampo.string_:
                        // Unknown types fall back to the string column.
                        default:
                            registro.valor_string = valor.Valor as string;
                            break;
                    }
                }
                registros.Add(registro);
            }
            return registros;
        }
    }

    /// <summary>
    /// One field value of a group; CodigoPai is the parent key written to codigo_pk_pai.
    /// </summary>
    internal class RepositorioValorEntity
    {
        public RepositorioValorEntity() { }

        public RepositorioValorEntity(RegistroCampoEntity registro) : this()
        {
            Codigo = registro.Codigo;
            CodigoCampo = registro.Campo.Codigo;
            Valor = registro.Valor;
            // Values loaded from a record have no parent.
            CodigoPai = null;
        }

        public int Codigo { get; set; }
        public int CodigoCampo { get; set; }
        public object Valor { get; set; }
        public int? CodigoPai { get; set; }
    }
}
