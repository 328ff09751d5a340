/*
 * Value key made of three strings (line, table and journey) that indexes project records in
 * IndiceEntity; it can be built from raw strings, a LinhaEntity or a TabelaFisicaProjetos. Two
 * keys are equal only when all three strings match by ordinal comparison.
 */
using System;

namespace PluginImportacaoPeldavik.Entity
{
    struct IndiceProjeto
    {
        public readonly String Linha;
        public readonly String Tabela;
        public readonly String Jornada;

        public IndiceProjeto(String linha, String tabela, String jornada)
        {
            this.Linha = linha;
            this.Tabela = tabela;
            this.Jornada = jornada;
        }

        /// <summary>
        /// Uses IdentificadorTabela, which returns the journey when UsarJornadaComoTabela is on, so
        /// the key then holds the journey twice.
        /// </summary>
        public IndiceProjeto(LinhaEntity linha)
            : this(linha.IdentificadorLinha, linha.IdentificadorTabela, linha.IdentificadorJornada)
        { }

        public IndiceProjeto(Model.Entity.TabelaFisicaProjetos projeto)
            : this(projeto.identificador_linha, projeto.identificador_tabela, projeto.identificador_jornada)
        {
        }

        public static bool operator ==(IndiceProjeto _this, object other)
        {
            if ((object)_this == other) return true;
            if ((object)_this == null || other == null) return false;
            return _this.Equals(other);
        }

        public static bool operator !=(IndiceProjeto _this, object other)
        {
            return !(_this == other);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is IndiceProjeto)) return false;
            IndiceProjeto other = (IndiceProjeto)obj;
            return other.Linha == this.Linha && other.Tabela == this.Tabela && other.Jornada == this.Jornada;
        }

        public override int GetHashCode()
        {
            // Hashes the joined text, so ("010","A","1") hashes "010$A$1"; equal keys give equal
            // text and therefore equal hashes.
            String chave = String.Format("{0}${1}${2}", this.Linha, this.Tabela, this.Jornada);
            return chave.GetHashCode();
        }
    }
}
