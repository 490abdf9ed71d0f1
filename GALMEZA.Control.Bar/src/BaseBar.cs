/*
 * Builds a bar of sixteen labelled decimal displays on one host control and keeps a BarModel
 * beside them, holding one TipModel under each display key. The constructor adds every display
 * first and then mirrors each key into the model at zero, so both collections start with the same
 * keys. Values flow through the string indexer: a write updates the model and then the display,
 * and a read comes back only from the model. Add and Remove keep the two collections in step,
 * while a derived bar such as StockBarSim supplies Title, may restyle an entry and draws entries
 * by key lookup.
 */
using GALMEZA.Control.ValueDisplay;
using GALMEZA.UI.Core;
using GALMEZA.UI.ViewModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static GALMEZA.UI.Core.Style;
using static GALMEZA.Control.ValueDisplay.DecimalDisplay;

namespace GALMEZA.Control.Bar
{
    /// <summary>
    /// 指引条基类
    /// </summary>
    public abstract class BaseBar : AModule
    {
        /// <summary>
        /// 每一项提示的容器
        /// </summary>
        public Dictionary<string, DecimalDisplay> displays { get; set; }

        /// <summary>
        /// Holds one TipModel per display key, so the indexer can read and write both collections
        /// under the same key.
        /// </summary>
        protected BarModel DataSource;

        /// <summary>
        /// Each concrete bar provides its caption here; StockBarSim returns a constant from its
        /// getter, so the caption never depends on the displays or on the model values.
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// An auto-property with no initializer in this class, so it stays null until something
        /// assigns an image to it.
        /// </summary>
        public Image expanImage { get; set; }
        /// <summary>
        /// 索引器访问显示控件值，一个快捷的数据绑定通道
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public decimal this[string index]
        {
            // Every key created by the constructor or by Add gets a TipModel with value
            // decimal.Zero, so reading a key that has never been written through the indexer gives
            // 0. A value pushed straight into a display's Data does not show up here.
            get
            {
                // Reads the model value, not the display, so the value seen here is whatever was
                // last assigned through the indexer.
                return DataSource[index].Value;
            }
            // Writing through the indexer is what keeps the two copies equal: for example,
            // bar["交易笔数"] = 12 stores 12 in the model entry and in the display, and a later read
            // returns that 12 from the model.
            set
            {
                // Writes the model first and then the display; an unknown key fails on the model
                // lookup before any display changes.
                DataSource[index].Value = value;
                // The display is updated after the model, so when the set completes the value the
                // getter returns and the value handed to the display are the same number.
                this.displays[index].Data = value;
            }
        }

