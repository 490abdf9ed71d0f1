/*
 * Holds a list of points plus the visible window LIndex..RIndex, both −1 until set; reading RIndex
 * caps a stored value beyond the list at its last index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    public class ChartData<T>
    {
        private int _RIndex;

        public List<T> Data { get; set; }
        public int LIndex { get; set; }
        public int RIndex
        {
            get
            {
                // E.g. a stored 150 with 100 items reads as 99.
                if (Data != null && _RIndex >= Data.Count)
                    return Data.Count - 1;
                return _RIndex;
            }
            set { _RIndex = value; }
        }
        public int Count { get; set; }
        public float PreClosePrice { get; set; }
        public ChartData()
        {
            this.LIndex = -1;
            this.RIndex = -1;
        }

        public ChartData(List<T> data) : this()
        {
            Data = data;
        }

        public ChartData(List<T> data, int count) : this(data)
        {
            RIndex = data.Count - 1;
            // With 100 items and count 20, RIndex is 99 and LIndex is 79.
            LIndex = RIndex - count;
        }

        public ChartData(List<T> data, int start, int end) : this(data)
        {
            LIndex = start;
            RIndex = end;
        }
    }
}
