/*
 * Holds two lists that are created empty at construction and never replaced, since their setters
 * are private.
 */
using System.Collections.Generic;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    public class ChartTIndexManager<T>
    {
        public List<T> QueueKlineCmptChartMinor { get; private set; }
        public List<T> QueueMinCmptChartMinor { get; private set; }
        public ChartTIndexManager()
        {
            QueueKlineCmptChartMinor = new List<T>();
            QueueMinCmptChartMinor = new List<T>();
        }
    }
}
