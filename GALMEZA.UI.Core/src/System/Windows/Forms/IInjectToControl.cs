/*
 * Attach and detach pair; DrwTabControl detaches the old page before attaching the new one.
 */
namespace System.Windows.Forms
{
    public interface IInjectToControl
    {
        void InjectEventToControl(Control control);
        void RemoveEventFromControl(Control control);
    }
}
