/*
 * xUnit checks of MainForm driven as a user would: clicking named menu items, sending keys and,
 * for modal dialogs, acting from a WhenShown callback that clicks the dialog's own item. Ui
 * helpers reach private fields and handlers by name. Settings written by one form are read by the
 * next, which is how persistence is tested, and tests that change a setting other tests rely on
 * set it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MilleBornes;
using Xunit;
using static MilleBornes.Card.CardType;
using CardDecision = MilleBornes.Player.CardDecision;

namespace SmartMilleBornes.Tests
{
	/// <summary>
	/// What the main window does, through its menus, keys and handlers, under a display.
	/// </summary>
	public class MainFormTests
	{
		/// <summary>
		/// Opens a fresh form and starts a game from the named menu entry.
		/// </summary>
		static MainForm NewGame(string menuItem)
		{
			MainForm f = Ui.NewForm();
			Ui.Item(f, menuItem).PerformClick();
			return f;
		}

		[Fact]
		public void StartShowsTheSplashThenTheMainWindowAndExitEndsIt()
		{
			// The static splash field is read by reflection: it is non-null while the splash shows
			// and null once the splash is gone.
			System.Reflection.FieldInfo splash = typeof(MainForm).GetField("splash", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			// Mono opens the display once a process; here, as in the other tests, not on the splash's thread.
			new Control().Dispose();
			// Main runs on its own thread with its own message loop, so this thread can poll.
			Thread main = new Thread(delegate() { typeof(MainForm).GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null); });
			main.Start();
			bool splashSeen = false;
			MainForm form = null;
			// Polls up to 150 times every 100 ms, about 15 seconds, until a visible MainForm is
			// found and the splash has cleared.
			for (int i = 0; i < 150 && (form == null || splash.GetValue(null) != null); i++) {
				Thread.Sleep(100);
				splashSeen |= splash.GetValue(null) != null;
				foreach (Form f in Application.OpenForms) {
					if (f is MainForm && f.Visible)
						form = (MainForm)f;
				}
			}
			Assert.True(splashSeen);
			Assert.Null(splash.GetValue(null));
			Assert.True(form.Visible);
			Assert.Equal(new Size(140, 15), Ui.Get<Bitmap>(form, "digitalsImage").Size);
			// The form belongs to Main's thread, so the click is marshalled there with Invoke.
			form.Invoke(new MethodInvoker(Ui.Item(form, "miExit").PerformClick));
			// Main must return within 10 seconds of Exit.
			Assert.True(main.Join(10000));
		}

		[Theory]
		[InlineData("miAction", 4)]
		[InlineData("miNewNormalGame", 4)]
		[InlineData("miNewGame4", 4)]
		[InlineData("miNewGame3", 3)]
		[InlineData("miNewGame2", 2)]
		public void EachNewGameEntryDealsTheHumanSevenCards(string entry, int players)
		{
			MainForm f = NewGame(entry);
			Game game = Ui.Game(f);
			Assert.True(game.GameStarted);
			// The rule's numeric value is the number of seats.
			Assert.Equal(players, (int)game.Rule);
			Assert.Equal(1, game.TurnPlayer);
			Assert.Equal(7, game[0].CardCount);
			int seats = 0;
			foreach (Player p in game)
				seats++;
			Assert.Equal(players, seats);
		}

		[Fact]
		public void EnterStartsAGameThenPlaysTheSelectedCardAndTheComputersReply()
		{
			MainForm f = Ui.NewForm();
			Ui.Key(f, Keys.Return);
			Game game = Ui.Game(f);
			Assert.True(game.GameStarted);
			List<string> moves = new List<string>();
			game.AnimateDecision += delegate(Player p, Card c, CardDecision d) { moves.Add(p.PlayerNum + " " + c.Type + " " + d); };
			// Slot 2 now holds a roll, which the human's fresh table takes as a remedy.
			game[0].Hand[2] = new Card(REMEDY_CARD_ROLL);
			// The digit key selects a slot by number and Left moves the selection; together they
			// end on slot 2.
			Ui.Key(f, Keys.D4);
			Ui.Key(f, Keys.Left);
			Assert.Equal(2, game[0].SelectedCard);
			Ui.Key(f, Keys.Return);
			// Return plays the card, and the computers' replies run before the key returns, so
			// turn 1 is back and player 2's move is already recorded.
			Assert.Equal("1 REMEDY_CARD_ROLL CARD_DECISION_REMEDY", moves[0]);
			Assert.Equal(1, game.TurnPlayer);
			Assert.StartsWith("2 ", moves[1]);
		}

		[Fact]
		public void DropModeDiscardsTheSelectedCardToTheDropZone()
		{
			MainForm f = NewGame("miNewGame2");
			Game game = Ui.Game(f);
			List<Card> drops = new List<Card>();
			game.AnimateDecision += delegate(Player p, Card c, CardDecision d) { if (d == CardDecision.CARD_DECISION_DROP) drops.Add(c); };
			Card card = game[0].Hand[1];
			// D2 selects slot 1, and Down switches to drop mode.
			Ui.Key(f, Keys.D2);
			Ui.Key(f, Keys.Down);
			Assert.True(game[0].IsDropCard);
			Ui.Item(f, "miAction").PerformClick();
			Assert.Same(card, drops[0]);
			// The list also records the computers' drops, and the last drop recorded is the one on
			// top.
			Assert.Same(drops[drops.Count - 1], game.DropCard);
			Assert.False(game[0].IsDropCard);
		}

		[Fact]
		public void EasyModeNamesTheSelectedCardsActionOnTheSoftKey()
		{
			MainForm f = NewGame("miNewGame2");
			Ui.Item(f, "miDifficultyEasy").PerformClick();
			Game game = Ui.Game(f);
			// The fresh table has not rolled, so the roll is a remedy and the 25 has no action.
			game[0].Hand[1] = new Card(REMEDY_CARD_ROLL);
			game[0].Hand[2] = new Card(DISTANCE_CARD_25);
			Ui.Key(f, Keys.D2);
			Assert.Equal(Locale.Current.GetString("ACTION_REMEDY"), Ui.Item(f, "miAction").Text);
			Ui.Key(f, Keys.Right);
			Assert.Equal(Locale.Current.GetString("ACTION_NONE"), Ui.Item(f, "miAction").Text);
			Ui.Key(f, Keys.Up);
			Assert.Equal(Locale.Current.GetString("ACTION_DROP"), Ui.Item(f, "miAction").Text);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheEndOfRoundDialogContinuesKeepingTheTotalsOrStartsANewGame(bool yes)
		{
			MainForm f = Ui.NewForm();
			Ui.Item(f, "miMaxPoints5000").PerformClick();
			Ui.Item(f, "miNewGame2").PerformClick();
			Game game = Ui.Game(f);
			GameTests.Lay(game.TableOne, REMEDY_CARD_ROLL, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_100);
			game[0].Hand[0] = new Card(DISTANCE_CARD_100);
			Ui.Key(f, Keys.D1);
			bool shown = false;
			// The dialog is modal, so the callback acts from inside it: miLeft answers Yes while
			// the game goes on, and miNewGame answers No.
			Ui.WhenShown("EndGameDialog", delegate(Form d) {
				shown = true;
				Ui.Item(d, yes ? "miLeft" : "miNewGame").PerformClick();
			});
			Ui.Key(f, Keys.Return);
			Assert.True(shown);
			Game next = Ui.Game(f);
			Assert.True(next.GameStarted);
			Assert.Equal(7, next[0].CardCount);
			Assert.Equal(0, next.TableOne.Distance);
			Assert.Equal(yes, next == game);
			// With the totals kept, the round scores 1000 + 400 trip + 500 shutout = 1900. The
			// 200s rule out safe trip, and the untouched opponent gives the shutout.
			Assert.Equal(yes ? 1900 : 0, next.TotalHumanScore);
			Assert.Equal(yes ? 1900 : 0, Ui.Get<int>(f, "totalHScore"));
		}

		[Fact]
		public void TheEndOfAGameCountsTheWinShownAndClearedInTheStatistics()
		{
			MainForm f = Ui.NewForm();
			Ui.Item(f, "miMaxPoints5000").PerformClick();
			Ui.Item(f, "miDifficultyNormal").PerformClick();
			Ui.Item(f, "miNewGame3").PerformClick();
			Game game = Ui.Game(f);
			// 4000 plus this round's 1900 passes the 5000 target, so the round ends the game.
			typeof(Game).GetField("totalHumanScore", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(game, 4000);
			GameTests.Lay(game.TableOne, REMEDY_CARD_ROLL, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_100);
			game[0].Hand[0] = new Card(DISTANCE_CARD_100);
			Ui.Key(f, Keys.D1);
			// The counts are read before the game ends; a setting never written reads as 0.
			int wins = int.Parse((Ui.Setting("HumanWin") ?? 0).ToString());
			int pairs = int.Parse((Ui.Setting("Priority.Priority") ?? 0).ToString());
			// Once the game is over, miLeft answers No, so the form starts another Game.
			Ui.WhenShown("EndGameDialog", delegate(Form d) { Ui.Item(d, "miLeft").PerformClick(); });
			Ui.Key(f, Keys.Return);
			Assert.Equal(wins + 1, int.Parse(Ui.Setting("HumanWin").ToString()));
			Assert.Equal(pairs + 1, int.Parse(Ui.Setting("Priority.Priority").ToString()));
			Assert.NotSame(game, Ui.Game(f));

			using (StatisticsDlg d = new StatisticsDlg()) {
				d.Show();
				Assert.StartsWith((wins + 1) + " (", Ui.Get<Label>(d, "lHumanWins").Text);
				// Clearing writes zeros back, as the CompWin setting shows after the dialog
				// closes.
				Ui.Item(d, "miClearStats").PerformClick();
				Assert.Equal("0 (0%)", Ui.Get<Label>(d, "lHumanWins").Text);
				Assert.Equal("0% / 0% / 0%", Ui.Get<Label>(d, "lOverall").Text);
			}
			Assert.Equal(0, int.Parse(Ui.Setting("CompWin").ToString()));
		}

		[Fact]
		public void ALanguageRelabelsTheMenusAtOnceAndIsKeptForTheNextStart()
		{
			MainForm f = Ui.NewForm();
			// English relabels the menus at once and is saved as "en"; a second form reads it back
			// at start.
			Ui.Item(f, "miEnglish").PerformClick();
			Assert.Equal("Options", Ui.Item(f, "miOptions").Text);
			Assert.Equal("en", Ui.Setting("Locale"));
			MainForm g = Ui.NewForm();
			Assert.Equal("Exit", Ui.Item(g, "miExit").Text);
			Assert.True(Ui.Item(g, "miEnglish").Checked);
			Ui.Item(g, "miRussian").PerformClick();
			Assert.Equal("Выход", Ui.Item(g, "miExit").Text);
			Assert.False(Ui.Item(g, "miEnglish").Checked);
			// Esperanto is saved as "eo".
			Ui.Item(g, "miEsperanto").PerformClick();
			Assert.Equal("eo", Ui.Setting("Locale"));
		}

		[Fact]
		public void ADamagedLanguageFileIsReportedAndEsperantoTakesOver()
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang", "xx.txt");
			// The second line is not a key=value pair, so the load fails there.
			File.WriteAllText(file, "MENU_MENU=Menu\nbroken\n");
			try {
				MainForm f = Ui.NewForm();
				Locale before = Locale.Current;
				BadSkinFormatException e = Assert.Throws<BadSkinFormatException>(delegate { Locale.applyLocale("xx"); });
				Assert.Contains("xx.txt, line 2", e.Message);
				// A failed load leaves the current locale as it was.
				Assert.Same(before, Locale.Current);
				bool shown = false;
				Ui.WhenShown("MessageBoxForm", delegate(Form m) { shown = true; m.Close(); });
				// ApplyLocale reports the failure in a message box, which is closed here, and
				// falls back to Esperanto even though the English item is passed.
				Ui.Call(f, "ApplyLocale", "xx", Ui.Item(f, "miEnglish"));
				Assert.True(shown);
				Assert.Equal("Menuo", Ui.Item(f, "miMenu").Text);
			} finally {
				// The file is removed even if an assert fails, so no other test sees a broken
				// language.
				File.Delete(file);
			}
		}

		[Fact]
		public void DifficultyIsKeptAndGivesTheComputersTheirStrategiesAtOnce()
		{
			MainForm f = NewGame("miNewGame4");
			Game game = Ui.Game(f);
			Ui.Item(f, "miDifficultyNormal").PerformClick();
			// Normal is stored as 2 and Easy as 1.
			Assert.Equal(2, Ui.Setting("Difficulty"));
			// In normal mode the soft key shows a blank instead of naming the action.
			Assert.Equal(" ", Ui.Item(f, "miAction").Text);
			foreach (Player p in game) {
				if (!p.isHumanPlayer)
					Assert.Equal("Priority", p.Strategy.Name);
			}
			Ui.Item(f, "miDifficultyEasy").PerformClick();
			Assert.Equal(1, Ui.Setting("Difficulty"));
			// The running game's computers switch strategy at once, without a new game.
			Assert.Equal("Random", game[1].Strategy.Name);
			Assert.True(Ui.Item(f, "miDifficultyEasy").Checked);
			Assert.False(Ui.Item(f, "miDifficultyNormal").Checked);
		}

		[Fact]
		public void MaxPointsIsKeptAndUsedByTheNextGame()
		{
			MainForm f = NewGame("miNewGame2");
			Ui.Item(f, "miMaxPoints10000").PerformClick();
			// The running game keeps its 5000; only the next game takes 10000.
			Assert.Equal(5000, Ui.Game(f).GameMaxScore);
			Assert.Equal(10000, Ui.Setting("MaxPoints"));
			Ui.Item(f, "miNewGame2").PerformClick();
			Assert.Equal(10000, Ui.Game(f).GameMaxScore);
			Assert.True(Ui.Item(Ui.NewForm(), "miMaxPoints10000").Checked);
			// Set back to 5000, since the setting carries over to every form the other tests open.
			Ui.Item(f, "miMaxPoints5000").PerformClick();
		}

		[Fact]
		public void AnimationSpeedIsKeptAndChangesTheCardStep()
		{
			MainForm f = Ui.NewForm();
			Ui.Item(f, "miAnimationFast").PerformClick();
			Assert.Equal(30, Ui.Setting("AnimSpeed"));
			// Fast is stored as 30 and gives a card step of 3; Normal gives 2.
			Assert.Equal(3f, Ui.Get<float>(f, "MoveSpeed"), 3);
			Assert.True(Ui.Item(Ui.NewForm(), "miAnimationFast").Checked);
			Ui.Item(f, "miAnimationNormal").PerformClick();
			Assert.Equal(2f, Ui.Get<float>(f, "MoveSpeed"), 3);
		}

		[Fact]
		public void RulesHandTheBrowserThePageBesideTheProgram()
		{
			// A unique temp folder holds a stub under the browser's executable name that writes
			// its first argument to a file.
			string dir = Path.Combine(Path.GetTempPath(), "smb-browser-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string log = Path.Combine(dir, "url");
			File.WriteAllText(Path.Combine(dir, "IExplore.exe"), "#!/bin/sh\necho \"$1\" > " + log + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "IExplore.exe")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			// Prepended to PATH so the stub is found first; PATH is restored in finally.
			Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
			try {
				Ui.Item(Ui.NewForm(), "miRegularo").PerformClick();
				// Waits up to 5 seconds, 50 polls of 100 ms, for the stub to run.
				for (int i = 0; i < 50 && !File.Exists(log); i++)
					Thread.Sleep(100);
				string url = File.ReadAllText(log).Trim();
				Assert.StartsWith("file://", url);
				Assert.EndsWith("rules_en.htm", url);
				// The page named by the URL must exist on disk.
				Assert.True(File.Exists(url.Substring("file://".Length)));
			} finally {
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void AboutOpensAndItsOkClosesIt()
		{
			MainForm f = Ui.NewForm();
			string version = null;
			Ui.WhenShown("AboutDlg", delegate(Form d) {
				version = Ui.Get<Label>(d, "lVersion").Text;
				Ui.Item(d, "miOK").PerformClick();
			});
			Ui.Item(f, "miAbout").PerformClick();
			Assert.EndsWith("1.0.0.0", version);
		}

		[Fact]
		public void TheTitleShowsTheClockAndTheRoadTheTeamsScores()
		{
			using (MainForm f = NewGame("miNewGame2")) {
				Assert.True(Ui.Get<System.Windows.Forms.Timer>(f, "timer1").Enabled);
				// The tick handler is called directly instead of waiting for the timer.
				Ui.Call(f, "timer1_Tick", null, EventArgs.Empty);
				Assert.Equal("SMB QVGA (" + DateTime.Now.ToString("HH:mm") + ")", f.Text);
				f.Show();
				int before = HumanCarX(f);
				Ui.Game(f).TableOne.applyCard(new Card(DISTANCE_CARD_200));
				// 200 * 209 / 5000 = 8 in integer division, so a 200 moves the car 8 pixels left.
				Assert.Equal(before - 200 * 209 / 5000, HumanCarX(f));
				f.Close();
			}
			// A screen no larger than the work area loads no road or cars, and still closes.
			MainForm square = Ui.NewForm();
			typeof(MainForm).GetField("isShowRoad", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(square, false);
			square.Show();
			square.Close();
			Assert.True(square.IsDisposed);
		}

		/// <summary>
		/// The left edge of the human's car, the first red pixel on its lane of the road.
		/// </summary>
		static int HumanCarX(MainForm f)
		{
			// Refresh repaints so imgMemory holds the current table before its pixels are read.
			f.Refresh();
			Bitmap table = Ui.Get<Bitmap>(f, "imgMemory");
			// The scan row is 84 + 53 / 2 + 3 + 4 = 84 + 26 + 7 = 117, with integer division
			// dropping the half.
			int y = 84 + (266 - 180 - 33) / 2 + 3 + 4;
			for (int x = 0; x < table.Width; x++) {
				if (table.GetPixel(x, y).ToArgb() == Color.Red.ToArgb())
					return x;
			}
			return -1;
		}
	}
}
