/*
 * Closes and then disposes a form on the form's UI thread, marshalling both calls through Invoke
 * when the caller is on another thread.
 */
using System.Windows.Forms;

namespace GALMEZA.UI.Core.Controls.Extend
{
    internal static class ExForm
    {
        public static void CloseEx(this Form form)
        {
            if (form.InvokeRequired)
            {
                form.Invoke(new System.Action(
                    () =>
                    {
                        form.Close();
                        form.Dispose();
                    }));
                return;
            }
            form.Close();
            form.Dispose();
        }
    }
}
