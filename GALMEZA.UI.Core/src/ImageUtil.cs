/*
 * Produces new bitmaps whose pixels outside an ellipse or rounded rectangle stay transparent, and
 * loads image files into detached copies. Each shape method fills a GraphicsPath with a
 * TextureBrush of the source image. The brush tiles the image at its own size from the bitmap's
 * origin, so the source is cropped or repeated rather than scaled to width and height. The caller
 * owns the returned bitmaps.
 */
using GALMEZA.Common.Logs;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace GALMEZA.UI.Core
{
    public class ImageUtil
    {
        /// <summary>
        /// Used as bit flags: values combine with | to pick several rounded corners.
        /// </summary>
        public enum RoundPos
        {
            TopLeft = 1,
            TopRight = 2,
            BottomRight = 4,
            BottomLeft = 8,
        }

        public static Bitmap GetEllipse(Image img)
        {
            return GetEllipse(img, img.Width, img.Height);
        }
        /// <summary>
        /// 返回椭圆形状的图像
        /// </summary>
        public static Bitmap GetEllipse(Image img, int width, int height)
        {
            // A new Bitmap starts fully transparent, so everything the path leaves unfilled stays
            // see-through.
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphix = Graphics.FromImage(bitmap))
            {

                // High-quality smoothing anti-aliases the shape's edge.
                graphix.SmoothingMode = SmoothingMode.HighQuality;

                // Path
                using (GraphicsPath gpath = new GraphicsPath(FillMode.Alternate))
                {
                    gpath.AddEllipse(0, 0, width, height);

                    // Draw
                    graphix.FillPath(new TextureBrush(img), gpath);
                }

                graphix.SmoothingMode = SmoothingMode.Default;
            }

            return bitmap;
        }

        /// <summary>
        /// 绘制圆角矩形
        /// </summary>
        /// <param name="img"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="radis"></param>
        /// <returns></returns>
        public static Bitmap GetRoundRect(Image img, int width, int height, float radis)
        {
            // Arcs span squares of side 2*radis. Width 100, height 60 and radis 10 give arcs at
            // (1,1), (80,1), (80,40) and (1,40), each 20 wide. Sizes smaller than 2*radis return
            // null.
            float r = 2 * radis;
            if (width < r || height < r)
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphix = Graphics.FromImage(bitmap))
            {

                graphix.SmoothingMode = SmoothingMode.HighQuality;

                // Path
                using (GraphicsPath gpath = new GraphicsPath(FillMode.Alternate))
                {
                    // The left and top arcs start at 1, while the right and bottom arcs reach the
                    // bitmap edge.
                    gpath.AddArc(1f, 1f, r, r, 180, 90);
                    gpath.AddArc(width - r, 1f, r, r, 270, 90);
                    gpath.AddArc(width - r, height - r, r, r, 0, 90);
                    gpath.AddArc(1, height - r, r, r, 90, 90);
                    gpath.CloseFigure();
                    // Draw
                    graphix.FillPath(new TextureBrush(img), gpath);
                }
                graphix.SmoothingMode = SmoothingMode.Default;
            }

            return bitmap;
        }

        public static Bitmap GetRoundRect(Image img, int width, int height, float radis, RoundPos pos)
        {
            float r = 2 * radis;
            if (width < r || height < r)
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphix = Graphics.FromImage(bitmap))
            {

                graphix.SmoothingMode = SmoothingMode.HighQuality;

                // Path
                using (GraphicsPath gpath = new GraphicsPath(FillMode.Alternate))
                {
                    if ((pos & RoundPos.TopLeft) != 0)
                    {
                        gpath.AddArc(0, 0 ,r, r, 180, 90);
                    }
                    else
                    {
                        // A square corner becomes a zero-length line at or one pixel outside the
                        // corner point, so the outline runs to that corner rather than curving.
                        gpath.AddLine(-1, -1, -1, -1);
                    }

                    if ((pos & RoundPos.TopRight) != 0)
                    {
                        gpath.AddArc(width - r, -1, r, r, 270, 90);
                    }
                    else
                    {
                        gpath.AddLine(width, 0, width, 0);
                    }

                    if ((pos & RoundPos.BottomRight) != 0)
                    {
                        gpath.AddArc(width - r, height - r, r, r, 0, 90);
                    }
                    else
                    {
                        gpath.AddLine(width, height, width, height);
                    }

                    if((pos & RoundPos.BottomLeft) != 0)
                    {
                        gpath.AddArc(0, height - r, r, r, 90, 90);
                    }
                    else
                    {
                        gpath.AddLine(-1, height, -1, height);
                    }

                    gpath.CloseFigure();
                    // Draw
                    graphix.FillPath(new TextureBrush(img), gpath);
                }
                graphix.SmoothingMode = SmoothingMode.Default;
            }

            return bitmap;
        }

        /// <summary>
        /// 从文件中读取图片
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defImg">读取失败后的默认返回图片</param>
        /// <returns></returns>
        public static Bitmap ReadImageFile(string path, Bitmap defImg = null)
        {
            try
            {
                Bitmap copy;
                // Image.FromFile keeps the file open while the image lives. Copying into a new
                // Bitmap and disposing the original releases the file and leaves a copy with no
                // tie to it.
                using (Image img = Image.FromFile(path))
                {
                    copy = new Bitmap(img);
                }
                return copy;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or an unreadable format, is logged and
                // defImg is returned, which is null unless given.
                Logger.Singleton.Error("图片文件读取错误！", ex);
                return defImg;
            }
        }
    }
}
