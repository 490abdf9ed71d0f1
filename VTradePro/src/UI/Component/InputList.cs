/*
 * Provides an in-place editor for table cells. A TableCOLSelecter subclass describes one column:
 * how to read a cell's text from a row object, how to write edited text back, where the editor
 * goes, and how the mouse wheel changes the value. TableInputTextBox is a hidden box that
 * EnterEdit positions, fills and focuses. Losing focus hides it, and hiding it runs ExitEdit,
 * which writes the text back through the selecter and ends the edit. Static helpers check for
 * non-negative integers and floats and step values with the wheel.
 */
using GALMEZA.Service.Market.StockMarket;
using GALMEZA.Service.Storage;

using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using GALMEZA.UI.Core.ExtendEventArgs;
using System;
using System.Drawing;
using System.Windows.Forms;

using VTradePro.App_Code.Resources;

using UI.Style.Common;

namespace VTradePro.UI.Component
{
    /// <summary>
    /// 列点击开启编辑后，处理控件位置，内容设置以及结果回写的类型
    /// </summary>
    public abstract class TableCOLSelecter
    {
        /// <summary>
        /// 从数据行对象获取表格单元格要显示的文本
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public abstract string GetStringFromData(object dt);
        /// <summary>
        /// 把输入的文本设置到数据行对象上
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="text"></param>
        public abstract void SetStringToData(object dt, string text);
        /// <summary>
        /// 鼠标滚动响应
        /// </summary>
        /// <param name="txtBox">对话框</param>
        /// <param name="e">鼠标事件</param>
        public abstract void TextBox_MouseWheel(TextBox txtBox, MouseEventArgs e);

        /// <summary>
        /// 判断字符串是否不能是大于等于0的整数
        /// </summary>
        /// <param name="text"></param>
        /// <returns>true:不能解析，false:可以</returns>
        public static bool IsNotDigitThanZero(string text)
        {
            // "12" returns false. "-3" and "1.5" return true because '-' and '.' are not digits,
            // and "99999999999" returns true because it overflows int.
            if (string.IsNullOrEmpty(text))
                return true;
            for (int i = 0, n = text.Length; i < n; ++i)
            {
                if (!char.IsDigit(text[i]))
                {
                    return true;
                }
            }
            int temp;
            if (!int.TryParse(text, out temp) || temp < 0)
                return true;
            return false;
        }

        /// <summary>
        /// 判断字符串是否不能是大于等于0的浮点数
        /// </summary>
        /// <param name="text"></param>
        /// <returns>true:不能解析，false:可以</returns>
        public static bool IsNotFloatThanZero(string text)
        {
            // Uses the current culture's number format. "1.5" returns false, while "-0.1" and ""
            // return true.
            if (string.IsNullOrEmpty(text))
                return true;
            float temp;
            if (!float.TryParse(text, out temp) || temp < 0)
                return true;
            return false;
        }

        /// <summary>
        /// 默认整形加减响应
        /// </summary>
        /// <param name="txtBox"></param>
        /// <param name="e"></param>
        public static void TextBox_MouseWheel_Int(TextBox txtBox, MouseEventArgs e)
        {
            // A parse failure leaves val at 0. The wheel adds 1 or subtracts 1, and the text is
            // written only when the result is above 0, so "1" scrolled down stays "1" and "abc"
            // scrolled up becomes "1".
            int val;
            if (!int.TryParse(txtBox.Text, out val) && val > 0)
                val = 0;
            val += e.Delta > 0 ? 1 : -1;
            if (val > 0)
                txtBox.Text = val.ToString();
        }

        /// <summary>
        /// 默认浮点数加减响应
        /// </summary>
        /// <param name="txtBox"></param>
        /// <param name="e"></param>
        public static void TextBox_MouseWheel_Float(TextBox txtBox, MouseEventArgs e)
        {
            // Works like the integer version in steps of 1. For example, "2.5" scrolled down
            // becomes "1.5", while "0.5" scrolled down would become -0.5 and is left unchanged.
            float val;
            if (!float.TryParse(txtBox.Text, out val) && val > 0)
                val = 0;
            val += e.Delta > 0 ? 1 : -1;
            if (val > 0)
                txtBox.Text = val.ToString();
        }


        /// <summary>
        /// 获取编辑框的矩形区域
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="cellRect"></param>
        /// <returns></returns>
        public virtual RectangleF GetRectForTextBox(object dt, RectangleF cellRect)
        {
            // By default the editor covers the cell exactly; a subclass can return another
            // rectangle.
            return cellRect;
        }
    }

    public class TableInputTextBox : DefTextBox
    {
        /// <summary>
        /// The box starts hidden and is shown only by EnterEdit. Hiding it later, through LostFocus
        /// or otherwise, triggers the write-back through VisibleChanged.
        /// </summary>
        public TableInputTextBox(System.Windows.Forms.Form owner)
        {
            this.PaddingEx = new Padding(5, 5, 5, 0);
            this.BorderPositon = BorderPos.Bottom | BorderPos.Left | BorderPos.Right | BorderPos.Top;
            this.Height = 28;
            this.Visible = false;

            // The attacher is built with the owner form; ExitEdit hides its CmptMenu.
            this.SearchTextBoxAttacher = new SearchTextBoxAttacher(this, owner);
            this.VisibleChanged += InputTextBox_VisibleChanged;
            this.LostFocus += InputTextBox_LostFocus;
            this.MouseWheel += TextBox_MouseWheel;
        }
        public TableCOLSelecter COLSelecter { get; private set; }
        public object Data { get; private set; }
        public SearchTextBoxAttacher SearchTextBoxAttacher { get; private set; }


        /// <summary>
        /// A null selecter returns false and leaves any current edit untouched. Data and
        /// COLSelecter are set before the box is shown, the rectangle is cut to whole pixels, and
        /// Focus makes the next LostFocus end the edit.
        /// </summary>
        public bool EnterEdit(TableCOLSelecter col, object data, RectangleF cellRect)
        {
            if (col == null)
                return false;
            this.Data = data;
            this.COLSelecter = col;

            RectangleF rectf = this.COLSelecter.GetRectForTextBox(data, cellRect);
            this.Text = this.COLSelecter.GetStringFromData(data);
            this.Left = (int)rectf.X;
            this.Top = (int)rectf.Top;
            this.Width = (int)rectf.Width;
            this.Height = (int)rectf.Height;
            this.Visible = true;
            this.Focus();
            return true;
        }

        public void ExitEdit()
        {
            // ExitEdit clears both fields after it runs, so a second call, for example an explicit
            // one followed by the hide, does nothing. The text is written back even when it is
            // unchanged, and SetStringToData decides what to accept.
            if (COLSelecter == null || Data == null) return;
            COLSelecter.SetStringToData(Data, this.Text);
            Data = null;
            COLSelecter = null;

            SearchTextBoxAttacher.CmptMenu.Visible = false;
        }

        private void InputTextBox_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                this.ExitEdit();
        }
        private void InputTextBox_LostFocus(object sender, EventArgs e)
        {
            // Hiding the box here is what ends the edit, through InputTextBox_VisibleChanged.
            this.Visible = false;
        }

        private void TextBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel changes the value only while a cell is being edited.
            if(COLSelecter != null)
                COLSelecter.TextBox_MouseWheel(this, e);
        }
    }


   
   
}
