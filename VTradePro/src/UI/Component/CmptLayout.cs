/*
 * Shows one saved layout as a card: a snapshot image under a bordered button, plus a delete link.
 * The snapshot path is built from Layout.SavePath, Name and "_Layout.jpg". The first Draw tries to
 * load the file once. Snap captures the primary screen, shrinks it to 135x90, writes it to the
 * same path and keeps it as the cached image. Delete calls Layout.DeleteLayout and then raises the
 * Delete event.
 */
using GALMEZA.Common.Logs;
using GALMEZA.UI.Core;
using GALMEZA.UI.Core.Controls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using VTradePro.App_Code.Resources;
using VTradePro.Global;

namespace VTradePro.UI.Component
{
    internal class CmptLayout : AModule
    {
        public string Text
        {
            get
            {
                return btnImage.Text;
            }
            set
            {
                btnImage.Text = value;
            }
        }

        private DrwButton btnImage;
        private DrwButton btnModify;
        private DrwButton btnDel;

        private int imgWidth = 135;
        private int imgHeight = 90;
        /// <summary>
        /// This flag is set after the first load attempt whether or not the file existed, so a
        /// missing file is checked only once. Snap also sets it.
        /// </summary>
        private bool HadLoadSnap = false;
        private Image SnapImage;
        /// <summary>
        /// Name starts as null and forms part of the snapshot path, so it has to be set before the
        /// first Draw fixes which file was tried.
        /// </summary>
        public string Name;

        public event EventHandler Delete;

        public CmptLayout(Control control) : base(control)
        {
            Name = null;
            BackColor = Style.BackColorProperty.GetValue<Color>(null);
            btnImage = new DrwButton(Control);
            btnImage.MouseEnteredBgColor = btnImage.FocusedBgColor = btnImage.BackColor = Color.FromArgb(251, 251, 251);
            // Both the normal and the hover background are replaced by a single border outline.
            btnImage.CustomEnterBg = btnImage.CustomBg = (btn, g, rect, color) => g.DrawRectangle(Style.PenBorderSelected, rect);

            btnModify = new DrwButton(Control);
            btnModify.Text = "重命名";
            btnModify.Icon = ProRes.icon_32_modify;

            btnDel = new DrwButton(Control);
            btnDel.TextFormat = global::UI.Style.Common.StringFormats.MiddleLeft;
            Style.SetStyleToButtonTabHLikeLable(btnDel);
            btnDel.ForeColor = btnDel.MouseEnteredFrColor;
            btnDel.Text = "删除";
            btnDel.Click += BtnDel_Click;
        }

        public override void Draw(Graphics g, Rectangle rect)
        {
            this.ClientRectangle = rect;

            using (SolidBrush sb = new SolidBrush(BackColor))
            {
                g.FillRectangle(sb, rect);
            }
            var ImgPath = Layout.SavePath + Name + "_Layout.jpg";
            if (!HadLoadSnap)
            {
                if (File.Exists(ImgPath))
                {
                    SnapImage = new Bitmap(ImgPath);
                }
                HadLoadSnap = true;
            }

            // The image area is fixed at 84,41 with a size of 160x160, whatever rect is passed in.
            // A 135x90 snapshot is stretched to fill it.
            var drawImgRect = new Rectangle(84, 41, 160, 160);
            if ((HadLoadSnap) && (SnapImage != null))
            {
                g.DrawImage(SnapImage, drawImgRect);
            }

            //文字区
            btnImage.Draw(g, drawImgRect);
            btnDel.Draw(g, new Rectangle(220, 209, 30, 16));
        }

        public void Snap()
        {
            try
            {
                if ((HadLoadSnap) && (SnapImage != null))
                {
                    SnapImage.Dispose();
                    SnapImage = null;
                }
                // The whole primary screen is captured at full resolution before scaling.
                int width_ = Screen.PrimaryScreen.Bounds.Width, height_ = Screen.PrimaryScreen.Bounds.Height;
                Bitmap imageOrg = new Bitmap(width_, height_);
                using (Graphics graphicsCopy = Graphics.FromImage(imageOrg))
                {
                    graphicsCopy.CopyFromScreen(0, 0, 0, 0, new Size(width_, height_));
                }
                Bitmap output = new Bitmap(imgWidth, imgHeight);
                Graphics g = Graphics.FromImage(output);
                g.Clear(System.Drawing.Color.Transparent);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                // The full capture is scaled into 135x90 with bicubic interpolation.
                g.DrawImage(imageOrg, new Rectangle(0, 0, imgWidth, imgHeight), 0, 0, imageOrg.Width, imageOrg.Height, GraphicsUnit.Pixel);

                g.Dispose();
                string fileName = Layout.SavePath + Name + "_Layout.jpg";
                output.Save(fileName);
                // The new bitmap replaces the cached image, so the next Draw shows it without
                // reading the file again.
                SnapImage = output;
                HadLoadSnap = true;
                Invalidate(ClientRectangle);
            }
            catch (Exception e)
            {
                Logger.Singleton.Error("截图失败", e);
            }
        }

        /// <summary>
        /// Deletes through Layout, notifies listeners with null event args, and requests a repaint.
        /// </summary>
        private void BtnDel_Click(object sender, EventArgs e)
        {
            Layout.DeleteLayout();
            Delete?.Invoke(this, null);
            Invalidate(ClientRectangle);
        }

        private void SendResult(object arg1, object arg2)
        {
            return;
        }
    }
}
