/*
 * Builds GraphicsPath outlines for rounded rectangles, with all corners or a chosen set rounded,
 * and computes the top that centres an item vertically in a span. The paths run clockwise from the
 * top-left corner, and the caller owns and disposes them.
 */
using System;
using System.Drawing.Drawing2D;

namespace GALMEZA.UI.Core
{
    public class DrawUtil
    {
        public static GraphicsPath DrawRoundRect(float x, float y, float width, float height, float radis)
        {
            // Each corner arc spans a square of side 2*radis. For x=0, y=0, width=100, height=40
            // and radis=5, the top-right arc sits at (90,0) with side 10. A shape narrower or
            // shorter than that, or a non-positive radius, gives null.
            float r = 2 * radis;
            if (width < r || height < r || r <= 0f)
            {
                return null;
            }
            GraphicsPath graphicsPath = new GraphicsPath(System.Drawing.Drawing2D.FillMode.Alternate);
            float right = x + width;
            float bottom = y + height;
            // Arcs run 90 degrees each, clockwise from 180. The path joins each arc's end to the
            // next arc's start with a straight line, and these lines form the sides.
            graphicsPath.AddArc(x, y, r, r, 180, 90);
            graphicsPath.AddArc(right - r, y, r, r, 270, 90);
            graphicsPath.AddArc(right - r, bottom - r, r, r, 0, 90);
            graphicsPath.AddArc(x, bottom - r, r, r, 90, 90);
            graphicsPath.CloseFigure();

            return graphicsPath;
        }

        /// <summary>
        /// Flags in clockwise order; Top combines both top corners and All is all four.
        /// </summary>
        [Flags]
        //顺时钟排列
        public enum RoundPos
        {
            Null = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomRight = 4,
            BottomLeft = 8,
            Top = TopLeft | TopRight,
            All = 15,
        }

        /// <summary>
        /// 绘制圆角矩形
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="radis"></param>
        /// <param name="pos">圆角位置</param>
        /// <returns></returns>
        public static GraphicsPath DrawRoundRect(float x, float y, float width, float height, float radis, RoundPos pos)
        {
            float r = 2 * radis;
            if (width < r || height < r )
            {
                return null;
            }
            GraphicsPath graphicsPath = new GraphicsPath();
            float right = x + width;
            float bottom = y + height;
            if((pos & RoundPos.TopLeft) != 0)
            {
                graphicsPath.AddArc(x, y, r, r, 180, 90);
            }
            else
            {
                // A square corner adds a zero-length line at the corner point, so the outline
                // passes through that exact corner instead of curving.
                graphicsPath.AddLine(x, y, x, y);
            }

            if ((pos & RoundPos.TopRight) != 0 )
            {
                graphicsPath.AddArc(right - r, y, r, r, 270, 90);
            }
            else
            {
                graphicsPath.AddLine(right, y, right, y);
            }

            if ((pos & RoundPos.BottomRight) != 0)
            {
                graphicsPath.AddArc(right - r, bottom - r, r, r, 0, 90);
            }
            else
            {
                graphicsPath.AddLine(right, bottom, right, bottom);
            }

            if ((pos & RoundPos.BottomLeft) != 0 )
            {
                graphicsPath.AddArc(x, bottom - r, r, r, 90, 90);
            }
            else
            {
                graphicsPath.AddLine(x, bottom, x, bottom);
            }

            graphicsPath.CloseFigure();

            return graphicsPath;
        }

        /// <summary>
        /// 在指定区域中垂直居中绘制
        /// </summary>
        /// <param name="top"></param>
        /// <param name="bottom"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static int DrawMidY(int top, int bottom, int height)
        {
            // Integer division rounds toward zero. top=10, bottom=50, height=20 gives 10+(40-20)/2
            // = 20, and a height taller than the span gives a value above top.
            int i = (bottom - top - height) / 2;
            return top + i;
        }
    }
}