        /// <summary>
        /// The control passed in goes both to the base module and to every DecimalDisplay built
        /// below, so all sixteen default entries are tied to the same host control. The base
        /// constructor runs before this body, and a derived constructor body runs after it.
        /// </summary>
        public BaseBar(System.Windows.Forms.Control control) : base(control)
        {
            // Both collections are created here, before the entries below, so subclass
            // constructors can rely on every default key existing.
            displays = new Dictionary<string, DecimalDisplay>();
            // The model starts empty here and stays empty until the loop at the end of this
            // constructor, so nothing should read through the indexer until construction has
            // finished.
            DataSource = new BarModel();

            #region 初始化提示显示框的属性内容
            // The first two entries use angle 3, the inverted rectangle board and the larger bold
            // value font, which sets them apart from the smaller rectangle entries further down.
            this.displays.Add("今日盈亏", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "今日盈亏",
                                                                                    control: control,
                                                                                    isChangeColor: true,
                                                                                    distance: 3,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.VERTICAL,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font18Bold));
            // Built with the same arguments as the first entry apart from the key and note, so
            // both show a two-decimal value, change colour, and use the vertical layout with the
            // larger bold value font.
            this.displays.Add("风控状态", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "风控状态",
                                                                                    control: control,
                                                                                    isChangeColor: true,
                                                                                    distance: 3,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.VERTICAL,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font18Bold));
            // Shown as a percentage, unlike the plain decimals above it.
            this.displays.Add("今日胜率", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "今日胜率",
                                                                                    control: control,
                                                                                    isChangeColor: true,
                                                                                    distance: 3,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.RADIO,
                                                                                    direction: DisplayDirection.VERTICAL,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font18Bold));
            // From here on the entries use the plain rectangle board; the boxes that keep
            // isFlodLine true differ from the rest only in that flag.
            this.displays.Add("本周盈亏", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "本周盈亏",
                                                                                    control: control,
                                                                                    isChangeColor: true,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // StockBarSim removes this display and adds a vertical one under the same key after
            // this constructor has finished. Because only the dictionary entry is replaced, the
            // TipModel made for this key by the loop below stays in place and the indexer keeps
            // working for it.
            this.displays.Add("持仓市值", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "持仓市值",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // This entry and the five after it that share distance 66 differ only in key and note:
            // no colour change, two decimals, horizontal layout and Font14 for both note and
            // value.
            this.displays.Add("可用资金", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "可用资金",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Same settings as the entry before it; the values of the displays are all
            // independent, and nothing here derives one amount from another.
            this.displays.Add("冻结资金", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "冻结资金",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Each key is used three times: as the dictionary key, as the note text and, through
            // the loop below, as the TipModel title, so renaming one of them alone breaks the
            // lookups that use the others.
            this.displays.Add("总资金", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "总资金",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Derived bars look this key up directly when drawing, so it must keep this exact
            // spelling for StockBarSim's Draw to find it.
            this.displays.Add("购买力", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "购买力",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // The last of the distance 66 group before the entries that use 80; the distance is
            // the only argument that sets this one apart from the next entry apart from its key.
            this.displays.Add("爆仓额", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "爆仓额",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Uses distance 80 instead of 66, as do the next entry, the risk rate and the final
            // entry; the other horizontal entries keep 66.
            this.displays.Add("今日交易额", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "今日交易额",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 80,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Zero decimal places because this is a count of trades, not an amount.
            this.displays.Add("交易笔数", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "交易笔数",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 80,
                                                                                    digit: 0,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Returns to distance 66 and no colour change, matching the funds entries above
            // despite coming after the two distance 80 entries.
            this.displays.Add("多头市值", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "多头市值",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Built with the same arguments as the entry before it apart from the key and note, so
            // the two sit as a matching pair.
            this.displays.Add("空头市值", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "空头市值",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 66,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            // Another percentage entry, like the win rate.
            this.displays.Add("风险率", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "风险率",
                                                                                    control: control,
                                                                                    isChangeColor: true,
                                                                                    distance: 80,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.RADIO,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            //V1.0.0.2 新增显示项风险率红绿白小数
            
            //v1.0.0.3增加显示项顶部回落红绿白小数
            this.displays.Add("顶部回落", new DecimalDisplay(value: decimal.Zero,
                                                                                    note: "顶部回落",
                                                                                    control: control,
                                                                                    isChangeColor: false,
                                                                                    distance: 80,
                                                                                    digit: 2,
                                                                                    valueType: DisplayValueType.NORMAL,
                                                                                    direction: DisplayDirection.HORIZON,
                                                                                    noteFont: Font14,
                                                                                    valueFont: Font14));
            #endregion

            //将数据源和显示的内容关联起来 
            foreach (var key in displays.Keys)
            {
                // Runs after every display entry has been added, so each display key gets a
                // matching model entry starting at zero. A display added later through Add gets its
                // model entry there.
                this.DataSource.Add(new TipModel(title: key, value: decimal.Zero));
            }
        }
        /// <summary>
        /// 往指引条中添加新的显示项
        /// </summary>
        /// <param name="tipTitle">提示标题</param>
        /// <param name="display">显示实例类型</param>
        public virtual void Add(string tipTitle, DecimalDisplay display)
        {
            // Rejects duplicate titles with an explicit message rather than relying on the
            // dictionary's own exception.
            if (displays.ContainsKey(tipTitle)) throw new System.Exception($"已经包含该项{tipTitle}");
            // The display dictionary and the data source both get an entry under the same key.
            this.displays.Add(tipTitle, display);
            // The new model entry always starts at decimal.Zero, whatever value the passed display
            // was built with. If a display was constructed with value 5, the indexer still reads 0
            // until a value is written through it. A null tipTitle makes the ContainsKey check
            // throw ArgumentNullException before either collection changes.
            this.DataSource.Add(new TipModel(title: tipTitle, value: decimal.Zero));
        }
        /// <summary>
        /// 从指引条中删除显示项
        /// </summary>
        /// <param name="tipTitle">提示标题</param>
        public virtual bool Remove(string tipTitle)
        {
            // The data source is touched only if the display removal succeeds. When it is, a
            // failing data source removal still leaves the display gone while false is returned.
            if (this.displays.Remove(tipTitle) && this.DataSource.Remove(tipTitle))
            {
                // Reached only when the display dictionary held the key and the model removal also
                // reports success. After this, any Draw that looks the key up in displays, as
                // StockBarSim's Draw does for its fixed keys, throws KeyNotFoundException.
                return true;
            }
            // Reached for an unknown key, where displays.Remove returns false and the && skips the
            // model removal entirely, or when the model removal itself returns false. For example,
            // Remove("x") on a bar without that key leaves both collections unchanged and returns
            // false. A null tipTitle throws from Dictionary.Remove instead of returning.
            return false;
        }
    }
}
