using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALMEZA.Control.Pagination;
using Xunit;

namespace UI.Tests
{
    public class PaginationTests
    {
        private static void Click(Control button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        private static string Names(Pagination p)
        {
            return string.Join(",", p.Controls.Cast<Control>().Select(c => c.Text));
        }

        [Fact]
        public void JumpingToLastPageMovesTheEllipsisAndPreviousStepsBack()
        {
            var pagination = new Pagination { LastPage = 20 };
            Assert.Equal("<,1,2,3,4,5,6,...,20,>", Names(pagination));
            int changed = 0;
            pagination.PageChanged += page => changed = page;

            Click(pagination.Controls.Find("Page20", false)[0]);
            Assert.Equal(20, pagination.CurrentPage);
            Assert.Equal("<,1,...,15,16,17,18,19,20,>", Names(pagination));

            Click(pagination.Controls.Find("Previous", false)[0]);
            Assert.Equal(19, changed);
            Assert.Equal(19, pagination.CurrentPage);
        }
    }
}
