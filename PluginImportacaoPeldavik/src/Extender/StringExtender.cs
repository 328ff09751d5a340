/*
 * Strips diacritics from text by decomposing it, dropping the combining marks and recomposing the
 * rest.
 */
using System;
using System.Linq;
using System.Text;

namespace PluginImportacaoPeldavik.Extender
{
    public static class StringExtender
    {
        /// <summary>
        /// Remove os acentos do texto.
        /// </summary>
        /// <param name="inputString">Texto de entrada.</param>
        public static string RemoverAcentos(this String inputString)
        {
            // Null and empty input both return an empty string, never null.
            if (String.IsNullOrEmpty(inputString)) return String.Empty;

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            // FormD splits "ç" into "c" plus a combining cedilla, so dropping NonSpacingMark
            // characters turns "ação" into "acao".
            string normalizado = inputString.Normalize(NormalizationForm.FormD);
            for (int i = 0; i < normalizado.Length; i++)
            {
                char c = normalizado[i];
                System.Globalization.UnicodeCategory category = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
                if (category != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }
            // Recomposing rebuilds any remaining decomposed sequences into their single-character
            // form.
            return (stringBuilder.ToString().Normalize(NormalizationForm.FormC));
        }
    }
}
