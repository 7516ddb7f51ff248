/*
 * Shows how many games the human, the computer and nobody have won, with percentages, and lets the
 * user reset those counts. The counts live under Software\SmartMilleBornes in the current user's
 * registry. On load, Localize sets every caption from Locale.Current, then LoadStatistics reads
 * the counts and fills the value labels. Clearing writes zeros to the three values and reloads, so
 * the labels show zero straight away.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Win32;
namespace SmartMilleBornes
{
	/// <summary>
	/// Description résumée de Statistics.
	/// </summary>
	public class StatisticsDlg : System.Windows.Forms.Form, ILocalized
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		/// <summary>
		/// The four value labels (lOverall, lNobodyWins, lCompWins, lHumanWins) are filled only by
		/// LoadStatistics; their designer text is replaced on load.
		/// </summary>
		private System.Windows.Forms.Label lOverall;
		private System.Windows.Forms.Label lNobodyWins;
		private System.Windows.Forms.Label lCompWins;
		private System.Windows.Forms.Label lHumanWins;
		private System.Windows.Forms.Label lOverallLabel;
		private System.Windows.Forms.Label lHumanWinsLabel;
		private System.Windows.Forms.Label lCompWinsLabel;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.MenuItem miMenu;
		private System.Windows.Forms.MenuItem miClearStats;
		private System.Windows.Forms.Label lNobodyWinsLabel;

		public StatisticsDlg()
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miMenu = new System.Windows.Forms.MenuItem();
			this.miClearStats = new System.Windows.Forms.MenuItem();
			this.lOverall = new System.Windows.Forms.Label();
			this.lNobodyWins = new System.Windows.Forms.Label();
			this.lCompWins = new System.Windows.Forms.Label();
			this.lHumanWins = new System.Windows.Forms.Label();
			this.lOverallLabel = new System.Windows.Forms.Label();
			this.lHumanWinsLabel = new System.Windows.Forms.Label();
			this.lCompWinsLabel = new System.Windows.Forms.Label();
			this.lNobodyWinsLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miOK);
			this.mainMenu1.MenuItems.Add(this.miMenu);
			// 
			// miOK
			// 
			this.miOK.Text = "OK";
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// miMenu
			// 
			this.miMenu.MenuItems.Add(this.miClearStats);
			this.miMenu.Text = "Menu";
			// 
			// miClearStats
			// 
			this.miClearStats.Text = "Clear Statistics";
			this.miClearStats.Click += new System.EventHandler(this.miClearStats_Click);
			// 
			// lOverall
			// 
			this.lOverall.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lOverall.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lOverall.ForeColor = System.Drawing.Color.White;
			this.lOverall.Location = new System.Drawing.Point(80, 150);
			this.lOverall.Name = "lOverall";
			this.lOverall.Size = new System.Drawing.Size(152, 22);
			this.lOverall.Text = "label8";
			this.lOverall.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lNobodyWins
			// 
			this.lNobodyWins.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lNobodyWins.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lNobodyWins.ForeColor = System.Drawing.Color.White;
			this.lNobodyWins.Location = new System.Drawing.Point(80, 110);
			this.lNobodyWins.Name = "lNobodyWins";
			this.lNobodyWins.Size = new System.Drawing.Size(152, 22);
			this.lNobodyWins.Text = "label6";
			this.lNobodyWins.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lCompWins
			// 
			this.lCompWins.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lCompWins.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lCompWins.ForeColor = System.Drawing.Color.White;
			this.lCompWins.Location = new System.Drawing.Point(80, 66);
			this.lCompWins.Name = "lCompWins";
			this.lCompWins.Size = new System.Drawing.Size(152, 22);
			this.lCompWins.Text = "label5";
			this.lCompWins.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lHumanWins
			// 
			this.lHumanWins.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lHumanWins.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lHumanWins.ForeColor = System.Drawing.Color.White;
			this.lHumanWins.Location = new System.Drawing.Point(80, 26);
			this.lHumanWins.Name = "lHumanWins";
			this.lHumanWins.Size = new System.Drawing.Size(152, 22);
			this.lHumanWins.Text = "label4";
			this.lHumanWins.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lOverallLabel
			// 
			this.lOverallLabel.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Bold);
			this.lOverallLabel.ForeColor = System.Drawing.Color.White;
			this.lOverallLabel.Location = new System.Drawing.Point(12, 128);
			this.lOverallLabel.Name = "lOverallLabel";
			this.lOverallLabel.Size = new System.Drawing.Size(152, 22);
			this.lOverallLabel.Text = "Overall:";
			// 
			// lHumanWinsLabel
			// 
			this.lHumanWinsLabel.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Bold);
			this.lHumanWinsLabel.ForeColor = System.Drawing.Color.ForestGreen;
			this.lHumanWinsLabel.Location = new System.Drawing.Point(12, 8);
			this.lHumanWinsLabel.Name = "lHumanWinsLabel";
			this.lHumanWinsLabel.Size = new System.Drawing.Size(152, 26);
			this.lHumanWinsLabel.Text = "Human Wins:";
			// 
			// lCompWinsLabel
			// 
			this.lCompWinsLabel.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Bold);
			this.lCompWinsLabel.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lCompWinsLabel.Location = new System.Drawing.Point(12, 48);
			this.lCompWinsLabel.Name = "lCompWinsLabel";
			this.lCompWinsLabel.Size = new System.Drawing.Size(152, 22);
			this.lCompWinsLabel.Text = "Computer Wins:";
			// 
			// lNobodyWinsLabel
			// 
			this.lNobodyWinsLabel.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Bold);
			this.lNobodyWinsLabel.ForeColor = System.Drawing.Color.Yellow;
			this.lNobodyWinsLabel.Location = new System.Drawing.Point(12, 88);
			this.lNobodyWinsLabel.Name = "lNobodyWinsLabel";
			this.lNobodyWinsLabel.Size = new System.Drawing.Size(152, 22);
			this.lNobodyWinsLabel.Text = "Nobody Wins:";
			// 
			// StatisticsDlg
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Orange;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.lOverallLabel);
			this.Controls.Add(this.lHumanWinsLabel);
			this.Controls.Add(this.lCompWinsLabel);
			this.Controls.Add(this.lNobodyWinsLabel);
			this.Controls.Add(this.lOverall);
			this.Controls.Add(this.lNobodyWins);
			this.Controls.Add(this.lCompWins);
			this.Controls.Add(this.lHumanWins);
			this.Menu = this.mainMenu1;
			this.Name = "StatisticsDlg";
			this.Text = "StatisticsDlg";
			this.Load += new System.EventHandler(this.StatisticsDlg_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void miOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult ends a dialog shown with ShowDialog and returns OK to the
			// caller.
			DialogResult = DialogResult.OK;
		}

		private void StatisticsDlg_Load(object sender, System.EventArgs e)
		{
			Localize();
			LoadStatistics();
		}

		private void LoadStatistics()
		{
			// CreateSubKey opens the key or creates it, so on a first run the values are missing
			// and GetValue falls back to 0.
			RegistryKey rkSoftware = Registry.CurrentUser.CreateSubKey("Software");
			RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
			// Each value goes through ToString and int.Parse; stored text that is not an integer
			// makes Parse throw.
			int nCompWin = int.Parse(rkMilleBornes.GetValue("CompWin", 0).ToString());
			int nHumanWin = int.Parse(rkMilleBornes.GetValue("HumanWin", 0).ToString());
			int nNobodyWin = int.Parse(rkMilleBornes.GetValue("NobodyWin", 0).ToString());
			rkMilleBornes.Close();
			rkSoftware.Close();

			// Decided games leave out games that nobody won.
			int nDecWin = nCompWin + nHumanWin;
			int nTotWin = nDecWin + nNobodyWin;

			// Human and computer shares are taken over decided games, the nobody share over all
			// games. For example, with 3 human, 1 computer and 4 nobody wins: 75%, 25% and 50%.
			// Integer division truncates, and a zero divisor yields 0%.
			int nHumanWinPr = nDecWin > 0 ? 100 * nHumanWin / nDecWin : 0;
			int nCompWinPr = nDecWin > 0 ? 100 * nCompWin / nDecWin : 0;
			int nNobodyWinPr = nTotWin > 0 ? 100 * nNobodyWin / nTotWin : 0;

			// Same human and computer counts taken over all games: 3 of 8 gives 37% and 1 of 8
			// gives 12%, so the overall line may add up to less than 100.
			int nHumanWinPrW = nTotWin > 0 ? 100 * nHumanWin / nTotWin : 0;
			int nCompWinPrW = nTotWin > 0 ? 100 * nCompWin / nTotWin : 0;

			lHumanWins.Text = string.Concat(nHumanWin, " (", nHumanWinPr, "%)");
			lCompWins.Text = string.Concat(nCompWin, " (", nCompWinPr, "%)");
			lNobodyWins.Text = string.Concat(nNobodyWin, " (", nNobodyWinPr, "%)");
			lOverall.Text = string.Concat(nHumanWinPrW, "% / ", nCompWinPrW, "% / ", nNobodyWinPr, "%");
		}

		#region ILocalized Membres

		public void Localize()
		{
			lHumanWinsLabel.Text = Locale.Current.GetString("LABEL_STAT_HUMAN_WINS");
			lCompWinsLabel.Text = Locale.Current.GetString("LABEL_STAT_COMP_WINS");
			lNobodyWinsLabel.Text = Locale.Current.GetString("LABEL_STAT_NOBODY_WINS");
			lOverallLabel.Text = Locale.Current.GetString("LABEL_STAT_OVERALL");

			miOK.Text = Locale.Current.GetString("MENU_STAT_OK");
			miMenu.Text = Locale.Current.GetString("MENU_STAT_MENU");
			miClearStats.Text = Locale.Current.GetString("MENU_STAT_CLEAR");

			Text = Locale.Current.GetString("TITLE_STATISTICS");
		}

		#endregion

		private void miClearStats_Click(object sender, System.EventArgs e)
		{
			RegistryKey rkSoftware = Registry.CurrentUser.CreateSubKey("Software");
			RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
			rkMilleBornes.SetValue("CompWin", 0);
			rkMilleBornes.SetValue("HumanWin", 0);
			rkMilleBornes.SetValue("NobodyWin", 0);
			rkMilleBornes.Close();
			rkSoftware.Close();

			// Reloading refreshes the labels from the zeroed values.
			LoadStatistics();
		}
				
	}
}
