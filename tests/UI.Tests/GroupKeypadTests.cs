using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GALMEZA.UI.Core.Component;
using GALMEZA.UI.Core.Forms;
using Xunit;

namespace UI.Tests
{
    public class GroupKeypadTests
    {
        private class GroupForm : BaseForm
        {
            public override bool CanGroup => true;

            /// <summary>
            /// 点标题栏上的分组号（控制框左侧）
            /// </summary>
            public void ClickGroup()
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, ControlBoxRectangle.Left - 15, 16, 0));
            }
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void KeypadShowsOnTheSecondWindowToo()
        {
            using (var first = new GroupForm { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 300, 200) })
            using (var second = new GroupForm { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(500, 100, 300, 200) })
            {
                first.Show();
                second.Show();
                Pump();
                first.ClickGroup();
                Pump();
                first.TriggerSetGroup("1");
                second.ClickGroup();
                Pump();

                // 键盘第一行最后一个键 '9' 是白底（未被占用），取其左侧文字外的一点
                var keypad = GroupNumber.GetInstance();
                using (var bmp = new Bitmap(1, 1))
                using (var g = Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen(keypad.Left + 159, keypad.Top + 16, 0, 0, new Size(1, 1));
                    Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
                }
                second.TriggerSetGroup("2");
            }
        }
    }
}
