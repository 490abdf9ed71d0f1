/*
 * Contract for painting price signals onto a control through its Graphics, with an on/off switch
 * and an event that carries a list of symbol strings.
 */
using GALMEZA.StockLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;


namespace GALMEZA.Control.Charts.CandleSticks.Model
{
    /// <summary>
    /// 绘制价格信号的图形接口
    /// </summary>
    interface IDrawSignal<TControl>
    {
        void DrawSignal(TControl control, Graphics gp);

        event Action<List<string>> CharFormSymbolChanged;
        bool EnableShowSignal
        {
            get;
            set;
        }

    }
}
