/*
 * Holds one selectable option: an index and display text, with the image flag switched on by the
 * constructor.
 */
namespace GALMEZA.UI.Core
{
    public class Select
    {

        public int SelectIndex;
        public string SelectText;
        public bool isShowImage { get; set; }

        public Select(int selectIndex, string selectText)
        {
            this.isShowImage = true;
            this.SelectIndex = selectIndex;
            this.SelectText = selectText;
        }
    }
}
