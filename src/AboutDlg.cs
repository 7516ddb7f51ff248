/*
 * Shows the program's name, taken from the executing assembly's name, and its version on an orange
 * window. Its single menu item sets DialogResult to OK, which closes the box when it is shown
 * modally. Load fills the name first, then calls Localize, which writes the localized version
 * label, menu text and title and can run again to relabel.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
namespace SmartMilleBornes
{
	/// <summary>
	/// About box: the program's name and version, read from the executing assembly.
	/// </summary>
	public class AboutDlg : System.Windows.Forms.Form, ILocalized
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.Label lName;
		private System.Windows.Forms.Label lVersion;

		public AboutDlg()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.lName = new System.Windows.Forms.Label();
			this.lVersion = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miOK);
			// 
			// miOK
			// 
			this.miOK.Text = "OK";
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// lName
			// 
			this.lName.Font = new System.Drawing.Font("Nina", 14F, System.Drawing.FontStyle.Bold);
			this.lName.ForeColor = System.Drawing.Color.White;
			this.lName.Location = new System.Drawing.Point(8, 80);
			this.lName.Name = "lName";
			this.lName.Size = new System.Drawing.Size(224, 30);
			this.lName.Text = "Name";
			this.lName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lVersion
			// 
			this.lVersion.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lVersion.ForeColor = System.Drawing.Color.White;
			this.lVersion.Location = new System.Drawing.Point(8, 120);
			this.lVersion.Name = "lVersion";
			this.lVersion.Size = new System.Drawing.Size(224, 22);
			this.lVersion.Text = "Version";
			this.lVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// AboutDlg
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Orange;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.lName);
			this.Controls.Add(this.lVersion);
			this.Menu = this.mainMenu1;
			this.Name = "AboutDlg";
			this.Text = "AboutDlg";
			this.Load += new System.EventHandler(this.AboutDlg_Load);
			this.ResumeLayout(false);
		}

		private void miOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void AboutDlg_Load(object sender, System.EventArgs e)
		{
			lName.Text = Assembly.GetExecutingAssembly().GetName().Name;
			Localize();
		}

		#region ILocalized Membres

		public void Localize()
		{
			lVersion.Text = Locale.Current.GetString("LABEL_ABOUT_VERSION") + " " +
				Assembly.GetExecutingAssembly().GetName().Version;

			miOK.Text = Locale.Current.GetString("MENU_ABOUT_OK");

			Text = Locale.Current.GetString("TITLE_ABOUT");
		}

		#endregion
	}
}
