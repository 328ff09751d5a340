/*
 * A time interval kept with start no later than end. It can be built from two line-terminal rows.
 * Helpers merge overlapping intervals into the fewest covering ones and keep only those that lie
 * inside a limit.
 */
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PluginImportacaoPeldavik.Controller
{
    class Periodo
    {
        public DateTime Inicio { get; set; }

        public DateTime Fim { get; set; }

        public Periodo(DateTime inicio, DateTime fim)
        {
            // Reversed bounds are swapped: (10:00, 08:00) becomes 08:00–10:00.
            if (inicio > fim)
            {
                DateTime aux = inicio;
                inicio = fim;
                fim = aux;
            }

            this.Inicio = inicio;
            this.Fim = fim;
        }

        public Periodo Clonar()
        {
            return new Periodo(this.Inicio, this.Fim);
        }

        public static Periodo Criar(TabelaFisicaLinhasTerminais inicial, TabelaFisicaLinhasTerminais final)
        {
            // The start prefers realized arrival, then realized departure, then planned departure.
            // The end prefers realized arrival, then planned arrival. The last fallback in each
            // must have a value.
            DateTime inicio = inicial.hora_realizada_chegada.HasValue ? inicial.hora_realizada_chegada.Value :
                (inicial.hora_realizada_saida.HasValue ? inicial.hora_realizada_saida.Value : inicial.hora_prevista_saida.Value);

            DateTime fim = final.hora_realizada_chegada.HasValue ? final.hora_realizada_chegada.Value : final.hora_prevista_chegada.Value;

            return new Periodo(inicio, fim);
        }

        /// Une períodos sobrepostos
        public static List<Periodo> Comprimir(List<Periodo> periodos)
        {
            // Needs at least one period. Sorting into a new list and cloning each kept period
            // means the caller's list and Periodo objects are not changed. Example: 08–10, 09–11,
            // 11–12 and 13–14 give 08–12 and 13–14, since touching periods merge through >=. i
            // advances only when a new period starts, because RemoveAt shifts the next one into
            // place.
            List<Periodo> ordenado = periodos.OrderBy(x => x.Inicio).ToList();
            List<Periodo> finalizado = new List<Periodo>();
            Periodo selecionado = ordenado[0].Clonar();
            finalizado.Add(selecionado);
            for (int i = 1; i < ordenado.Count;)
            {
                if (selecionado.Fim >= ordenado[i].Inicio)  // se final do período selecionado for após o início do próximo...
                {
                    if (ordenado[i].Fim > selecionado.Fim)
                        selecionado.Fim = ordenado[i].Fim;      // 'absorve' o final do período que estamos processando para o período atual - e processa o próximo
                    ordenado.RemoveAt(i);
                }
                else
                {
                    selecionado = ordenado[i++].Clonar();
                    finalizado.Add(selecionado);
                }
            }
            return finalizado;
        }

        /// Filtra os períodos contidos nos limites enviados.
        public static List<Periodo> Delimitar(List<Periodo> periodos, Periodo limite)
        {
            // Both bounds are inclusive, and a period must lie wholly inside the limit. One that
            // only overlaps it is dropped, not clipped.
            return periodos.Where(x => x.Inicio >= limite.Inicio && x.Fim <= limite.Fim).ToList();
        }
    }
}
