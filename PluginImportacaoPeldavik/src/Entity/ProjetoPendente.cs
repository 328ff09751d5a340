/*
 * Mirrors a project row through its code, creation time and line, table and journey identifiers,
 * and can convert back into a new TabelaFisicaProjetos.
 */
using System;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    class ProjetoPendente
    {
        public int Codigo { get; set; }
        public String IdentificadorLinha { get; set; }
        public String IdentificadorTabela { get; set; }
        public String IdentificadorJornada { get; set; }
        public DateTime Criacao { get; set; }

        public ProjetoPendente() { }
        public ProjetoPendente(Model.Entity.TabelaFisicaProjetos entidade)
            : this()
        {
            this.Codigo = entidade.codigo;
            // A null creation time is replaced by the local current time at the moment of
            // construction.
            this.Criacao = entidade.data_hora_criacao ?? DateTime.Now;
            this.IdentificadorJornada = entidade.identificador_jornada;
            this.IdentificadorLinha = entidade.identificador_linha;
            this.IdentificadorTabela = entidade.identificador_tabela;
        }

        /// <summary>
        /// Builds a new entity with atualizado and apagado set to "F". The company comes from
        /// CodigoEmpresa_Planejamento, not from the entity this was read from, so a round trip can
        /// change the company.
        /// </summary>
        public TabelaFisicaProjetos ConverterParaEntidade()
        {
            return new TabelaFisicaProjetos()
            {
                atualizado = "F",
                codigo = this.Codigo,
                codigo_empresa = Config.Configuracao.CodigoEmpresa_Planejamento,
                data_hora_criacao = this.Criacao,
                identificador_jornada = this.IdentificadorJornada,
                identificador_linha = this.IdentificadorLinha,
                identificador_tabela = this.IdentificadorTabela,
                apagado = "F"
            };
        }
    }
}
