/*
 * Draws a row of clickable page buttons between "<" and ">" arrows and keeps them as child
 * controls. Init lays the buttons out left to right, folds long ranges into "..." gaps around the
 * current page, and sizes the control to fit. A click sets CurrentPage, which raises PageChanged,
 * then either recolors the matching button or calls Init again when that page has no button. The
 * hover handlers and the current-page mark share SelectedForeColor, and PageButton paints only its
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace GALMEZA.Control.Pagination
{
public class Pagination : System.Windows.Forms.Control
{
/// <summary>
/// Receives the new value of CurrentPage.
/// </summary>
public delegate void OnPageChanged(int page);

public event OnPageChanged PageChanged;

[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public int CurrentPage
{
get { return _currentPage; }
// Every assignment raises PageChanged, even when the value is unchanged; the setter does not
// rebuild the buttons.
set { _currentPage = value; this.PageChanged?.Invoke(this.CurrentPage); }
}

[DefaultValue(1)]
public int FirstPage
{
get { return _firstPage; }
// Changing either bound rebuilds all buttons at once.
set { _firstPage = value; this.Init(); }
}

[DefaultValue(1)]
public int LastPage
{
get { return _lastPage; }
set { _lastPage = value; this.Init(); }
}

public Color SelectedForeColor { get; set; } = Color.FromArgb(34, 162, 250);

private int _currentPage = 1, _firstPage = 1, _lastPage = 1;
public Pagination()
{
this.Font = new Font("微软雅黑", 14, FontStyle.Regular, GraphicsUnit.Pixel);
this.ForeColor = Color.FromArgb(241, 241, 241);
this.Margin = new Padding(4);
this.Height = 20;
this.Anchor = AnchorStyles.Bottom;

this.Init();
}


/// <summary>
/// Builds the whole button list first, then swaps out all child controls in one step. Each button
/// starts at the right edge of the last button added, so a page that a folded range skips leaves no
/// gap.
/// </summary>
private void Init()
{
List<PageButton> buttons = new List<PageButton>();

PageButton previousBtn = new PageButton
{
Text = "<",
Name = "Previous",
Location = new Point(0, this.Margin.Top),
Size = new Size(20, 18)
};
previousBtn.MouseEnter += this.Button_MouseEnter;
previousBtn.MouseLeave += this.Button_MouseLeave;
previousBtn.Click += this.Button_Click;
buttons.Add(previousBtn);

int lastButtonRight = previousBtn.Location.X + previousBtn.Width;
for (int i = this.FirstPage; i <= this.LastPage; i++)
{
PageButton pageButton = new PageButton
{
Location = new Point(lastButtonRight, this.Margin.Top),
Size = new Size(20, 18)
};
if (i >= 100)//页数过大，改变按钮大小
{
pageButton.Width = 28;
}
// When LastPage - FirstPage is under 8, every page gets a button; otherwise the range is folded.
if (this.LastPage - this.FirstPage < 8)//Pagination控件最大宽度下不用显示拉伸按钮
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}
else//需要显示拉伸按钮
{
if (i == this.FirstPage || i == this.LastPage)//第1页和最后一页宽度特殊处理
{
if (i >= 100)
{
pageButton.Width = 24;
}
}
// Example: pages 1 to 20 with current page 3 give 1 to 6, "..." at 8, then 20; page 7 gets no
// button.
if (this.CurrentPage - this.FirstPage <= 5)//当前页前边的页数不多
{
if (i <= this.FirstPage + 5)
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}

if (i == this.FirstPage + 7)
{
pageButton.Text = "...";
pageButton.Name = "Page...";
pageButton.Width = 20;
buttons.Add(pageButton);
}

if (i == this.LastPage)
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}

}
else if (this.LastPage - this.CurrentPage <= 5)//当前页后边的页数不多
{
// Near the end, for example current page 17 of 1 to 20: 1, "..." in place of 2, then 15 to 20.
if (i == this.FirstPage)
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}
if (i == this.FirstPage + 1)
{
pageButton.Text = "...";
pageButton.Name = "Page...";
pageButton.Width = 20;
buttons.Add(pageButton);
}
if (i >= (this.LastPage - 5))
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}
}
else//当前页前后都有大量页数，需要两个拉伸按钮···
{
// Middle case, for example current page 10 of 1 to 20: 1, "...", 9 to 12, "...", 20.
if (i == this.FirstPage)
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}
if (i == (this.FirstPage + 1))
{
pageButton.Text = "...";
pageButton.Name = "Page...First";
pageButton.Width = 20;
buttons.Add(pageButton);
}
if (i >= (this.CurrentPage - 1) && i <= (this.CurrentPage + 2))
{

if (buttons.Count <= 7)
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
}

buttons.Add(pageButton);
}
if (i == (this.LastPage - 1))
{
pageButton.Text = "...";
pageButton.Name = "Page...Last";
pageButton.Width = 20;
buttons.Add(pageButton);
}
if (i == this.LastPage)
{
pageButton.Text = i.ToString();
pageButton.Name = "Page" + i.ToString();
buttons.Add(pageButton);
}
}
}

if (i == this.CurrentPage)//颜色变化，表示当前是这页
{
pageButton.ForeColor = this.SelectedForeColor;
}
// Gap buttons get no handlers, so Button_Click only sees number or arrow text.
if (pageButton.Text!="..." && pageButton.Text!="")
{
pageButton.MouseEnter += this.Button_MouseEnter;
pageButton.MouseLeave += this.Button_MouseLeave;
pageButton.Click += this.Button_Click;
}

// If nothing was added on this pass, Last() is still the earlier button, so the next position does
// not move.
lastButtonRight = buttons.Last().Location.X + buttons.Last().Width;
}
PageButton nextBtn = new PageButton
{
Text = ">",
Name = "Next",
Location = new Point(lastButtonRight, this.Margin.Top),
Size = new Size(20, 18)
};
nextBtn.MouseEnter += this.Button_MouseEnter;
nextBtn.MouseLeave += this.Button_MouseLeave;
nextBtn.Click += this.Button_Click;
buttons.Add(nextBtn);

// Right edge of the ">" button minus the right margin.
this.Width = buttons.Last().Location.X + buttons.Last().Width - this.Margin.Right;//设置Pagination长度

this.Controls.Clear();
this.Controls.AddRange(buttons.ToArray());
}


private void Button_MouseEnter(object sender, EventArgs e)
{
((PageButton)sender).ForeColor = this.SelectedForeColor;
}

private void Button_MouseLeave(object sender, EventArgs e)
{
// Keeps the highlight on the button whose text matches the current page.
if (((PageButton)sender).Text != this.CurrentPage.ToString())//不是选中页时，正常颜色显示按钮
{
((PageButton)sender).ForeColor = this.ForeColor;
}
}
private void Button_Click(object sender, EventArgs e)//点击事件
{
// Index 0 and the last control are the "<" and ">" buttons, so only page and gap buttons between
// them are reset.
for (int i = 1; i < this.Controls.Count - 1; i++)
{
this.Controls[i].ForeColor = this.ForeColor;//点击之前使所有按钮颜色恢复
}
if (((PageButton)sender).Text == "<")
{
if (this.CurrentPage > this.FirstPage)
{
this.CurrentPage--;
}
}
else if (((PageButton)sender).Text == ">")
{
if (this.CurrentPage < this.LastPage)
{
this.CurrentPage++;
}
}
else
{
// Text is parsed as a page number; only numbered buttons reach this branch.
this.CurrentPage = Convert.ToInt32(((PageButton)sender).Text);

if ((this.CurrentPage == this.FirstPage || this.CurrentPage == this.LastPage) && this.LastPage - this.FirstPage >= 8)//当前页为最后一页和第一页，且同时有拉伸按钮时需要重新Init（修正第一页和最后一页按钮宽度）
{
this.Init();
}
}


if (this.Controls.Find("Page" + this.CurrentPage.ToString(), false).Length != 0)//点击之后控件内存在当前页控件时，只改变颜色，不需要进行Init()较大改变
{
this.Controls.Find("Page" + this.CurrentPage.ToString(), false)[0].ForeColor = this.SelectedForeColor;
}
else//跳转页面操作时对所有按钮进行Init()
{
// Example: pressing ">" on the last page shown in a folded window rebuilds the window around the
// new page, and its button is then found and highlighted.
this.Init();
this.Controls.Find("Page" + this.CurrentPage.ToString(), false)[0].ForeColor = this.SelectedForeColor;
}
}
public class PageButton : System.Windows.Forms.Control
{
protected override void OnPaint(PaintEventArgs e)
{
e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

//文字
e.Graphics.DrawString(this.Text, this.Font, new SolidBrush(this.ForeColor), this.Width / 2 - e.Graphics.MeasureString(this.Text, this.Font).Width / 2, 0);
}
}
}
}
