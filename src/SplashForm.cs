using System;
using System.Drawing;
using System.Windows.Forms;
namespace SmartMilleBornes
{
	/// <summary>
	/// Start-up screen: the title on a coloured background. Main runs it on its own thread,
	/// MainForm closes it through KillMe. Not localized, as it shows before the locale loads.
	/// </summary>
	public class SplashForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lTitle;

		public SplashForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lTitle
			// 
			this.lTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lTitle.Font = new System.Drawing.Font("Nina", 22F, System.Drawing.FontStyle.Bold);
			this.lTitle.ForeColor = System.Drawing.Color.White;
			this.lTitle.Name = "lTitle";
			this.lTitle.Text = "Mille Bornes";
			this.lTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// SplashForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Orange;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.lTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Mille Bornes";
			this.ResumeLayout(false);
		}

		public void KillMe(object sender, EventArgs e)
		{
			Close();
		}
	}
}
