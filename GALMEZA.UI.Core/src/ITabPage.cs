/*
 * Tab page contract: paints into the page area and attaches or detaches host-control handlers.
 */
using System.Windows.Forms;

namespace GALMEZA.UI.Core
{
    public interface ITabPage : IModule ,IInjectToControl
    {
    }
}
