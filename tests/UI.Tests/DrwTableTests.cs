using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using Xunit;

namespace UI.Tests
{
    public class DrwTableTests
    {
        public class Row
        {
            public string Symbol { get; set; }
            public decimal Price { get; set; }
            public string Size { get; set; }
        }

        /// <summary>
        /// A host whose mouse events can be raised by the test.
        /// </summary>
        private class Host : Control
        {
            public void Press(int x, int y)
            {
                var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                OnMouseDown(e);
                OnMouseUp(e);
                OnMouseClick(e);
            }
        }

        private static DrwTable<Row> NewTable(Host host, List<Row> rows)
        {
            var table = new DrwTable<Row>(host) { RowHeight = 20, AllowUserToSelctedRows = true };
            table.Columns.Add(new DrwTable<Row>.ColumnHeader("Symbol", "代码", 100));
            table.Columns.Add(new DrwTable<Row>.ColumnHeader("Price", "价格", 100));
            table.Columns.IsHeaderSelectCol = true;
            table.DataSource = rows;
            return table;
        }

        private static void Paint(DrwTable<Row> table, Rectangle rect)
        {
            using (var bmp = new Bitmap(rect.Right, rect.Bottom))
            using (var g = Graphics.FromImage(bmp))
            {
                table.Draw(g, rect);
            }
        }

        [Fact]
        public void HeaderClickSortsDescendingThenRowClickSelectsSortedElement()
        {
            var host = new Host { Size = new Size(200, 100) };
            var rows = new List<Row> { new Row { Symbol = "00700", Price = 350m }, new Row { Symbol = "00005", Price = 60m }, new Row { Symbol = "09988", Price = 900m } };
            var table = NewTable(host, rows);
            var rect = new Rectangle(0, 0, 200, 100);
            Paint(table, rect);

            host.Press(150, 10);    // 价格表头
            Paint(table, rect);
            TableCellMouseClickEventArgs<Row> clicked = null;
            TableSelectedEventArgs<Row> selected = null;
            table.CellMouseClick += (s, e) => clicked = e;
            table.SingleSelctedIndexChange += (s, e) => selected = e;
            host.Press(50, 25);     // 第一行

            Assert.Equal("09988", clicked.Element.Symbol);
            Assert.Equal(0, clicked.RowIndex);
            Assert.Equal(0, clicked.ColumnIndex);
            Assert.Equal(0, table.SingleSelctedIdx);
            Assert.Equal("09988", selected.Element.Symbol);

            host.Press(150, 10);    // 再点一次：升序
            Paint(table, rect);
            host.Press(50, 25);
            Assert.Equal("00005", clicked.Element.Symbol);
        }

        [Fact]
        public void ScrollIntoScreenPagesRowsAndNewDataSourceResetsSelection()
        {
            var host = new Host { Size = new Size(200, 100) };
            var rows = new List<Row>();
            for (int i = 0; i < 20; i++)
            {
                rows.Add(new Row { Symbol = i.ToString("D5"), Price = i });
            }
            var table = NewTable(host, rows);
            var rect = new Rectangle(0, 0, 200, 100);   // 表头 20，可见 4 行
            Paint(table, rect);

            table.ScrollIntoScreen(10);                  // 第 10 行落在最后一行可见位置
            Paint(table, rect);
            TableCellMouseClickEventArgs<Row> clicked = null;
            table.CellMouseClick += (s, e) => clicked = e;
            host.Press(50, 21);
            Assert.Equal("00007", clicked.Element.Symbol);
            host.Press(50, 99);
            Assert.Equal("00010", clicked.Element.Symbol);
            Assert.Equal(10, table.SingleSelctedIdx);

            table.DataSource = new List<Row>(rows);
            Assert.Equal(-1, table.SingleSelctedIdx);
            Paint(table, rect);
            host.Press(50, 21);
            Assert.Equal("00000", clicked.Element.Symbol);
        }

        [Fact]
        public void HeaderClickSortsNumberTextByValue()
        {
            var host = new Host { Size = new Size(200, 100) };
            var table = new DrwTable<Row>(host) { RowHeight = 20 };
            table.Columns.Add(new DrwTable<Row>.ColumnHeader("Size", "数量", 200));
            table.Columns.IsHeaderSelectCol = true;
            table.DataSource = new List<Row> { new Row { Size = "800" }, new Row { Size = "6000" }, new Row { Size = "1.5K" } };
            var rect = new Rectangle(0, 0, 200, 100);
            Paint(table, rect);

            host.Press(50, 10);     // 表头：降序
            Paint(table, rect);
            TableCellMouseClickEventArgs<Row> clicked = null;
            table.CellMouseClick += (s, e) => clicked = e;
            host.Press(50, 25);
            Assert.Equal("6000", clicked.Element.Size);
        }

        [Fact]
        public void ClickOnShownPopupMenuDoesNotSortTableUnderIt()
        {
            var host = new Host { Size = new Size(200, 100) };
            var table = NewTable(host, new List<Row> { new Row { Symbol = "00700", Price = 350m }, new Row { Symbol = "09988", Price = 900m } });
            var menu = new DrwListBox<Select>(host) { ListSelect = new List<Select> { new Select(0, "现代模式"), new Select(1, "经典模式") }, RowHeight = 26, Font = SystemFonts.DefaultFont, Visible = true };
            TableCellMouseClickEventArgs<Select> chosen = null;
            menu.CellMouseClick += (s, e) => chosen = e;
            var rect = new Rectangle(0, 0, 200, 100);
            using (var bmp = new Bitmap(200, 100))
            using (var g = Graphics.FromImage(bmp))
            {
                table.Draw(g, rect);
                menu.Draw(g, new Rectangle(100, 0, 100, 52));    // 菜单盖在价格表头上
            }

            host.Press(150, 10);
            menu.Visible = false;
            Paint(table, rect);
            TableCellMouseClickEventArgs<Row> clicked = null;
            table.CellMouseClick += (s, e) => clicked = e;
            host.Press(50, 25);
            Assert.Equal("现代模式", chosen.Element.SelectText);
            Assert.Equal("00700", clicked.Element.Symbol);
        }

        [Fact]
        public void PriceInNarrowCellStaysOnOneLine()
        {
            var host = new Host { Size = new Size(40, 60) };
            var table = new DrwTable<Row>(host) { RowHeight = 60, IsHaveHeader = false, ItemBackColor = Color.Black, ForeColor = Color.White };
            table.Columns.Add(new DrwTable<Row>.ColumnHeader("Size", "价格", 40));
            table.DataSource = new List<Row> { new Row { Size = "25117.50" } };
            using (var bmp = new Bitmap(40, 60))
            using (var g = Graphics.FromImage(bmp))
            {
                table.Draw(g, new Rectangle(0, 0, 40, 60));
                int top = 60, bottom = 0;
                for (int y = 0; y < 60; y++)
                {
                    for (int x = 0; x < 40; x++)
                    {
                        if (bmp.GetPixel(x, y).GetBrightness() > 0.6f)
                        {
                            top = System.Math.Min(top, y);
                            bottom = y;
                        }
                    }
                }
                Assert.InRange(bottom - top, 1, table.Font.Height);
            }
        }
    }
}
