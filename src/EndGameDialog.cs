/*
 * Builds a score table for the round just ended from the game's two temporary turn sheets and its
 * running totals, then reports the player's choice through DialogResult. The constructor lays out
 * every row at once, so the rows exist before Load calls Localize. Localize fills each name cell
 * from the locale key kept in its Tag, and sets the winner line and the left key's text by whether
 * the game is over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace SmartMilleBornes
{
	/// <summary>
	/// End of round: both teams' score sheets, the round's and the game's totals. While the
	/// game goes on, the left key continues (Yes) and the menu starts a new game (No); once
	/// the game is over it names the winner and offers only the new game (No).
	/// </summary>
	public class EndGameDialog : System.Windows.Forms.Form, ILocalized
	{
		/// <summary>
		/// Height of every row. Rows stack from just below the headers, which sit at y 4.
		/// </summary>
		private const int ROW_H = 18;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miLeft;
		private System.Windows.Forms.MenuItem miMenu;
		private System.Windows.Forms.MenuItem miNewGame;
		private System.Windows.Forms.Label lHumanHeader;
		private System.Windows.Forms.Label lCompHeader;
		private System.Windows.Forms.Label lWinner;

		private MilleBornes.Game game;
		// The name cell of each row; its Tag holds the locale key.
		private List<System.Windows.Forms.Label> rowLabels = new List<System.Windows.Forms.Label>();

		/// <summary>
		/// The game must be set before BuildRows, which reads its sheets and GameOver.
		/// </summary>
		public EndGameDialog(Form owner, MilleBornes.Game game)
		{
			InitializeComponent();
			this.Owner = owner;
			this.game = game;
			BuildRows();
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miLeft = new System.Windows.Forms.MenuItem();
			this.miMenu = new System.Windows.Forms.MenuItem();
			this.miNewGame = new System.Windows.Forms.MenuItem();
			this.lHumanHeader = new System.Windows.Forms.Label();
			this.lCompHeader = new System.Windows.Forms.Label();
			this.lWinner = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miLeft);
			this.mainMenu1.MenuItems.Add(this.miMenu);
			// 
			// miLeft
			// 
			this.miLeft.Text = "Continue";
			this.miLeft.Click += new System.EventHandler(this.miLeft_Click);
			// 
			// miMenu
			// 
			this.miMenu.MenuItems.Add(this.miNewGame);
			this.miMenu.Text = "Menu";
			// 
			// miNewGame
			// 
			this.miNewGame.Text = "New Game";
			this.miNewGame.Click += new System.EventHandler(this.miNewGame_Click);
			// 
			// lHumanHeader
			// 
			this.lHumanHeader.Font = new System.Drawing.Font("Nina", 7F, System.Drawing.FontStyle.Bold);
			this.lHumanHeader.ForeColor = System.Drawing.Color.ForestGreen;
			this.lHumanHeader.Location = new System.Drawing.Point(116, 4);
			this.lHumanHeader.Name = "lHumanHeader";
			this.lHumanHeader.Size = new System.Drawing.Size(56, ROW_H);
			this.lHumanHeader.Text = "Human";
			this.lHumanHeader.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lCompHeader
			// 
			this.lCompHeader.Font = new System.Drawing.Font("Nina", 7F, System.Drawing.FontStyle.Bold);
			this.lCompHeader.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lCompHeader.Location = new System.Drawing.Point(172, 4);
			this.lCompHeader.Name = "lCompHeader";
			this.lCompHeader.Size = new System.Drawing.Size(64, ROW_H);
			this.lCompHeader.Text = "Computer";
			this.lCompHeader.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lWinner
			// 
			this.lWinner.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Bold);
			this.lWinner.ForeColor = System.Drawing.Color.Yellow;
			this.lWinner.Location = new System.Drawing.Point(4, 214);
			this.lWinner.Name = "lWinner";
			this.lWinner.Size = new System.Drawing.Size(232, 44);
			this.lWinner.Text = "";
			this.lWinner.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// EndGameDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Orange;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.lHumanHeader);
			this.Controls.Add(this.lCompHeader);
			this.Controls.Add(this.lWinner);
			this.Menu = this.mainMenu1;
			this.Name = "EndGameDialog";
			this.Text = "EndGameDialog";
			this.Load += new System.EventHandler(this.EndGameDialog_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// One row per sheet line that scored for either team, then the round and game totals.
		/// </summary>
		private void BuildRows()
		{
			MilleBornes.TurnScore h = game.TemporaryTurnHumanScore;
			MilleBornes.TurnScore c = game.TemporaryTurnCompScore;
			// keys, hv and cv are parallel arrays: index i names one sheet line and holds the
			// human and computer values for it.
			string[] keys = { "LABEL_SCORE_DISTANCE", "LABEL_SCORE_SAFETIES", "LABEL_SCORE_ALL_SAFETIES",
				"LABEL_SCORE_COUP_FOURRE", "LABEL_SCORE_TRIP_COMPLETED", "LABEL_SCORE_DELAYED_ACTION",
				"LABEL_SCORE_SAFE_TRIP", "LABEL_SCORE_SHUTOUT" };
			int[] hv = { h.Distance, h.Safeties, h.AllSafeties, h.CoupFourre, h.TripCompleted,
				h.DelayedAction, h.SafeTrip, h.Shutout };
			int[] cv = { c.Distance, c.Safeties, c.AllSafeties, c.CoupFourre, c.TripCompleted,
				c.DelayedAction, c.SafeTrip, c.Shutout };

			// The first row starts under the headers, at 4 + 18 = 22, and each row kept then adds
			// 18.
			int y = 4 + ROW_H;
			for (int i = 0; i < keys.Length; i++) {
				// A line both teams scored zero on is left out, so the rows below move up. With
				// only distance and shutout non-zero, for example, the round total lands at 22 +
				// 2·18 + 4 = 62.
				if (hv[i] != 0 || cv[i] != 0) {
					AddRow(keys[i], hv[i], cv[i], y, false);
					y += ROW_H;
				}
			}
			y += 4;
			AddRow("LABEL_SCORE_ROUND", h.Score, c.Score, y, true);
			y += ROW_H;
			AddRow("LABEL_SCORE_TOTAL", game.TotalHumanScore, game.TotalCompScore, y, true);

			if (game.GameOver) {
				// Once the game is over only the left key remains, and miLeft_Click then answers
				// No.
				this.mainMenu1.MenuItems.Remove(this.miMenu);
			} else {
				// Hidden while the game goes on. Localize writes the winner text only when
				// GameOver holds.
				this.lWinner.Visible = false;
			}
		}

		private void AddRow(string key, int human, int comp, int y, bool bold)
		{
			// The name cell and both value cells of one row share this font; the two total rows
			// pass bold.
			System.Drawing.Font font = new System.Drawing.Font("Nina", 9F,
				bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);

			System.Windows.Forms.Label lName = new System.Windows.Forms.Label();
			lName.Font = font;
			lName.ForeColor = System.Drawing.Color.White;
			lName.Location = new System.Drawing.Point(4, y);
			lName.Size = new System.Drawing.Size(112, ROW_H);
			// The text stays empty here; Localize fills it from this key, so a language change
			// relabels the row.
			lName.Tag = key;
			rowLabels.Add(lName);
			this.Controls.Add(lName);

			AddCell(human, 116, y, font);
			// The computer column starts at 176, 60 pixels right of the human one, under its wider
			// header.
			AddCell(comp, 176, y, font);
		}

		private void AddCell(int value, int x, int y, System.Drawing.Font font)
		{
			System.Windows.Forms.Label lValue = new System.Windows.Forms.Label();
			lValue.Font = font;
			lValue.ForeColor = System.Drawing.Color.White;
			lValue.Location = new System.Drawing.Point(x, y);
			lValue.Size = new System.Drawing.Size(56, ROW_H);
			lValue.Text = value.ToString();
			lValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.Controls.Add(lValue);
		}

		private void miLeft_Click(object sender, System.EventArgs e)
		{
			// Yes: MainForm plays a new round keeping the totals; No: it starts a new game.
			DialogResult = game.GameOver ? DialogResult.No : DialogResult.Yes;
		}

		private void miNewGame_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.No;
		}

		private void EndGameDialog_Load(object sender, System.EventArgs e)
		{
			Localize();
		}

		#region ILocalized Membres

		public void Localize()
		{
			lHumanHeader.Text = Locale.Current.GetString("LABEL_SCORE_HUMAN");
			lCompHeader.Text = Locale.Current.GetString("LABEL_SCORE_COMP");
			foreach (System.Windows.Forms.Label l in rowLabels) {
				l.Text = Locale.Current.GetString((string) l.Tag);
			}

			if (game.GameOver) {
				miLeft.Text = Locale.Current.GetString("MENU_END_NEW_GAME");
				// A tie on the totals names nobody.
				if (game.TotalHumanScore > game.TotalCompScore) {
					lWinner.Text = Locale.Current.GetString("LABEL_WINNER_HUMAN");
				} else if (game.TotalHumanScore < game.TotalCompScore) {
					lWinner.Text = Locale.Current.GetString("LABEL_WINNER_COMP");
				} else {
					lWinner.Text = Locale.Current.GetString("LABEL_WINNER_NOBODY");
				}
			} else {
				miLeft.Text = Locale.Current.GetString("MENU_END_CONTINUE");
			}
			miMenu.Text = Locale.Current.GetString("MENU_MENU");
			miNewGame.Text = Locale.Current.GetString("MENU_END_NEW_GAME");

			Text = Locale.Current.GetString("TITLE_END_ROUND");
		}

		#endregion
	}
}
