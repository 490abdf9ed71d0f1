/*
 * A plain holder pairing a Color with a text string.
 */
using System.Drawing;

namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    public class IndexInfo
    {
        public Color IndexColor { get; set; }
        public string IndexTxt { get; set; }
    }
}
