using GALMEZA.UI.Core.ExtendEventArgs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UI.Style.Common;

namespace GALMEZA.UI.Core.Controls
{
    /// <summary>
    /// 自绘表格：表头、行、网格、选中与悬停、表头排序/拖动列/调整列宽、纵横滚动（FunScrollY/FunScrollX）。
    /// 单元格的值按列名从 T 的属性（或字段）读取。
    /// </summary>
    public class DrwTable<T> : AModule
    {
        #region 列

        /// <summary>
        /// 列头
        /// </summary>
        public class ColumnHeader
        {
            private MemberInfo member;
            private bool memberResolved;

            public ColumnHeader(string name, float width) : this(name, string.Empty, width)
            {
            }

            /// <param name="name">T 的属性名</param>
            /// <param name="text">表头文字</param>
            /// <param name="width">列宽</param>
            /// <param name="minWidth">表格压缩时的最小列宽</param>
            public ColumnHeader(string name, string text, float width, float minWidth = 0)
            {
                Name = name;
                Text = text;
                Width = width;
                MinWidth = minWidth;
            }

            public string Name { get; set; }
            public string Text { get; set; }
            public float Width { get; set; }
            public float MinWidth { get; set; }
            public bool IsVisiable { get; set; } = true;
            /// <summary>
            /// 由 CustomDrawCell 绘制，返回值作为单元格文字
            /// </summary>
            public bool IsDrawCustom { get; set; }
            /// <summary>
            /// CustomDrawCell 返回 null 或空串时不再取属性值
            /// </summary>
            public bool DontAutoGetValueWhenStringNull { get; set; }
            public StringFormat StringFormat { get; set; }
            public bool IsCellPadding { get; set; }
            public Padding CellPadding { get; set; }
            /// <summary>
            /// 列文字颜色，Empty 用表格颜色
            /// </summary>
            public Color Color { get; set; }

            internal object GetValue(T item)
            {
                if (!memberResolved)
                {
                    memberResolved = true;
                    if (!string.IsNullOrEmpty(Name))
                    {
                        member = (MemberInfo)typeof(T).GetProperty(Name) ?? typeof(T).GetField(Name);
                    }
                }
                if (item == null || member == null)
                {
                    return null;
                }
                return member is PropertyInfo pi ? pi.GetValue(item, null) : ((FieldInfo)member).GetValue(item);
            }
        }

        /// <summary>
        /// 列集合
        /// </summary>
        public class ColumnCollection : IEnumerable<ColumnHeader>
        {
            public List<ColumnHeader> Items { get; } = new List<ColumnHeader>();

            /// <summary>
            /// 当前页签显示的表格
            /// </summary>
            public bool HadShown { get; set; }

            /// <summary>
            /// 点击表头排序
            /// </summary>
            public bool IsHeaderSelectCol { get; set; }

            /// <summary>
            /// 拖动表头调整列顺序
            /// </summary>
            public bool IsDragHeaderOrder { get; set; }

            /// <summary>
            /// 不可见时表格不响应鼠标（多个表格共用一个宿主控件时只有一个可见）
            /// </summary>
            public bool Visiable { get; set; } = true;

            public int Count => Items.Count;

            public ColumnHeader this[int index] => Items[index];

            public void Add(ColumnHeader column)
            {
                Items.Add(column);
            }

            public void Insert(int index, ColumnHeader column)
            {
                Items.Insert(index, column);
            }

