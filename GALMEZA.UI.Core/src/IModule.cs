/*
 * Contract for objects that paint themselves into a given rectangle.
 */
using System.Drawing;

namespace GALMEZA.UI.Core
{
    public interface IModule
    {
        void Draw(Graphics g, Rectangle rect);
    }
}
