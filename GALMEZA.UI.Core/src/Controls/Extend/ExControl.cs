/*
 * Extension methods that set a control's Text, Visible, Location or ClientSize, or call Show, from
 * any thread. Each one checks InvokeRequired and, when called off the control's UI thread, runs
 * the same call through Control.Invoke; otherwise it runs the call directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls.Extend
{
    public static class ExControl
    {
        public static void Text(this Control control, string text)
        {
            if (control.InvokeRequired)
            {
                // Invoke is synchronous, so the caller waits until the UI thread has assigned the
                // value.
                control.Invoke(new System.Action(
                    () =>
                    {
                        control.Text = text;
                    }));
                // Returning here keeps the assignment from also running on the calling thread.
                return;
            }

            control.Text = text;
        }

        public static void Visible(this Control control, bool visible)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new System.Action(
                    () =>
                    {
                        control.Visible = visible;
                    }));
                return;
            }

            control.Visible = visible;
        }

        public static void ShowEx(this Control control)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new System.Action(
                    () =>
                    {
                        control.Show();
                    }));
                return;
            }

            control.Show();
        }
        public static void LocationEx (this Control control, Point location)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new System.Action(
                    () =>
                    {
                        control.Location = location;
                    }));
                return;
            }

            control.Location = location;
        }

        public static void ClientSizeEx(this Control control, Size size)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new System.Action(
                    () =>
                    {
                        control.ClientSize = size;
                    }));
                return;
            }

            control.ClientSize = size;
        }
    }
}
