/*
 * A borderless, centred splash form that plays the welcome GIF as its background. RunAnimation
 * shows it modally on the calling thread, and a CancellationToken closes it with Cancel.
 */
using VTradePro.App_Code.Resources;

namespace VTradePro.FrmCommon;

public class FrmLoading : System.Windows.Forms.Form
{

	private System.ComponentModel.IContainer components;
	public FrmLoading()
	{

		InitializeComponent();

		// The GIF is drawn as the background; OnPaint only advances its frame.
		SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
		Size = new System.Drawing.Size(692, 389);
		StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

		Icon = System.Drawing.Icon.FromHandle(ProRes.icon_32_app.GetHicon());
		BackgroundImage = ProRes.gif_welcome;

		Load += FrmLoading_Load;
	}

	private void FrmLoading_Load(object sender, System.EventArgs e)
	{
		// Setting DialogResult closes a form shown with ShowDialog; Invoke moves the assignment
		// onto the form's thread when needed.
		if (InvokeRequired) { Invoke(new System.Action(() => { DialogResult = System.Windows.Forms.DialogResult.OK; })); } else { DialogResult = System.Windows.Forms.DialogResult.OK; }
		Invalidate();
	}

	protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
	{
		System.Drawing.ImageAnimator.UpdateFrames(this.BackgroundImage);
	}

	private void AnimateImage()
	{
		var _gifFrame = 0;
		System.Drawing.ImageAnimator.Animate(this.BackgroundImage,
		new System.EventHandler((object obj, System.EventArgs e) =>
		{
			// On the 58th frame-change callback the dialog closes with OK.
			if (++_gifFrame > 57)
			{
				if (InvokeRequired) { Invoke(new System.Action(() => { DialogResult = System.Windows.Forms.DialogResult.OK; })); } else { DialogResult = System.Windows.Forms.DialogResult.OK; }
			}
			Invalidate();
		}));
	}

	public static void RunAnimation(System.Threading.CancellationToken cancellation)
	{
		var frm = new FrmLoading();
		// The callback closes the dialog with Cancel. A token that is already cancelled runs it at
		// once, and the check below then skips ShowDialog.
		cancellation.Register(() =>
		{
			frm.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		});

		if (cancellation.IsCancellationRequested) { return; }
		frm.ShowDialog();
	}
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLoading));
		SuspendLayout();
		// Loading
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
		ClientSize = new System.Drawing.Size(692, 389);
		DoubleBuffered = true;
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		Name = "Loading";
		Text = "Loading";
		ResumeLayout(false);
	}
}