            /// <summary>
            /// 可见（或不可见）列的序号
            /// </summary>
            public IEnumerable<int> GetVisibleColIdx(bool isVisible = true)
            {
                List<int> res = new List<int>();
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].IsVisiable == isVisible)
                    {
                        res.Add(i);
                    }
                }
                return res;
            }

            /// <summary>
            /// 给出的列设为 isVisible，其余列设为相反值
            /// </summary>
            public void SetVisibleColIdx(IEnumerable<int> idx, bool isVisible)
            {
                var set = new HashSet<int>(idx);
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].IsVisiable = set.Contains(i) ? isVisible : !isVisible;
                }
            }

            public IEnumerator<ColumnHeader> GetEnumerator()
            {
                return Items.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return Items.GetEnumerator();
            }
        }

        #endregion

        #region 属性

        private IEnumerable<T> dataSource;
        private int singleSelctedIdx = -1;
        private bool showScrollBar = true;
        private ScrollBars scrollBar = ScrollBars.Vertical;

        public ColumnCollection Columns { get; } = new ColumnCollection();

        public IEnumerable<T> DataSource
        {
            get { return dataSource; }
            set
            {
                bool changed = !ReferenceEquals(dataSource, value);
                dataSource = value;
                if (changed && IsResetOnDataSourceChange)
                {
                    ScrollY.AutoScrollOffset = Point.Empty;
                    ScrollY.ScrolledHeight = 0;
                    SingleSelctedIdx = -1;
                }
                Invalidate();
            }
        }

        public int RowHeight { get; set; } = 24;
        public bool IsHaveHeader { get; set; } = true;
        public bool IsResetOnDataSourceChange { get; set; } = true;
        public bool AllowUserToSelctedRows { get; set; }
        public bool AllowUserToResizeColumns { get; set; }
        /// <summary>
        /// 前 RowHeaderIndex 列不随横向滚动
        /// </summary>
        public int RowHeaderIndex { get; set; }
        /// <summary>
        /// 只绘制完整的行
        /// </summary>
        public bool ShowWholeFirst { get; set; }
        /// <summary>
        /// DESC：数据源倒序显示
        /// </summary>
        public string OrderBy { get; set; }
        public string DateTimeFormat { get; set; }

        public Font Font { get; set; }
        public Font HeaderFont { get; set; }
        public Color ForeColor { get; set; }
        public Color HeaderColor { get; set; }
        public Color HeaderBackColor { get; set; }
        public Color RowHeaderBackColor { get; set; }
        public Color ItemBackColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color GridColor { get; set; }
        public float GridWidth { get; set; } = 1f;
        public bool IsDrawHGrid { get; set; }
        public bool IsDrawVGrid { get; set; }
        public StringFormat StringFormat { get; set; }
        public Padding CellPadding { get; set; }

        public FunScrollY ScrollY { get; }
        public FunScrollX ScrollX { get; }

        public bool NeedScrollBar
        {
            get { return ScrollY.NeedScrollBar; }
            set { ScrollY.NeedScrollBar = value; }
        }

        public ScrollBars ScrollBar
        {
            get { return scrollBar; }
            set
            {
                scrollBar = value;
                ScrollY.AutoScroll = (value & ScrollBars.Vertical) != 0;
                showTableScrollBar();
            }
        }

        /// <summary>
        /// 由调用方自己处理滚动的方向
        /// </summary>
        public ScrollBars CustomScroll
        {
            get { return (ScrollY.CustomScroll ? ScrollBars.Vertical : ScrollBars.None) | (ScrollX.CustomScroll ? ScrollBars.Horizontal : ScrollBars.None); }
            set
            {
                ScrollY.CustomScroll = (value & ScrollBars.Vertical) != 0;
                ScrollX.CustomScroll = (value & ScrollBars.Horizontal) != 0;
            }
        }

        public bool ShowScrollBar
        {
            get { return showScrollBar; }
            set { showScrollBar = value; }
        }

        public int SingleSelctedIdx
        {
            get { return singleSelctedIdx; }
            set
            {
                if (singleSelctedIdx == value)
                {
                    return;
                }
                singleSelctedIdx = value;
                T element = value >= 0 && value < viewRows.Count ? viewRows[value] : default(T);
                SingleSelctedIndexChange?.Invoke(this, new TableSelectedEventArgs<T>(value, element));
                Invalidate();
            }
        }

        #region 收缩
        public bool IsSupportShrink { get; set; }
        public bool IsShrink { get; set; }
        /// <summary>
        /// 返回刷新后的收缩值
        /// </summary>
        public Func<bool, bool> CustomShrink { get; set; }
        private Rectangle shrinkRect;
        #endregion

        #region 自定义绘制
        /// <summary>
        /// (行, 列, 数据, 单元格, 是否选中, g) 返回单元格文字
        /// </summary>
        public Func<int, int, T, RectangleF, bool, Graphics, string> CustomDrawCell { get; set; }
        public Func<int, int, T, Color> CustomCellColor { get; set; }
        public Func<int, T, Color> CustomItemColor { get; set; }
        public Func<int, T, Color> CustomItemBackColor { get; set; }
        public Action<int, int, T, RectangleF, Graphics> CustomMouseEnterCell { get; set; }
        public Action<int, T, RectangleF, Graphics> CustomMouseEnterRowBg { get; set; }
        public Action<int, T, RectangleF, Graphics> CustomMouseEnterRowBgAfter { get; set; }
        public Action<int, T, RectangleF, Graphics> CustomSelectedRowBg { get; set; }
        public Action<int, T, RectangleF, Graphics> CustomSelectedRowBgAfter { get; set; }
        /// <summary>
        /// (行, 数据, 是否选中, 是否悬停, 行区域, g) 返回 true 表示整行已绘制
        /// </summary>
        public Func<int, T, bool, bool, RectangleF, Graphics, bool> CustomDrawRow { get; set; }
        #endregion

        public event EventHandler<TableCellMouseClickEventArgs<T>> CellMouseClick;
        public event EventHandler<TableCellMouseClickEventArgs<T>> CellDoubleMouseClick;
        public event EventHandler<TableSelectedEventArgs<T>> SingleSelctedIndexChange;
        public event EventHandler BeginDraw;

        #endregion

        #region 布局缓存（上次绘制）

        private List<T> viewRows = new List<T>();
        private readonly List<int> layoutCols = new List<int>();
        private readonly List<RectangleF> layoutColRects = new List<RectangleF>();
        private Rectangle headerRect;
        private Rectangle bodyRect;
        private int offsetY;

        private ColumnHeader sortCol;
        private bool sortAsc;
        private int mouseRow = -1;
        private int mouseCol = -1;
        private int downCol = -1;
        private bool downOnPopup;
        private int resizeCol = -1;

        #endregion

        public DrwTable(Control control) : base(control)
        {
            Font = Style.Font12;
            HeaderFont = Style.Font12;
            ForeColor = Style.CmptFore;
            HeaderColor = Style.CmptHeaderFore;
            HeaderBackColor = ColorCommon.CrTableHeaderBack;
            SelectedColor = ColorCommon.CrTableSelected;
            GridColor = ColorCommon.CrTableGrid;
            StringFormat = StringFormats.MiddleLeft;

            ScrollY = new FunScrollY(control) { AutoScroll = true, ShowScrollBar = true, CalcHeight = () => viewRows.Count * RowHeight };
            ScrollX = new FunScrollX(control) { CalcWidth = () => layoutColRects.Count == 0 ? 0 : layoutColRects.Sum(r => r.Width) };

            control.MouseMove += Control_MouseMove;
            control.MouseLeave += Control_MouseLeave;
            control.MouseDown += Control_MouseDown;
            control.MouseUp += Control_MouseUp;
            control.MouseClick += Control_MouseClick;
            control.MouseDoubleClick += Control_MouseDoubleClick;
        }

        #region 公共方法

        public void SetScrollBar(bool show)
        {
            ShowScrollBar = show;
            showTableScrollBar();
        }

        /// <summary>
        /// 按 ShowScrollBar 显示或隐藏纵向滚动条
        /// </summary>
        public void showTableScrollBar()
        {
            ScrollY.ShowScrollBar = ShowScrollBar && (ScrollBar & ScrollBars.Vertical) != 0;
            Invalidate();
        }

        public void ResetTable()
        {
            showTableScrollBar();
        }

        /// <summary>
        /// 重绘整个表格
        /// </summary>
        public void ResetAll()
        {
            Invalidate();
        }

        /// <summary>
        /// 滚动使第 idx 行完整可见
        /// </summary>
        public void ScrollIntoScreen(int idx)
        {
            int top = idx * RowHeight;
            int off = ScrollY.AutoScrollOffset.Y;
            if (top < off)
            {
                off = top;
            }
            else if (top + RowHeight > off + bodyRect.Height)
            {
                off = top + RowHeight - bodyRect.Height;
            }
            off = Math.Max(0, off);
            ScrollY.AutoScrollOffset = new Point(0, off);
            ScrollY.ScrolledHeight = -off;
            Invalidate();
        }

        #endregion

        #region 数据

        /// <summary>
        /// 显示顺序的行：数据源、倒序、表头排序
        /// </summary>
        private List<T> GetRows()
        {
            if (dataSource == null)
            {
                return new List<T>();
            }
            IEnumerable<T> rows = dataSource;
            if (string.Equals(OrderBy, "DESC", StringComparison.OrdinalIgnoreCase))
            {
                rows = rows.Reverse();
            }
            if (sortCol != null)
            {
                var col = sortCol;
                rows = sortAsc ? rows.OrderBy(x => col.GetValue(x), SortComparer)
                               : rows.OrderByDescending(x => col.GetValue(x), SortComparer);
            }
            return rows.ToList();
        }

        /// <summary>
        /// 表头排序：两个值都是数字（含 1.5K、2M 这样的简写）时按数值比较，否则按值本身比较
        /// </summary>
        private static readonly Comparer<object> SortComparer = Comparer<object>.Create((a, b) =>
            TryGetNumber(a, out decimal x) && TryGetNumber(b, out decimal y) ? x.CompareTo(y) : Comparer<object>.Default.Compare(a, b));

        private static bool TryGetNumber(object value, out decimal number)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            decimal unit = text.EndsWith("K") ? 1000m : text.EndsWith("M") ? 1000000m : 1m;
            bool ok = decimal.TryParse(unit == 1m ? text : text.Substring(0, text.Length - 1), NumberStyles.Number, CultureInfo.InvariantCulture, out number);
            number *= unit;
            return ok;
        }

        private string GetText(ColumnHeader col, T item)
        {
            object value = col.GetValue(item);
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime time && !string.IsNullOrEmpty(DateTimeFormat))
            {
                return time.ToString(DateTimeFormat);
            }
            return value.ToString();
        }

        #endregion

        #region 绘制

        public override void Draw(Graphics g, Rectangle rect)
        {
            BeginDraw?.Invoke(this, EventArgs.Empty);
            ClientRectangle = rect;
            viewRows = GetRows();
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            int headerHeight = IsHaveHeader ? RowHeight : 0;
            headerRect = new Rectangle(rect.X, rect.Y, rect.Width, headerHeight);
            LayoutColumns(rect);
            bool scrollX = (ScrollBar & ScrollBars.Horizontal) != 0 && ScrollX.CalcWidth() > rect.Width;
            bodyRect = new Rectangle(rect.X, rect.Y + headerHeight, rect.Width, rect.Height - headerHeight - (scrollX ? ScrollX.ScrollHeight + 1 : 0));

            // 纵向偏移，限制在 [0, 总高 - 可见高]
            int maxOffset = Math.Max(0, viewRows.Count * RowHeight - bodyRect.Height);
            offsetY = Math.Min(Math.Max(0, ScrollY.AutoScrollOffset.Y), maxOffset);

            var oldClip = g.Clip;
            g.SetClip(bodyRect, System.Drawing.Drawing2D.CombineMode.Intersect);
            DrawRows(g);
            g.Clip = oldClip;
            if (IsHaveHeader)
            {
                DrawHeader(g);
            }
            if (IsSupportShrink)
            {
                DrawShrink(g);
            }

            Size ctrl = Control.ClientSize;
            if ((ScrollBar & ScrollBars.Vertical) != 0)
            {
                ScrollY.Padding = new Padding(bodyRect.Left, bodyRect.Top, ctrl.Width - bodyRect.Right, ctrl.Height - bodyRect.Bottom);
                ScrollY.Draw(g, bodyRect);
            }
            if (scrollX)
            {
                ScrollX.Padding = new Padding(rect.Left, rect.Top, ctrl.Width - rect.Right, ctrl.Height - bodyRect.Bottom);
                ScrollX.Draw(g, rect);
            }
        }

        /// <summary>
        /// 计算可见列的位置。不能横向滚动时按比例缩放到表格宽度（不小于 MinWidth）；
        /// 能横向滚动时保持列宽，前 RowHeaderIndex 列固定，其余列按 ScrolledWidth 平移。
        /// </summary>
        private void LayoutColumns(Rectangle rect)
        {
            layoutCols.Clear();
            layoutColRects.Clear();
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].IsVisiable)
                {
                    layoutCols.Add(i);
                }
            }
            float total = layoutCols.Sum(i => Columns[i].Width);
            bool canScrollX = (ScrollBar & ScrollBars.Horizontal) != 0 && total > rect.Width;
            float scale = total > 0 && !canScrollX ? rect.Width / total : 1f;
            // 都没给宽度时平分表格宽度
            float even = total > 0 || layoutCols.Count == 0 ? 0 : (float)rect.Width / layoutCols.Count;
            float x = rect.X;
            float shift = canScrollX ? ScrollX.ScrolledWidth : 0f;
            for (int n = 0; n < layoutCols.Count; n++)
            {
                var col = Columns[layoutCols[n]];
                float width = Math.Max(col.MinWidth, total > 0 ? col.Width * scale : even);
                float left = n < RowHeaderIndex ? x : x + shift;
                layoutColRects.Add(new RectangleF(left, rect.Y, width, RowHeight));
                x += width;
            }
        }

        private void DrawHeader(Graphics g)
        {
            if (!HeaderBackColor.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(HeaderBackColor))
                {
                    g.FillRectangle(brush, headerRect);
                }
            }
            var oldClip = g.Clip;
            g.SetClip(headerRect, System.Drawing.Drawing2D.CombineMode.Intersect);
            for (int k = 0; k < layoutCols.Count; k++)
            {
                int n = DrawIndex(k);
                var col = Columns[layoutCols[n]];
                RectangleF cell = layoutColRects[n];
                string text = col.Text;
                Color color = HeaderColor;
                if (col == sortCol)
                {
                    text += sortAsc ? "↑" : "↓";
                    color = FontColorCommon.CrTableTitleSelect;
                }
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.DrawString(text, HeaderFont, brush, Pad(cell, col), col.StringFormat ?? StringFormat);
                }
                if (IsDrawVGrid)
                {
                    using (Pen pen = new Pen(GridColor, GridWidth))
                    {
                        g.DrawLine(pen, cell.Right, cell.Top, cell.Right, cell.Bottom);
                    }
                }
            }
            g.Clip = oldClip;
        }

        private void DrawRows(Graphics g)
        {
            int first = offsetY / RowHeight;
            float y = bodyRect.Top - offsetY % RowHeight;
            using (Pen gridPen = new Pen(GridColor, GridWidth))
            {
                for (int i = first; i < viewRows.Count && y < bodyRect.Bottom; i++, y += RowHeight)
                {
                    if (ShowWholeFirst && y + RowHeight > bodyRect.Bottom)
                    {
                        break;
                    }
                    DrawRow(g, i, viewRows[i], new RectangleF(bodyRect.X, y, bodyRect.Width, RowHeight));
                    if (IsDrawHGrid)
                    {
                        g.DrawLine(gridPen, bodyRect.Left, y + RowHeight - 1, bodyRect.Right, y + RowHeight - 1);
                    }
                }
                if (IsDrawVGrid)
                {
                    foreach (var cell in layoutColRects)
                    {
                        g.DrawLine(gridPen, cell.Right, bodyRect.Top, cell.Right, bodyRect.Bottom);
                    }
                }
            }
        }

        private void DrawRow(Graphics g, int row, T item, RectangleF rowRect)
        {
            Color back = CustomItemBackColor != null ? CustomItemBackColor(row, item) : ItemBackColor;
            if (!back.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(back))
                {
                    g.FillRectangle(brush, rowRect);
                }
            }
            bool selected = AllowUserToSelctedRows && row == SingleSelctedIdx;
            bool entered = row == mouseRow;
            if (selected)
            {
                if (CustomSelectedRowBg != null)
                {
                    CustomSelectedRowBg(row, item, rowRect, g);
                }
                else
                {
                    using (SolidBrush brush = new SolidBrush(SelectedColor))
                    {
                        g.FillRectangle(brush, rowRect);
                    }
                }
            }
            else if (entered)
            {
                CustomMouseEnterRowBg?.Invoke(row, item, rowRect, g);
            }

            if (CustomDrawRow == null || !CustomDrawRow(row, item, selected, entered, rowRect, g))
            {
                Color rowColor = CustomItemColor != null ? CustomItemColor(row, item) : Color.Empty;
                for (int k = 0; k < layoutCols.Count; k++)
                {
                    int n = DrawIndex(k);
                    int colIdx = layoutCols[n];
                    var col = Columns[colIdx];
                    RectangleF cell = new RectangleF(layoutColRects[n].X, rowRect.Y, layoutColRects[n].Width, rowRect.Height);
                    if (n < RowHeaderIndex && !RowHeaderBackColor.IsEmpty)
                    {
                        using (SolidBrush brush = new SolidBrush(RowHeaderBackColor))
                        {
                            g.FillRectangle(brush, cell);
                        }
                    }
                    if (entered && colIdx == mouseCol)
                    {
                        CustomMouseEnterCell?.Invoke(row, colIdx, item, cell, g);
                    }
                    string text;
                    if (col.IsDrawCustom && CustomDrawCell != null)
                    {
                        text = CustomDrawCell(row, colIdx, item, cell, selected, g);
                        if (string.IsNullOrEmpty(text) && !col.DontAutoGetValueWhenStringNull)
                        {
                            text = GetText(col, item);
                        }
                    }
                    else
                    {
                        text = GetText(col, item);
                    }
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    Color color = CustomCellColor != null ? CustomCellColor(row, colIdx, item) : Color.Empty;
                    if (color.IsEmpty) color = rowColor;
                    if (color.IsEmpty) color = col.Color;
                    if (color.IsEmpty) color = ForeColor;
                    using (SolidBrush brush = new SolidBrush(color))
                    {
                        g.DrawString(text, Font, brush, Pad(cell, col), col.StringFormat ?? StringFormat);
                    }
                }
            }

            if (selected)
            {
                CustomSelectedRowBgAfter?.Invoke(row, item, rowRect, g);
            }
            else if (entered)
            {
                CustomMouseEnterRowBgAfter?.Invoke(row, item, rowRect, g);
            }
        }

        /// <summary>
        /// 绘制顺序：先滚动列，后固定列（固定列盖在上面）
        /// </summary>
        private int DrawIndex(int k)
        {
            return (k + Math.Min(RowHeaderIndex, layoutCols.Count)) % layoutCols.Count;
        }

        private RectangleF Pad(RectangleF cell, ColumnHeader col)
        {
            Padding p = col.IsCellPadding ? col.CellPadding : CellPadding;
            return new RectangleF(cell.X + p.Left, cell.Y + p.Top, cell.Width - p.Horizontal, cell.Height - p.Vertical);
        }

        private void DrawShrink(Graphics g)
        {
            int space = (int)(0.3 * RowHeight);
            shrinkRect = new Rectangle(ClientRectangle.Right - 14 - space, ClientRectangle.Top + space, 12, (int)(space * 1.5));
            using (SolidBrush b = new SolidBrush(Color.FromArgb(216, 216, 216)))
            {
                Point[] points = IsShrink
                    ? new[] { shrinkRect.Location, new Point(shrinkRect.Right, shrinkRect.Top), new Point(shrinkRect.Left + shrinkRect.Width / 2, shrinkRect.Bottom) }
                    : new[] { new Point(shrinkRect.Left + shrinkRect.Width / 2, shrinkRect.Top), new Point(shrinkRect.Left, shrinkRect.Bottom), new Point(shrinkRect.Right, shrinkRect.Bottom) };
                g.FillPolygon(b, points);
            }
        }

        #endregion

        #region 鼠标

        /// <summary>
        /// 命中测试（按上次绘制的布局）：row = -1 表示表头，col 为 Columns 中的序号
        /// </summary>
        private bool HitTest(Point p, out int row, out int col)
        {
            row = -1;
            col = -1;
            if (!Columns.Visiable || !ClientRectangle.Contains(p))
            {
                return false;
            }
            // 固定列画在滚动列之上，先测固定列
            for (int pass = 0; pass < 2 && col < 0; pass++)
            {
                for (int n = 0; n < layoutColRects.Count; n++)
                {
                    if ((n < RowHeaderIndex) == (pass == 0) && p.X >= layoutColRects[n].Left && p.X < layoutColRects[n].Right)
                    {
                        col = layoutCols[n];
                        break;
                    }
                }
            }
            if (headerRect.Contains(p))
            {
                return true;
            }
            if (!bodyRect.Contains(p))
            {
                return false;
            }
            row = (p.Y - bodyRect.Top + offsetY) / RowHeight;
            return row < viewRows.Count;
        }

        private TableCellMouseClickEventArgs<T> CellArgs(int row, int col, MouseEventArgs e)
        {
            int n = layoutCols.IndexOf(col);
            var cell = n < 0 ? RectangleF.Empty : layoutColRects[n];
            var rect = new Rectangle((int)cell.X, bodyRect.Top + row * RowHeight - offsetY, (int)cell.Width, RowHeight);
            return new TableCellMouseClickEventArgs<T>(row, col, viewRows[row], rect) { MouseEvent = e };
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (resizeCol >= 0)
            {
                var col = Columns[resizeCol];
                int n = layoutCols.IndexOf(resizeCol);
                col.Width = Math.Max(Math.Max(col.MinWidth, 4), e.X - layoutColRects[n].Left);
                Invalidate();
                return;
            }
            HitTest(e.Location, out int row, out int colIdx);
            if (row != mouseRow || colIdx != mouseCol)
            {
                mouseRow = row;
                mouseCol = colIdx;
                Invalidate();
            }
        }

        private void Control_MouseLeave(object sender, EventArgs e)
        {
            if (mouseRow >= 0 || mouseCol >= 0)
            {
                mouseRow = mouseCol = -1;
                Invalidate();
            }
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            downCol = -1;
            // 按在弹出菜单上：这次点击归菜单，不排序也不选行
            downOnPopup = IsUnderPopup(e.Location);
            if (downOnPopup || e.Button != MouseButtons.Left || !HitTest(e.Location, out int row, out int col) || row >= 0)
            {
                return;
            }
            if (IsSupportShrink && shrinkRect.Contains(e.Location))
            {
                IsShrink = CustomShrink != null ? CustomShrink(IsShrink) : !IsShrink;
                Control.Invalidate();
                return;
            }
            int n = layoutCols.IndexOf(col);
            if (AllowUserToResizeColumns && n >= 0 && layoutColRects[n].Right - e.X <= 3)
            {
                resizeCol = col;
                return;
            }
            downCol = col;
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            if (resizeCol >= 0)
            {
                resizeCol = -1;
                downCol = -1;
                return;
            }
            if (downCol < 0 || !HitTest(e.Location, out int row, out int col) || row >= 0 || col < 0)
            {
                downCol = -1;
                return;
            }
            if (col != downCol)
            {
                // 拖动表头：把按下的列移到松开处
                if (Columns.IsDragHeaderOrder)
                {
                    var moved = Columns[downCol];
                    Columns.Items.RemoveAt(downCol);
                    Columns.Items.Insert(col, moved);
                    Invalidate();
                }
            }
            else if (Columns.IsHeaderSelectCol)
            {
                // 点击表头：降序、升序交替
                var clicked = Columns[col];
                sortAsc = clicked == sortCol && !sortAsc;
                sortCol = clicked;
                viewRows = GetRows();
                Invalidate();
            }
            downCol = -1;
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (downOnPopup || !HitTest(e.Location, out int row, out int col) || row < 0)
            {
                return;
            }
            if (AllowUserToSelctedRows)
            {
                SingleSelctedIdx = row;
            }
            CellMouseClick?.Invoke(this, CellArgs(row, col, e));
        }

        private void Control_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (HitTest(e.Location, out int row, out int col) && row >= 0)
            {
                CellDoubleMouseClick?.Invoke(this, CellArgs(row, col, e));
            }
        }

        #endregion
    }
}
