using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GALMEZA.UI.Core.Controls;
using Xunit;

namespace UI.Tests
{
    public class AModuleTests
    {
        public class Quote
        {
            public string Symbol { get; set; }
        }

        [Fact]
        public void RepaintFromTimerThreadOnClosedControlDoesNotThrow()
        {
            var host = new Control();
            var button = new DrwButton(host);
            host.CreateControl();
            host.Dispose();
            Exception error = null;
            var timerThread = new Thread(() =>
            {
                try { button.Focused = true; } catch (Exception ex) { error = ex; }
            });
            timerThread.Start();
            timerThread.Join();
            Assert.Null(error);
        }

        [Fact]
        public void ButtonTextChangeRepaintsButton()
        {
            using (var host = new Control { Size = new Size(200, 100) })
            using (var bmp = new Bitmap(200, 100))
            using (var g = Graphics.FromImage(bmp))
            {
                host.CreateControl();
                var button = new DrwButton(host) { Text = "25117" };
                button.Draw(g, new Rectangle(10, 10, 80, 26));
                Rectangle repainted = Rectangle.Empty;
                host.Invalidated += (s, e) => repainted = e.InvalidRect;
                button.Text = "25118";
                Assert.Equal(new Rectangle(10, 10, 80, 26), repainted);
            }
        }

        [Fact]
        public void DoubleBufferedTableDrawsWhereItsRowsAreClicked()
        {
            var host = new Control { Size = new Size(300, 200) };
            var table = new DrwTable<Quote>(host) { RowHeight = 20, ItemBackColor = Color.Red };
            table.Columns.Add(new DrwTable<Quote>.ColumnHeader("Symbol", "代码", 100));
            table.DataSource = new List<Quote> { new Quote { Symbol = "00700" } };
            using (var bmp = new Bitmap(300, 200))
            using (var g = Graphics.FromImage(bmp))
            {
                table.DoubleBufferDraw(g, new Rectangle(10, 60, 200, 100));
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(150, 90).ToArgb());   // 第一行 y 80..100
            }
        }
    }
}
