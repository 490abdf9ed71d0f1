using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.Forms;
using Xunit;

namespace UI.Tests
{
    public class FormPaintTests
    {
        public class Quote
        {
            public string Symbol { get; set; }
        }

        private class QuoteForm : NoBorderForm
        {
            public readonly DrwTable<Quote> Table;
            public readonly DrwButton Button;

            public QuoteForm()
            {
                ClientSize = new Size(300, 200);
                Desc = "自选";
                Table = new DrwTable<Quote>(this) { ItemBackColor = Color.Red };
                Table.Columns.Add(new DrwTable<Quote>.ColumnHeader("Symbol", "代码", 100));
                Table.DataSource = new List<Quote> { new Quote { Symbol = "00700" } };
                Button = new DrwButton(this) { Text = "确认", BackColor = Color.Lime, IsFillet = false };
            }

            protected override void AddBackground(Graphics g)
            {
                Table.Draw(g, new Rectangle(ClientPadding.Left, ClientPadding.Top, 200, 100));
                Button.Draw(g, new Rectangle(200, 160, 80, 26));
            }

            public Bitmap Render()
            {
                var bmp = new Bitmap(ClientSize.Width, ClientSize.Height);
                using (var g = Graphics.FromImage(bmp))
                {
                    OnPaint(new PaintEventArgs(g, ClientRectangle));
                }
                return bmp;
            }
        }

        [Fact]
        public void NoBorderFormPaintsTitleTableAndButton()
        {
            using (var form = new QuoteForm())
            using (var bmp = form.Render())
            {
                Assert.Equal(new Padding(8, 34, 8, 44), form.ClientPadding);
                Assert.Equal(GALMEZA.UI.Core.Style.FrmTitleBack.ToArgb(), bmp.GetPixel(150, 2).ToArgb());
                Assert.Equal(GALMEZA.UI.Core.Style.Color_212639.ToArgb(), bmp.GetPixel(150, 36).ToArgb());     // 表头
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(150, 36 + 24 + 4).ToArgb());    // 第一行
                Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(270, 165).ToArgb());           // 按钮
                Assert.Equal(new Rectangle(200, 160, 80, 26), form.Button.ClientRectangle);
            }
        }
    }
}
