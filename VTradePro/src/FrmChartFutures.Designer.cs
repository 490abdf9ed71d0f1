namespace VTradePro
{
    partial class FrmChartFutures
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chtMain = new GALMEZA.Control.Charts.CandleSticks.CandleSticksChart();
            this.SuspendLayout();
            // 
            // chtMain
            // 
            this.chtMain.Location = new System.Drawing.Point(3, 55);
            this.chtMain.Name = "chtMain";
            this.chtMain.Size = new System.Drawing.Size(1572, 1086);
            this.chtMain.TabIndex = 0;
            // 
            // FrmChartFutures
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(751, 558);
            this.Controls.Add(this.chtMain);
            this.MinimumSize = new System.Drawing.Size(749, 530);
            this.Name = "FrmChart";
            this.Text = "K线";
            this.ResumeLayout(false);
        }

        private GALMEZA.Control.Charts.CandleSticks.CandleSticksChart chtMain;
    }
}
