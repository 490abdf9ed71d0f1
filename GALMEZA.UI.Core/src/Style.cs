/*
 * Holds the library's shared theme: static pixel-sized fonts, colors, pens and padding, static
 * helpers that restyle DrwButton instances or paint table rows, message buttons and a sliding
 * radio switch, and a per-type property store. The store maps a DependProperty and a control type
 * to a value in dicCache. Init fills it through a fixed sequence of per-control methods, and
 * GetValue reads it back, falling back to the property's default. Style.Current builds and
 * initializes one shared instance on first read, and assigning a new instance runs Init on it, so
 * a subclass can override the protected virtual Init methods to change stored values. The static
 * helpers never touch the store; they copy the static fields straight into controls or Graphics
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GALMEZA.UI.Core.Forms;

namespace GALMEZA.UI.Core
{
    public class Style
    {
        /// <summary>
        /// 字号设定
        /// </summary>
        public static Font Font10 = new Font("微软雅黑", 10, FontStyle.Regular, GraphicsUnit.Pixel);//注意特殊场合

        /// <summary>
        /// Sizes use GraphicsUnit.Pixel, so the em size is in pixels whatever the display DPI. Each
        /// Font is one shared static object, so disposing it through any holder affects every
        /// control that uses it.
        /// </summary>
        public static Font Font11 = new Font("微软雅黑", 11, FontStyle.Regular, GraphicsUnit.Pixel);//注意特殊场合

        public static Font Font12 = new Font("微软雅黑", 12, FontStyle.Regular, GraphicsUnit.Pixel);//次级标题推荐

        public static Font Font14 = new Font("微软雅黑", 14, FontStyle.Regular, GraphicsUnit.Pixel);//一级标题推荐

        public static Font Font18 = new Font("微软雅黑", 18, FontStyle.Regular, GraphicsUnit.Pixel);//注意特殊场合 

        public static Font Font12Bold = new Font("微软雅黑", 12, FontStyle.Bold, GraphicsUnit.Pixel);

        public static Font Font14Bold = new Font("微软雅黑", 14, FontStyle.Bold, GraphicsUnit.Pixel);

        public static Font Font18Bold = new Font("微软雅黑", 18, FontStyle.Bold, GraphicsUnit.Pixel);

        //Common
        public static Color Color_BBBFCF = ColorTranslator.FromHtml("#BBBFCF");
        /// <summary>
        /// Static initializers run in textual order, so this palette must stay above the role
        /// fields below that copy from it. A field read before its initializer has run still holds
        /// default(Color), which is Color.Empty.
        /// </summary>
        public static Color Color_23325A = ColorTranslator.FromHtml("#23325A");
        public static Color Color_32457A = ColorTranslator.FromHtml("#32457A");
        public static Color Color_3379F3 = ColorTranslator.FromHtml("#3379F3");
        public static Color Color_212639 = ColorTranslator.FromHtml("#212639");
        public static Color Color_666D89 = ColorTranslator.FromHtml("#666D89");
        public static Color Color_9FA5BB = ColorTranslator.FromHtml("#9FA5BB");
        public static Color Color_4D597E = ColorTranslator.FromHtml("#4D597E");
        public static Color Color_FFFFFF = ColorTranslator.FromHtml("#FFFFFF");
        public static Color Color_1E212E = ColorTranslator.FromHtml("#1E212E");
        public static Color Color_161924 = ColorTranslator.FromHtml("#161924");
        public static Color Color_272B3D = ColorTranslator.FromHtml("#272B3D");
        public static Color Color_1A4FE1 = ColorTranslator.FromHtml("#1A4FE1");
        public static Color Color_5D97FC = ColorTranslator.FromHtml("#5D97FC");

        //Forms
        public static Color FrmTitleBack = Style.Color_1E212E;
        public static Color FrmTitleDescFore = Style.Color_9FA5BB; //作为Form标题栏 副标题颜色
        public static Color FrmBack = Style.Color_161924;
        /// <summary>
        /// Copies the Font14 reference, so both names share one Font object.
        /// </summary>
        public static Font FrmDescFont = Font14;


        //控件Common
        public static Color CmptBack = Style.Color_1E212E;
        public static Color CmptHeaderFore = Style.Color_9FA5BB;
        public static Color CmptFore = ColorTranslator.FromHtml("#D1D8E1");

        //Table绿色文本和背景
        public static Color ColorGreenDie = ColorTranslator.FromHtml("#3FB776");
        public static Color ColorGreenDieBack = ColorTranslator.FromHtml("#264345");

        public static Color LableForeA = Style.Color_9FA5BB;
        public static Color LableForeB = Style.Color_666D89;

        public static Color BtnGroupBack = ColorTranslator.FromHtml("#444D70");
        /// <summary>
        /// Color is a value type, so BtnGroupFore receives a copy of CmptFore during type
        /// initialization; reassigning CmptFore later leaves BtnGroupFore unchanged. The same holds
        /// for every role field that copies a palette color.
        /// </summary>
        public static Color BtnGroupFore = CmptFore;
        public static Color TxtBorderColorCommon = ColorTranslator.FromHtml("#2D334A");


        //Table红色
        public static Color ColorRedZhang = ColorTranslator.FromHtml("#F14343");
        public static Color ColorRedZhangBack = ColorTranslator.FromHtml("#3D1B2C");

        //控制，可访问的其它地方

        public static Pen PenSpliter = new Pen(ColorTranslator.FromHtml("#2D334A"), 0.5f);

        /// <summary>
        /// Shared pens used by the table border callbacks below; they live for the whole process
        /// and are not disposed after drawing.
        /// </summary>
        public static Pen PenBorderSelected = new Pen(Style.Color_3379F3, 1f);
        public static Pen PenBorderMouseEntered = new Pen(ColorTranslator.FromHtml("#1743BE"), 1f);
        /// <summary>
        /// Adds 8 pixels on the left only; TableSetCellPaddingIfFormatLeft applies it to
        /// left-aligned columns.
        /// </summary>
        public static Padding TableCellPadding = new Padding(8, 0, 0, 0);

        //背景色 控件背景色 标题背景色
        public static readonly DependProperty BackColorProperty = DependProperty.Register(
            "BackColor",
            typeof(Color),
            Style.CmptBack);
        /// <summary>
        /// These registrations read CmptBack, CmptFore and Font12, so they must stay below those
        /// fields for the same textual-order reason.
        /// </summary>
        public static readonly DependProperty ForeColorProperty = DependProperty.Register(
            "ForeColor",
            typeof(Color),
            Style.CmptFore);

        /// <summary>
        /// 鼠标悬停色
        /// </summary>
        public static readonly DependProperty MouseEnteredBgColorProperty = DependProperty.Register(
            "MouseEnteredBgColor",
            typeof(Color),
            null,
            null);

        /// <summary>
        /// When neither a per-type value nor a DefaultValue exists, GetValue&lt;Color&gt; on these
        /// hover properties returns default(Color), which is Color.Empty.
        /// </summary>
        public static readonly DependProperty tMouseEnteredFrColorProperty = DependProperty.Register(
            "MouseEnteredFrColor",
            typeof(Color),
            null,
            null);

        public static readonly DependProperty DisabledColorProperty = DependProperty.Register(
            "DisabledColor",
            typeof(Color),
            Style.Color_666D89);

        public static readonly DependProperty FontProperty = DependProperty.Register(
            "Font",
            typeof(Font),
            Font12);
        /// <summary>
        /// Padding order is left, top, right, bottom: 8, 34, 8, 0. InitControlForm stores the same
        /// value for DefForm and a 44-pixel bottom for NoBorderForm.
        /// </summary>
        public static readonly DependProperty ClientPaddingProperty = DependProperty.Register(
            "ClientPadding",
            typeof(Padding),
            new Padding(8, 34, 8, 0));

        private static Style _Current = null;
        public static Style Current
        {
            get
            {
                // The first read creates the instance and runs Init exactly once; later reads
                // return the cached object.
                if (_Current == null)
                {
                    _Current = new Style();
                    _Current.Init();
                }


                return _Current;
            }
            set
            {
                // Init runs on every assignment, so a new Style needs no setup beforehand.
                // Assigning null throws NullReferenceException at the Init call and leaves
                // _Current null, so the next read builds a fresh default instance.
                _Current = value;
                _Current.Init();
            }
        }

        /// <summary>
        /// Normal, focused and hovered backgrounds are all CmptBack, so only the text color and the
        /// bold font change on focus or hover. Like every SetStyleTo helper, it mutates the passed
        /// button and returns that same instance so it can be used inline.
        /// </summary>
        public static Controls.DrwButton SetStyleToButtonTabItemCommon(Controls.DrwButton btn)
        {
            btn.ForeColor = Style.Color_666D89;
            btn.BackColor = btn.FocusedBgColor =
                btn.MouseEnteredBgColor = Style.CmptBack;

            btn.FocusedFont =
                btn.MouseEnteredFont = Style.Font12Bold;
            btn.FocusedFrColor = btn.MouseEnteredFrColor = Style.Color_3379F3;
            return btn;
        }

        /// <summary>
        /// Only the focused and hovered background and font change; the normal back and fore colors
        /// stay as they were.
        /// </summary>
        public static Controls.DrwButton SetStyleToButtonMouseEnterFocusBg(Controls.DrwButton btn)
        {
            btn.FocusedBgColor = Style.Color_23325A;
            btn.MouseEnteredBgColor = Style.Color_32457A;
            btn.FocusedFont =
                btn.MouseEnteredFont = Style.Font12Bold;
            return btn;
        }

        /// <summary>
        /// Normal state is Color_666D89 text on Color_212639. Focus or hover switches to white bold
        /// text on Color_3379F3.
        /// </summary>
        public static Controls.DrwButton SetStyleToButtonTabH(Controls.DrwButton btn)
        {
            btn.Font = Style.Font12;
            btn.FocusedFont =
                btn.MouseEnteredFont = Style.Font12Bold;
            btn.ForeColor = Style.Color_666D89;
            btn.BackColor = Style.Color_212639;
            btn.FocusedFrColor = btn.MouseEnteredFrColor = Color.White;
            btn.FocusedBgColor =
                btn.MouseEnteredBgColor = Style.Color_3379F3;
            return btn;
        }

        /// <summary>
        /// Every background is Color.Empty, so focus shows only through the underline and the
        /// switch to Color_3379F3 text.
        /// </summary>
        public static Controls.DrwButton SetStyleToButtonTabHLikeLable(Controls.DrwButton btn)
        {
            btn.IsUnderLineFocused = true;
            btn.ForeColor = Style.Color_BBBFCF;
            btn.FocusedBgColor =
                btn.MouseEnteredBgColor = btn.BackColor = Color.Empty;
            btn.FocusedFrColor = btn.MouseEnteredFrColor = Style.Color_3379F3;
            return btn;
        }

        /// <summary>
        /// Border and normal text share Color_3379F3. Focus or hover changes only the text color,
        /// because all backgrounds are Color.Empty.
        /// </summary>
        public static Controls.DrwButton SetStyleToButtonTabNoBack(Controls.DrwButton btn)
        {
            btn.IsDrawBorder = true;
            btn.MouseEnteredBorderColor = btn.BorderColor = btn.ForeColor = Style.Color_3379F3;
            btn.FocusedFrColor = btn.MouseEnteredFrColor = ColorTranslator.FromHtml("#103BC8");
            btn.FocusedBgColor = btn.MouseEnteredBgColor = btn.BackColor = Color.Empty;
            return btn;
        }


        /// <summary>
        /// Puts the image at the bottom center and shows a CmptBack border. The FocusChanged
        /// handler hides that border while arg2 is true, so the focused look is the CmptBack fill
        /// with Color_3379F3 text.
        /// </summary>
        public static Controls.DrwButton SetStyleToButtonAsPosition(Controls.DrwButton btn)
        {
            btn.PicAlign = ContentAlignment.BottomCenter;
            btn.Font = Style.Font12;
            btn.MouseEnteredFont = Style.Font12Bold;
            btn.FocusedFont = Style.Font12Bold;
            btn.BackColor = Style.FrmBack;
            btn.ForeColor = Style.FrmTitleDescFore;
            btn.MouseEnteredBgColor = Color.Empty;
            btn.BorderColor = Style.CmptBack;
            btn.FocusedFrColor = Style.Color_3379F3;
            btn.MouseEnteredFrColor = Style.Color_3379F3;
            btn.FocusedBgColor = Style.CmptBack;
            btn.IsDrawBorder = true;
            // Each call adds another subscription. Because the handler only assigns IsDrawBorder
            // from arg2, a duplicate subscription leaves the same result.
            btn.FocusChanged += Btn_FocusChanged;
            return btn;
        }

        /// <summary>
        /// Static, so a single delegate serves every button styled by SetStyleToButtonAsPosition.
        /// </summary>
        private static void Btn_FocusChanged(Controls.DrwButton arg1, bool arg2)
        {
            arg1.IsDrawBorder = !arg2;
        }

        /// <summary>
        /// Lays buttons out from rightEnd toward the left, 26 pixels high at top, with a 10-pixel
        /// gap between them. The first argument is drawn rightmost.
        /// </summary>
        public static void DrawButtonsForMessage(Graphics g, int rightEnd, int top, params Controls.DrwButton[] btnsRightToLeft)
        {
            int space = 10, height = 26;
            // minusWid is the padding that makes the reference caption exactly 60 wide in Font12.
            // Each button then gets its own text width plus that padding.
            float minusWid = 60 - g.MeasureString("退出", Style.Font12).Width;
            Rectangle rect = new Rectangle(0, top, 0, height);
            foreach (var btn in btnsRightToLeft)
            {
                // Width is at least 60 and truncated to int. Example: if the reference caption
                // measures 24, minusWid is 36; a caption measuring 50 gives 86, so with rightEnd
                // 400 the button spans 314 to 400 and the next one ends at 304.
                int wid = (int)Math.Max(g.MeasureString(btn.Text, btn.Font).Width + minusWid, 60);
                rect.Width = wid;
                rightEnd -= wid;
                rect.X = rightEnd;
                btn.Draw(g, rect);
                rightEnd -= space;
            }
        }

        /// <summary>
        /// idx and it are ignored; the generic signature lets the method stand in for a per-row
        /// callback of any item type.
        /// </summary>
        public static void TableCustomSelectedRowBg<T>(int idx, T it, RectangleF rect, Graphics g)
        {
            DrawSelectedBg(rect, g);
        }
        /// <summary>
        /// Fills the row, then draws a 1-pixel Color_3379F3 outline inset by one pixel.
        /// </summary>
        public static void DrawSelectedBg(RectangleF rect, Graphics g)
        {
            using (Brush bg_brush = new SolidBrush(Style.Color_23325A)) //_selectColor
            using (Pen _borderPen = new Pen(Style.Color_3379F3, 1f))
            {
                g.FillRectangle(bg_brush, rect);
                // GDI+ DrawRectangle covers width+1 by height+1 pixels. Starting at +1 and
                // shrinking by 2 keeps the outline inside rect: a 100x30 row at 0,0 gets an
                // outline from 1,1 to 99,29.
                g.DrawRectangle(_borderPen, rect.X + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2);
            }
        }

        /// <summary>
        /// Hovered and selected rows share the Color_23325A fill; only the selected variant adds a
        /// border.
        /// </summary>
        public static void TableCustomMouseEnterRowBg<T>(int idx, T it, RectangleF rect, Graphics g)
        {
            using (Brush bg_brush = new SolidBrush(Style.Color_23325A))
            {
                g.FillRectangle(bg_brush, rect);
            }
        }
        public static void DrawTableCustomMouseEnterRowBg(RectangleF rect, Graphics g)
        {
            using (Brush bg_brush = new SolidBrush(Style.Color_23325A))
            {
                g.FillRectangle(bg_brush, rect);
            }
        }

        /// <summary>
        /// Draws only the outline with the shared PenBorderSelected, leaving whatever background is
        /// already painted.
        /// </summary>
        public static void TableCustomSelectedRowBgDrawRect<T>(int idx, T it, RectangleF rect, Graphics g)
        {
            g.DrawRectangle(Style.PenBorderSelected, rect.X + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2);
        }

        /// <summary>
        /// Draws only the inset outline, so the existing row background shows through.
        /// </summary>
        public static void DrawSelectedFrame(RectangleF rect, Graphics g)
        {
            using (Brush bg_brush = new SolidBrush(Style.Color_23325A)) //_selectColor
            using (Pen _borderPen = new Pen(Style.Color_3379F3, 1f))
            {
                g.DrawRectangle(_borderPen, rect.X + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2);
            }
        }
        /// <summary>
        /// Hover counterpart of the selected outline, using the shared PenBorderMouseEntered with
        /// the same one-pixel inset.
        /// </summary>
        public static void TableCustomMouseEnterRowBgDrawRect<T>(int idx, T it, RectangleF rect, Graphics g)
        {
            g.DrawRectangle(Style.PenBorderMouseEntered, rect.X + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2);
        }
        /// <summary>
        /// Gives every left-aligned column the shared 8-pixel left padding. A table with null
        /// Columns is left untouched.
        /// </summary>
        public static void TableSetCellPaddingIfFormatLeft<T>(Controls.DrwTable<T> table)
        {
            if (table.Columns == null)
                return;
            StringFormat sf = table.StringFormat;

            foreach (var col in table.Columns)
            {
                // A column's own StringFormat wins; otherwise the table's format decides.
                StringFormat sfCol = col.StringFormat ?? sf;
                // Columns with no format at either level, or with Center or Far alignment, are
                // skipped and keep their current padding settings.
                if(sfCol!=null&& sfCol.Alignment== StringAlignment.Near)
                {
                    col.IsCellPadding= true;
                    col.CellPadding = Style.TableCellPadding;
                }
            }
        }



        /// <summary>
        /// Builds a DrwRadio drawn as a rounded track with a round knob. Unchecked, the knob sits
        /// at the left in Color_9FA5BB; checked, it sits at the right in Color_3379F3.
        /// </summary>
        public static Controls.DrwRadio CreateRadioButton(System.Windows.Forms.Control control)
        {
            int elipes_margin = 4;
            Controls.DrwRadio rbtn = new Controls.DrwRadio(control);
            rbtn.CustomDrwBox = (o, g, rect) =>
            {
                Color clr = Style.Color_9FA5BB;
                var path = DrawUtil.DrawRoundRect(rect.X, rect.Y, rect.Width, rect.Height, 8);
                using (Pen p = new Pen(clr))
                {
                    g.DrawPath(p, path);
                }
                // Knob radius is half the height minus the 4-pixel margin: a 40x20 box gives r =
                // 6, a 12-pixel knob at x+4, y+4.
                int r = rect.Height / 2 - elipes_margin;
                rect.Offset(elipes_margin, elipes_margin);
                using (Brush br = new SolidBrush(clr))
                {
                    g.FillEllipse(br, new Rectangle(rect.Location, new Size(2 * r, 2 * r)));
                }
            };
            rbtn.CustomDrwCheckedBox = (o, g, rect) =>
            {
                Color clr = Style.Color_3379F3;
                var path = DrawUtil.DrawRoundRect(rect.X, rect.Y, rect.Width, rect.Height, 8);
                using (Pen p = new Pen(clr))
                {
                    g.DrawPath(p, path);
                }
                int r = rect.Height / 2 - elipes_margin;
                // Shifts the knob to the right end: for that 40x20 box the x offset is 40 - 12 - 4
                // = 24, so the knob spans x+24 to x+36 and leaves the same 4-pixel margin on the
                // right.
                rect.Offset(rect.Width - 2 * r - elipes_margin, elipes_margin);
                using (Brush br = new SolidBrush(clr))
                {
                    g.FillEllipse(br, new Rectangle(rect.Location, new Size(2 * r, 2 * r)));
                }
            };
            return rbtn;
        }

        //Style
        private readonly Dictionary<int, object> dicCache = new Dictionary<int, object>();

        /// <summary>
        /// Looks up the value stored for exactly sourceType, then falls back to the property's
        /// DefaultValue, then to default(TValue). It does not walk base types: after Init,
        /// BackColor for DefForm yields FrmBack, but a type with no entry gets the default even if
        /// its base class has one.
        /// </summary>
        public TValue GetValue<TValue>(DependProperty pty, Type sourceType)
        {
            object value;
            // The key combines the property's Hash with the type's hash by XOR; SetTypeValue
            // builds the same key, so both must keep this formula in step.
            if (dicCache.TryGetValue(pty.Hash ^ sourceType.GetHashCode(), out value))
            {
                // The cast throws InvalidCastException if TValue differs from the stored value's
                // type, for example asking for Font from a Color property.
                return (TValue)value;
            }

            if (pty.DefaultValue != null)
            {
                return (TValue)pty.DefaultValue;
            }

            return default(TValue);
        }

        /// <summary>
        /// The value's runtime type must equal ValueType exactly, and a null value throws
        /// NullReferenceException at GetType. The change is made on the shared static
        /// DependProperty, so it affects every Style instance.
        /// </summary>
        public void SetDefaultValue(DependProperty pty, object value)
        {
            if (value.GetType() != pty.ValueType)
                throw new Exception("参数类型不匹配");

            pty.DefaultValue = value;
        }

        public void SetTypeValue(DependProperty pty, Type sourceType, object value)
        {
            // Throws unless the property's ValueType can be assigned to the value's runtime type;
            // a Color value for a Color property passes. A null value throws
            // NullReferenceException here.
            if (!value.GetType().IsAssignableFrom(pty.ValueType))
                throw new Exception("参数类型不匹配");

            int tyCode = pty.Hash ^ sourceType.GetHashCode();
            // An existing entry is overwritten, so the last call for a given property and type
            // wins.
            if (dicCache.ContainsKey(tyCode))
            {
                dicCache[tyCode] = value;
                return;
            }

            dicCache.Add(tyCode, value);
        }

        /// <summary>
        /// Order matters only where two methods store the same property and type, since a later
        /// SetTypeValue overwrites an earlier one. Subclasses can override the protected virtual
        /// steps; InitControlForm and InitCommon are private and always run.
        /// </summary>
        public virtual void Init()
        {
            InitControlForm();
            InitTextBox();
            InitLable();
            InitButtonRadioCheck();
            InitDrwTable();
            InitCommon();
        }
        private void InitCommon()
        {
        }

        private void InitControlForm()
        {

            // The Control entry covers only lookups made with typeof(Control) itself, because
            // GetValue matches the exact type.
            var type = typeof(System.Windows.Forms.Control);

            SetTypeValue(BackColorProperty, type, Style.CmptBack);

            type = typeof(DefForm);

            SetTypeValue(BackColorProperty, type, Style.FrmBack);
            SetTypeValue(ClientPaddingProperty, type, new Padding(8, 34, 8, 0));

            type = typeof(NoBorderForm);
            // NoBorderForm keeps a 44-pixel bottom band, whereas DefForm's client area reaches the
            // bottom edge.
            SetTypeValue(ClientPaddingProperty, type, new Padding(8, 34, 8, 44));
            SetTypeValue(BackColorProperty, type, Style.FrmBack);
        }

        protected virtual void InitTextBox()
        {

            var type = typeof(Controls.DefTextBox);

            SetTypeValue(BackColorProperty, type, Style.CmptBack);
        }


        protected virtual void InitLable()
        {

            var type = typeof(Controls.DrwLabel);

            SetTypeValue(ForeColorProperty, type, Style.Color_BBBFCF);
        }

        protected virtual void InitButtonRadioCheck()
        {
            Color ui_3158CC = ColorTranslator.FromHtml("#103BC8");
            var type = typeof(Controls.DrwButton);

            SetTypeValue(BackColorProperty, type, Style.Color_3379F3);

            SetTypeValue(BackColorProperty, type, Style.Color_3379F3);
            SetTypeValue(MouseEnteredBgColorProperty, type, Style.Color_5D97FC);

            type = typeof(Controls.DrwRadio);
            // Radio and check boxes share one hover color, while DrwButton hovers with
            // Color_5D97FC.
            SetTypeValue(MouseEnteredBgColorProperty, type, ui_3158CC);

            type = typeof(Controls.DrwCheckBox);
            SetTypeValue(MouseEnteredBgColorProperty, type, ui_3158CC);
        }

        private void InitDrwTable()
        {

        }
    }
}
