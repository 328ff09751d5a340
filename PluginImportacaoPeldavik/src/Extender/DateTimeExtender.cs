/*
 * Inclusive date range checks: a date equal to either bound counts as inside, so the 10th lies
 * between the 10th and the 20th.
 */
using System;
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Extender
{
    public static class DateTimeExtender
    {
        public static bool Between(this DateTime self, DateTime inicio, DateTime fim)
        {
            return self >= inicio && self <= fim;
        }

        /// <summary>
        /// A null date yields false.
        /// </summary>
        public static bool Between(this DateTime? self, DateTime inicio, DateTime fim)
        {
            return self.HasValue && self.Value.Between(inicio, fim);
        }

        /// <summary>
        /// If either bound is null the result is false rather than an exception.
        /// </summary>
        public static bool Between(this DateTime self, DateTime? inicio, DateTime? fim)
        {
            return inicio.HasValue && fim.HasValue && self >= inicio.GetValueOrDefault() && self <= fim.GetValueOrDefault();
        }
    }
}
