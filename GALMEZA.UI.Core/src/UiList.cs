/*
 * Declares an empty public class with a parameterless constructor that does nothing.
 */
using GALMEZA.UI.Core.Controls;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    /// <summary>
    /// 公共参数类
    /// </summary>
    public class UiList
    {
        public UiList() { }
    }
}
