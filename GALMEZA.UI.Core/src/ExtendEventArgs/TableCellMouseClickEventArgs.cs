using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.ExtendEventArgs
{
    /// <summary>
    /// 表格单元格点击：行、列、行数据、单元格区域和鼠标信息
    /// </summary>
    public class TableCellMouseClickEventArgs<T> : EventArgs
    {
        public TableCellMouseClickEventArgs(int rowIndex, int colIndex, T element, Rectangle cellRect)
        {
            RowIndex = rowIndex;
            ColumnIndex = colIndex;
            Element = element;
            CellRectangle = cellRect;
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public T Element { get; }
        public Rectangle CellRectangle { get; }

        /// <summary>
        /// 触发点击的鼠标事件，没有时为 null
        /// </summary>
        public MouseEventArgs MouseEvent { get; set; }

        public Point Location => MouseEvent == null ? Point.Empty : MouseEvent.Location;
        public int X => Location.X;
        public int Y => Location.Y;
    }

    /// <summary>
    /// 表格选中行改变
    /// </summary>
    public class TableSelectedEventArgs<T> : EventArgs
    {
        public TableSelectedEventArgs(int index, T element)
        {
            Index = index;
            Element = element;
        }

        public int Index { get; }
        public T Element { get; }
    }
}
