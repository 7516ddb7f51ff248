/*
 * Windows Forms front end for a Mille Bornes card game. It loads options from the registry under
 * Software\SmartMilleBornes, builds the menu, and draws the table, the hands, the safeties, the
 * distance counters and, when there is room, a road with one car per side. Every paint rebuilds
 * the off-screen bitmap imgMemory through gImg, while card moves are animated straight onto the
 * screen through gPhys between repaints. The game object calls back through the handlers wired in
 * _InitializeGame to refresh, animate a decision or coup fourré, end a round and record wins, and
 * keys and menu items drive the human player. The layout fields are fixed offsets that
 * InitializeConstants shifts once, so the constructor calls it after InitializeComponent has set
 * the client size and before anything is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.IO;
using System.Reflection;

using GameRule = MilleBornes.Game.GameRule;
using GameDifficulty = MilleBornes.Game.GameDifficulty;
using CardType = MilleBornes.Card.CardType;

namespace SmartMilleBornes
{
	/// <summary>
	/// Holds one game at a time in the game field. NewGame swaps in a new Game object and wires
	/// this form's handlers to it, and settings such as maxPoints reach a game only when it is
	/// created.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form, ILocalized
	{
		// Played Human player
		private MilleBornes.Player Human { get { return game[0]; } }
		
		#region Variables and constants
		
		// constants

		private const int HH1 = 72;
		/// <summary>
		/// HH1 and HH2 are the heights of the computer-coloured strips left and right of the work
		/// area. They are also the rows of the two black divider lines in _DrawTable: the left half
		/// at HH1, the right half at HH2.
		/// </summary>
		private const int HH2 = 50;
		
		/// <summary>
		/// AH1 is the row where the table image is split: its top AH1 rows go at the top of the
		/// work area and the rest below Y02.
		/// </summary>
		private const int AH1 = 84;
		/// <summary>
		/// AH2 - AH1 + 54 = 96 is the on-screen height of the lower part of the table image, so 84
		/// + 96 gives the 180-pixel WORKAREA_HEIGHT.
		/// </summary>
		private const int AH2 = 126;
		
		/// <summary>
		/// ROADW is subtracted together with the work area width when centring, so X00 leaves room
		/// for the road strip to the right of the table.
		/// </summary>
		private const int ROADW = 50;
		
		/// <summary>
		/// Size of one message cell. ShowTextMessage takes message n from row n of the messages
		/// bitmap, at y = 19 * n.
		/// </summary>
		private const int MESSAGE_W = 37;
		private const int MESSAGE_H	= 19;
		
		/// <summary>
		/// Diameter in pixels of the move-status dot drawn by DrawStatus.
		/// </summary>
		private const int STATUS_DIAMETER = 4;
		
		/// <summary>
		/// Fixed layout size of the table. InitializeConstants splits any extra client area into
		/// the centring margin X00 and the vertical gap YH.
		/// </summary>
		private const int WORKAREA_WIDTH = 240;
		private const int WORKAREA_HEIGHT = 180;
		
		/// <summary>
		/// Size of one cell in the card sheet and of a card on screen. GetCardRect lays the cells
		/// out five per row at this pitch.
		/// </summary>
		private const int CARD_WIDTH = 27;
		private const int CARD_HEIGHT = 36;
		
		/// <summary>
		/// Gap between hand slots, so slot n starts at H_HAND_X + 30 * n.
		/// </summary>
		private const int H_HAND_DX = 3;
		/// <summary>
		/// Seven slots spaced CARD_WIDTH + H_HAND_DX = 30 apart span 7 * 30 - 3 = 207 pixels.
		/// </summary>
		private const int H_HAND_WIDTH = 207;
		
		/// <summary>
		/// Size of one small safety icon. Four of them share a 27 x 36 card cell as a 2 x 2 grid;
		/// the rows fill the 36-pixel height exactly, but 2 x 14 = 28 is one pixel wider than the
		/// cell.
		/// </summary>
		private const int CARD_SMALL_SAFETY_WIDTH = 14;
		private const int CARD_SMALL_SAFETY_HEIGHT = 18;
		
		/// <summary>
		/// Size of one frame in the players strip; DrawPlayer reads frame n at x = 15 * n.
		/// </summary>
		private const int AVATAR_WIDTH = 15;
		private const int AVATAR_HEIGHT = 30;
		
		/// <summary>
		/// Size of one digit glyph. The digits strip places digit d at x = 14 * d, one pixel wider
		/// than a glyph, and DrawDistance shows four glyphs side by side.
		/// </summary>
		private const int DIGITAL_WIDTH = 13;
		private const int DIGITAL_WIDTHx4 = 4*DIGITAL_WIDTH;
		private const int DIGITAL_HEIGHT = 15;
		
		/// <summary>
		/// The registry stores these integers as AnimSpeed, and the constructor's switch matches
		/// them exactly. ApplyAnimSpeed scales them by 0.1 to a base step of 1, 2 or 3 pixels.
		/// </summary>
		private const int MoveSpeedSlow = 10;
		private const int MoveSpeedNormal = 20;
		private const int MoveSpeedFast = 30;
		private System.Windows.Forms.MainMenu mainMenu1;
		
		// digitals bitmap
		Bitmap digitalsImage;
		/// <summary>
		/// A Bitmap built from a stream keeps reading from it, so each stream stays open until
		/// Dispose closes it after its bitmap.
		/// </summary>
		Stream digitalsImageStream;
		
		// --------------------------------------------------

		// players bitmap
		Bitmap playersImage;
		Stream playersImageStream;
		
		// --------------------------------------------------

		// resources
		Bitmap roadImage;
		/// <summary>
		/// Loaded only in Form1_Load when isShowRoad is set; otherwise both the road and car fields
		/// stay null.
		/// </summary>
		Stream roadImageStream;

		Bitmap carsImage;
		Stream carsImageStream;

		// --------------------------------------------------
		//cmap logic
		ImageAttributes attrMagentaMagenta;
		
		private System.Windows.Forms.MenuItem miAction;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem miNewGame;
		/// <summary>
		/// Drives timer1_Tick, which writes the clock into the title bar.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem miMenu;
		private System.Windows.Forms.MenuItem miLanguage;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.MenuItem miRegularo;
		private System.Windows.Forms.MenuItem miSeparator1;
		private System.Windows.Forms.MenuItem miSeparator2;
		private System.Windows.Forms.MenuItem miEsperanto;
		private System.Windows.Forms.MenuItem miNewGame2;
		private System.Windows.Forms.MenuItem miNewGame3;
		private System.Windows.Forms.MenuItem miNewGame4;
		private System.Windows.Forms.MenuItem miNewNormalGame;
		private System.Windows.Forms.MenuItem miOptions;
		private System.Windows.Forms.MenuItem miDifficulty;
		private System.Windows.Forms.MenuItem miMaxPoints;
		private System.Windows.Forms.MenuItem miDifficultyEasy;
		private System.Windows.Forms.MenuItem miDifficultyNormal;
		private System.Windows.Forms.MenuItem miMaxPoints5000;
		private System.Windows.Forms.MenuItem miMaxPoints10000;
		private System.Windows.Forms.MenuItem miMaxPoints20000;
		private System.Windows.Forms.MenuItem miMaxPoints50000;
		private System.Windows.Forms.MenuItem miAnimationSpeed;
		private System.Windows.Forms.MenuItem miAnimationSlow;
		private System.Windows.Forms.MenuItem miAnimationNormal;
		private System.Windows.Forms.MenuItem miAnimationFast;
		private System.Windows.Forms.MenuItem miDifficultyAverage;
		
		/// <summary>
		/// Backing field of Difficulty. ApplyDifficulty sets it, and NewGame passes it to each new
		/// Game.
		/// </summary>
		private GameDifficulty gameDifficulty;
		
		// --------------------------------------------------
		// X and Y image positions

		private int MESSAGE_X	= 188 - ( 3/2 + WORKAREA_WIDTH / 2 - MESSAGE_W / 2);
		/// <summary>
		/// Position fields start as offsets inside the 240 x 180 work area, and InitializeConstants
		/// shifts them once. 3/2 is integer division and adds 1. For example, MESSAGE_X = 188 - (1
		/// + 120 - 18) = 85 and MESSAGE_Y = 132 - (1 + 88 - 9) = 52.
		/// </summary>
		private int MESSAGE_Y	= 132 - ( 3/2 + 88 - MESSAGE_H / 2);

		/// <summary>
		/// Before centring, the computer-side battle, limit, safety and distance slots sit at x =
		/// 62, 91, 120 and 149. That is a 29-pixel pitch, all at y = 6.
		/// </summary>
		private int C_BATTLE_X		= 3/2 + 74 - CARD_WIDTH / 2 ;
		private int C_BATTLE_Y		= 6 ;
		
		private int C_LIMIT_X		= 3/2 + 103 - CARD_WIDTH / 2 ;
		private int C_LIMIT_Y		= 6 ;
		
		private int C_SAFETY_X		= 3/2 + 132 - CARD_WIDTH / 2 ;
		private int C_SAFETY_Y		= 6 ;

		/// <summary>
		/// The four small safety icons form a 2 x 2 block around x = 134. A and E end one pixel
		/// left of it and P and G start one pixel right of it; E and G sit one icon height plus one
		/// pixel below A and P.
		/// </summary>
		private int C_SAFETY_A_X	= 3/2 + 134 - CARD_SMALL_SAFETY_WIDTH - 1;
		private int C_SAFETY_A_Y	= 6 - 1 ;
		
		private int C_SAFETY_P_X	= 3/2 + 135;
		private int C_SAFETY_P_Y	= 6 - 1 ;
		
		private int C_SAFETY_E_X	= 3/2 + 134 - CARD_SMALL_SAFETY_WIDTH - 1;
		private int C_SAFETY_E_Y	= 6 + CARD_SMALL_SAFETY_HEIGHT + 1;
		
		private int C_SAFETY_G_X	= 3/2 + 135;
		private int C_SAFETY_G_Y	= 6 + CARD_SMALL_SAFETY_HEIGHT + 1 ;
		
		private int C_DISTANCE_X	= 3/2 + 164 - CARD_WIDTH / 2 ;
		private int C_DISTANCE_Y	= 6 ;
		
		/// <summary>
		/// Distance counter and status dot of the computer side.
		/// </summary>
		private int C_DISTANCE_INDICATOR_X	= 3/2 + 8;
		private int C_DISTANCE_INDICATOR_Y	= 47+4+3;
		
		private int C_STATUS_INDICATOR_X	= 3/2 + 30+5;
		private int C_STATUS_INDICATOR_Y	= 38+5+3;
		
		/// <summary>
		/// Avatars of computer players 2 and 4, at the left and right ends of the top strip.
		/// </summary>
		private int C_PLAYER_2_X	= 6 + AVATAR_WIDTH + 3;
		private int C_PLAYER_2_Y	= 9;
		/// <summary>
		/// Evaluates to 17 + 240 - 16 - 15 - 3 - 17 = 206.
		/// </summary>
		private int C_PLAYER_4_X	= 17 +  WORKAREA_WIDTH - 16 - AVATAR_WIDTH - 3 - 17;
		private int C_PLAYER_4_Y	= 9;
		
		/// <summary>
		/// Human-side piles share the computer side's x values. Their y values are relative to the
		/// work area and gain YH in InitializeConstants, which keeps them at the bottom of a taller
		/// client area.
		/// </summary>
		private int H_BATTLE_X		= 3/2 + 74 - CARD_WIDTH / 2 ;
		private int H_BATTLE_Y		= 84 + 3;

		private int H_LIMIT_X		= 3/2 + 103 - CARD_WIDTH / 2 ;
		private int H_LIMIT_Y		= 84 + 3;
		
		private int H_SAFETY_X		= 3/2 + 132 - CARD_WIDTH / 2 ;
		private int H_SAFETY_Y		= 84 + 2;

		private int H_SAFETY_A_X	= 3/2 + 134 - CARD_SMALL_SAFETY_WIDTH - 1;
		private int H_SAFETY_A_Y	= 84 + 2;
		
		private int H_SAFETY_P_X	= 3/2 + 135;
		private int H_SAFETY_P_Y	= 84 + 2;
		
		private int H_SAFETY_E_X	= 3/2 + 134 - CARD_SMALL_SAFETY_WIDTH - 1;
		private int H_SAFETY_E_Y	= 84 + CARD_SMALL_SAFETY_HEIGHT + 1 + 3;
		
		private int H_SAFETY_G_X	= 3/2 + 135;
		private int H_SAFETY_G_Y	= 84 + CARD_SMALL_SAFETY_HEIGHT + 1 + 3 ;
		
		private int H_DISTANCE_X	= 3/2 + 164 - CARD_WIDTH / 2 ;
		private int H_DISTANCE_Y	= 84 + 3;
		
		private int H_DISTANCE_INDICATOR_X	= 3/2 + 173+5;
		private int H_DISTANCE_INDICATOR_Y	= 16+34+4;
		
		private int H_STATUS_INDICATOR_X	= 3/2 + 194+5;
		private int H_STATUS_INDICATOR_Y	= 16+51+4;
		
		private int H_PLAYER_1_X	= 6 + AVATAR_WIDTH + 3;
		private int H_PLAYER_1_Y	= 9 + 81;
		private int H_PLAYER_3_X	= 17 + WORKAREA_WIDTH - 16 - AVATAR_WIDTH - 3 - 17;
		private int H_PLAYER_3_Y	= 9 + 81;

		/// <summary>
		/// Shared drop pile. _DrawTable shows game.DropCard here, and OnAnimateDecision sends
		/// dropped cards here.
		/// </summary>
		private int DROP_ZONE_X		= 101 + AVATAR_WIDTH + 3 + 17;
		private int DROP_ZONE_Y		= 9 + 1 + 36;
		
		/// <summary>
		/// Left edge and top of the human hand strip.
		/// </summary>
		private int H_HAND_X		= 3/2 + 15;
		private int H_HAND_Y		= 15 + 125;
		// --------------------------------------------------
		private int X00 = 0;
		/// <summary>
		/// X00 is the horizontal centring margin and Y00 the top offset, which InitializeConstants
		/// leaves at 0. Y02 is the row where the lower part of the table image starts.
		/// </summary>
		private int Y00 = 0;
		private int Y02;

		/// <summary>
		/// Set once by InitializeConstants from the initial form size; Form1_Load uses them to
		/// decide whether and which road image to load.
		/// </summary>
		bool isLandscape = false;
		bool isShowRoad = false;
		
		/// <summary>
		/// Score totals of earlier rounds. _DrawCars adds the current round's score to them to
		/// place each car; NewGame resets them and ContinueGame reloads them from the game.
		/// </summary>
		private int totalHScore;
		private int totalCScore;
		
		/// <summary>
		/// Shifts every layout field from work-area coordinates to client coordinates. It adds to
		/// the fields in place, so it must run exactly once, after InitializeComponent has set
		/// ClientSize. Computer-side fields move by X00 and Y00. Human-side y values move by YH,
		/// the extra height of the client area over 180, so the human half stays at the bottom.
		/// </summary>
		private void InitializeConstants()
		{
			// A form larger than 240 in either direction gets the road: beside the table in
			// landscape, across the middle in portrait.
			if (this.Width > WORKAREA_WIDTH || this.Height > WORKAREA_WIDTH) {
				isShowRoad = true;
				isLandscape = this.Width > this.Height;
			}
			// Example: a client width of 480 gives (480 - 240 - 50) / 2 = 95; a width of 240 or
			// less gives 0.
			X00 = this.ClientSize.Width > WORKAREA_WIDTH ? (this.ClientSize.Width - WORKAREA_WIDTH - ROADW) / 2 : 0;
			Y00 = 0;
			MESSAGE_X += X00;
			MESSAGE_Y += Y00;
			C_BATTLE_X += X00;
			C_BATTLE_Y += Y00;
			C_LIMIT_X += X00;
			C_LIMIT_Y += Y00;
			C_SAFETY_X += X00;
			C_SAFETY_Y += Y00;
			C_SAFETY_A_X += X00;
			C_SAFETY_A_Y += Y00;
			C_SAFETY_P_X += X00;
			C_SAFETY_P_Y += Y00;
			C_SAFETY_E_X += X00;
			C_SAFETY_E_Y += Y00;
			C_SAFETY_G_X += X00;
			C_SAFETY_G_Y += Y00;
			C_DISTANCE_X += X00;
			C_DISTANCE_Y += Y00;
			C_DISTANCE_INDICATOR_X += X00;
			C_DISTANCE_INDICATOR_Y += Y00;
			C_STATUS_INDICATOR_X += X00;
			C_STATUS_INDICATOR_Y += Y00;
			C_PLAYER_2_X += X00;
			C_PLAYER_2_Y += Y00;
			C_PLAYER_4_X += X00;
			C_PLAYER_4_Y += Y00;
			DROP_ZONE_X += X00;
			DROP_ZONE_Y += Y00;
			H_DISTANCE_INDICATOR_X += X00;
			H_DISTANCE_INDICATOR_Y += Y02;
			H_STATUS_INDICATOR_X += X00;
			H_STATUS_INDICATOR_Y += Y02;
			// With the default client height of 266, YH = 86 and Y02 = 0 + 86 + 84 = 170. H_HAND_Y
			// then becomes 140 + 86 = 226, and the lower table part ends at 170 + 96 = 266.
			int YH = this.ClientSize.Height - WORKAREA_HEIGHT;
			Y02 = Y00 + YH + AH1;
			H_BATTLE_X += X00;
			H_BATTLE_Y += YH;
			H_LIMIT_X += X00;
			H_LIMIT_Y += YH;
			H_SAFETY_X += X00;
			H_SAFETY_Y += YH;
			H_SAFETY_A_X += X00;
			H_SAFETY_A_Y += YH;
			H_SAFETY_P_X += X00;
			H_SAFETY_P_Y += YH;
			H_SAFETY_E_X += X00;
			H_SAFETY_E_Y += YH;
			H_SAFETY_G_X += X00;
			H_SAFETY_G_Y += YH;
			H_DISTANCE_X += X00;
			H_DISTANCE_Y += YH;
			H_PLAYER_1_X += X00;
			H_PLAYER_1_Y += YH;
			H_PLAYER_3_X += X00;
			H_PLAYER_3_Y += YH;
			H_HAND_X += X00;
			H_HAND_Y += YH;
		}

		// --------------------------------------------------

		private MilleBornes.Game game = new MilleBornes.Game(GameRule.GAME_RULE_4_PLAYERS, GameDifficulty.DIFFICULTY_NORMAL, 5000);
		/// <summary>
		/// Point target for the next game. The Max Points menu changes it, but only NewGame hands
		/// it to a Game.
		/// </summary>
		private int maxPoints = 5000;

		/// <summary>
		/// Application directory with a trailing separator. The constructor sets it, and
		/// miRegularo_Click builds the rules page URL from it.
		/// </summary>
		string path		= "./";
		/// <summary>
		/// Base step in pixels per animation frame, set by ApplyAnimSpeed.
		/// </summary>
		float MoveSpeed = 2.0f;
		
		// Selected card color for human hand
		Color selectedColor		= Color.Yellow;
		
		// Forecolor and backcolor for distance indicators
		Color compForeColor 	= Color.FromArgb(251, 175, 92);
		Color compBackColor		= Color.FromArgb(125, 72, 0);
		Color humanForeColor 	= Color.FromArgb(124, 197, 118);
		Color humanBackColor	= Color.FromArgb(0, 88, 37);

		// Table colors
		Color compTableColor	= Color.FromArgb(247, 148, 28);
		/// <summary>
		/// _DrawTable fills the whole form with the human colour first, then paints the computer
		/// colour over the top strips.
		/// </summary>
		Color humanTableColor	= Color.FromArgb(56, 181, 73);
		#endregion
		
		#region Constructor
		/// <summary>
		/// Order matters. InitializeConstants needs the size from InitializeComponent. Stored
		/// options are normalized to a menu choice before SaveOptions writes them back and applies
		/// locale, difficulty and speed. Localize runs after the locale is applied, and _Initialize
		/// runs last to create the bitmap that the Paint handler draws into.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			InitializeConstants();
			// CodeBase is a URI, so it goes through Uri.LocalPath to become a file path before the
			// directory is taken.
			path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + Path.DirectorySeparatorChar;

			string optLocale = null;
			maxPoints = 5000;
			GameDifficulty optDifficulty = GameDifficulty.DIFFICULTY_EASY;
			int optAnimSpeed = MoveSpeedNormal;
			
			// Every parameter is out, so the values assigned just above are replaced here.
			LoadOptions(out optLocale, out maxPoints, out optDifficulty, out optAnimSpeed);
			
			// A missing or unknown locale falls back to Esperanto, and that choice is saved below.
			// This includes the "Default" entry, which LoadOptions turns into null.
			if (optLocale == "fr") {
				miFrancais.Checked = true;
			} else if (optLocale == "ru") {
				miRussian.Checked = true;
			} else if (optLocale == "en") {
				miEnglish.Checked = true;
			} else {
				optLocale = "eo";
				miEsperanto.Checked = true;
			}
			
			// Only one Max Points item ends up checked. A stored value other than the four offered
			// is replaced by 5000.
			foreach (MenuItem mi in miMaxPoints.MenuItems) {
				mi.Checked = false;
			}
			switch (maxPoints) {
			case 5000:
				miMaxPoints5000.Checked = true;
				break;
			case 10000:
				miMaxPoints10000.Checked = true;
				break;
			case 20000:
				miMaxPoints20000.Checked = true;
				break;
			case 50000:
				miMaxPoints50000.Checked = true;
				break;
			default:
				miMaxPoints5000.Checked = true;
				maxPoints = 5000;
				break;
			}
			// Checks the matching difficulty item and sets Difficulty without refreshing; an
			// unknown stored level becomes easy.
			ApplyDifficulty(optDifficulty, false);
			
			// Any stored speed other than 10 or 30 is treated as normal (20) and rewritten as
			// such.
			switch (optAnimSpeed) {
			case MoveSpeedSlow:
				miAnimationSlow.Checked = true;
				miAnimationNormal.Checked = false;
				miAnimationFast.Checked = false;
				break;
			case MoveSpeedFast:
				miAnimationSlow.Checked = false;
				miAnimationNormal.Checked = false;
				miAnimationFast.Checked = true;
				break;
			default:
				miAnimationSlow.Checked = false;
				miAnimationNormal.Checked = true;
				miAnimationFast.Checked = false;
				optAnimSpeed = MoveSpeedNormal;
				break;
			}
			
			// Writes the normalized values back; the SaveOptions* methods also apply the locale,
			// difficulty and animation speed.
			SaveOptions(optLocale, maxPoints, Difficulty, optAnimSpeed);
			
			Localize();
			OnSelectChanged();
			_Initialize();
		}
		
		/// <summary>
		/// Reads the four options from HKCU\Software\SmartMilleBornes, first creating the key with
		/// defaults if it is absent. Numbers are read back through ToString and int.Parse, so a
		/// stored value that is not a whole number makes int.Parse throw. The Difficulty integer is
		/// cast to GameDifficulty without a range check; the constructor's ApplyDifficulty turns
		/// unknown values into easy.
		/// </summary>
		private void LoadOptions(out string optLocale, out int optMaxPoints, out GameDifficulty optDifficulty, out int optAnimSpeed)
		{
			OpenNETCF.Win32.RegistryKey rkSoftware = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey("Software");
			OpenNETCF.Win32.RegistryKey rkMilleBornes = rkSoftware.OpenSubKey("SmartMilleBornes");
			if (rkMilleBornes == null) {
				rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
				rkMilleBornes.SetValue("Locale", "Default");
				rkMilleBornes.SetValue("MaxPoints", 5000);
				rkMilleBornes.SetValue("Difficulty", 1);
				rkMilleBornes.SetValue("AnimSpeed", MoveSpeedNormal);
			}

			optLocale = rkMilleBornes.GetValue("Locale", "Default").ToString();
			// The "Default" marker means no chosen locale and is returned as null.
			if (optLocale == "Default") {
				optLocale = null;
			}
			optMaxPoints = int.Parse(rkMilleBornes.GetValue("MaxPoints", "5000").ToString());
			optDifficulty = (GameDifficulty)int.Parse(rkMilleBornes.GetValue("Difficulty", 1).ToString());
			optAnimSpeed = int.Parse(rkMilleBornes.GetValue("AnimSpeed", MoveSpeedNormal).ToString());
			
			rkMilleBornes.Close();
			rkSoftware.Close();
		}

		/// <summary>
		/// Each SaveOptions* call opens and closes its own registry key, so the four writes are
		/// independent of one another.
		/// </summary>
		private void SaveOptions(string optLocale, int optMaxPoints, GameDifficulty optDifficulty, int optAnimSpeed)
		{
			SaveOptionsLocale(optLocale);
			SaveOptionsMaxPoints(optMaxPoints);
			SaveOptionsDifficulty(optDifficulty);
			SaveOptionsAnimSpeed(optAnimSpeed);
		}
		
		/// <summary>
		/// Applies the locale before storing it. A null locale is stored as "Default", which
		/// LoadOptions turns back into null.
		/// </summary>
		private void SaveOptionsLocale(string optLocale)
		{
			Locale.applyLocale(optLocale);
			OpenNETCF.Win32.RegistryKey rkSoftware = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey("Software");
			OpenNETCF.Win32.RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
			if (optLocale == null) {
				optLocale = "Default";
			}
			rkMilleBornes.SetValue("Locale", optLocale);
			rkMilleBornes.Close();
			rkSoftware.Close();
		}
		
		private void SaveOptionsMaxPoints(int optMaxPoints)
		{
			OpenNETCF.Win32.RegistryKey rkSoftware = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey("Software");
			OpenNETCF.Win32.RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
			rkMilleBornes.SetValue("MaxPoints", optMaxPoints);
			rkMilleBornes.Close();
			rkSoftware.Close();
		}
		
		/// <summary>
		/// Applies the level to the running game at once and repaints, then stores it as its
		/// integer value.
		/// </summary>
		private void SaveOptionsDifficulty(GameDifficulty optDifficulty)
		{
			ApplyDifficulty(optDifficulty, true);
			OpenNETCF.Win32.RegistryKey rkSoftware = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey("Software");
			OpenNETCF.Win32.RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
			rkMilleBornes.SetValue("Difficulty", (int)optDifficulty);
			rkMilleBornes.Close();
			rkSoftware.Close();
		}
		
		/// <summary>
		/// Sets MoveSpeed for the next animation, then stores the integer setting.
		/// </summary>
		private void SaveOptionsAnimSpeed(int optAnimSpeed)
		{
			ApplyAnimSpeed(optAnimSpeed);
			
			OpenNETCF.Win32.RegistryKey rkSoftware = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey("Software");
			OpenNETCF.Win32.RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");
			rkMilleBornes.SetValue("AnimSpeed", optAnimSpeed);
			rkMilleBornes.Close();
			rkSoftware.Close();
		}
		
		
		/// <summary>
		/// Keeps exactly one difficulty item checked and pushes the level into the running game
		/// through game.applyDifficulty. Any value other than average or normal, such as an
		/// out-of-range registry integer, becomes easy. With updateGame set it also repaints and
		/// recomputes the action caption, which is shown only on easy.
		/// </summary>
		private void ApplyDifficulty(GameDifficulty dif, bool updateGame)
		{
			switch (dif) {
			case GameDifficulty.DIFFICULTY_AVERAGE:
				miDifficultyEasy.Checked = false;
				miDifficultyNormal.Checked = false;
				miDifficultyAverage.Checked = true;
				break;
			case GameDifficulty.DIFFICULTY_NORMAL:
				miDifficultyEasy.Checked = false;
				miDifficultyNormal.Checked = true;
				miDifficultyAverage.Checked = false;
				break;
			default:
				dif = GameDifficulty.DIFFICULTY_EASY;
				miDifficultyEasy.Checked = true;
				miDifficultyNormal.Checked = false;
				miDifficultyAverage.Checked = false;
				break;
			}
			this.Difficulty = dif;
			game.applyDifficulty(this.Difficulty);
			if (updateGame) {
				OnUpdateGame();
			}
		}
		
		
		/// <summary>
		/// 10, 20 and 30 give steps of 1, 2 and 3 pixels per frame; MoveCard adds a distance bonus
		/// to this.
		/// </summary>
		private void ApplyAnimSpeed(float speed)
		{
			MoveSpeed = 0.1f * speed;
		}

		#endregion

		/// <summary>
		/// Releases the locale's resources, then each bitmap before closing the stream it was read
		/// from, and finally the drawing surfaces made by _Initialize.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			Locale.Current.Close();
			
			digitalsImage.Dispose();
			digitalsImageStream.Close();
			
			playersImage.Dispose();
			playersImageStream.Close();
			
			// The road and cars bitmaps exist only when isShowRoad was set at load time.
			if (roadImage != null) {
				roadImage.Dispose();
				roadImageStream.Close();

				carsImage.Dispose();
				carsImageStream.Close();
			}
			
			_Release();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the menu tree with two top-level items. The first, miAction, acts as a play
		/// button and shows the selected card's action. The second, Menu, holds new game, options,
		/// statistics, rules, about and exit. InitializeConstants then reads the client size set
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miAction = new System.Windows.Forms.MenuItem();
			this.miMenu = new System.Windows.Forms.MenuItem();
			this.miNewNormalGame = new System.Windows.Forms.MenuItem();
			this.miNewGame = new System.Windows.Forms.MenuItem();
			this.miNewGame4 = new System.Windows.Forms.MenuItem();
			this.miNewGame3 = new System.Windows.Forms.MenuItem();
			this.miNewGame2 = new System.Windows.Forms.MenuItem();
			this.miSeparator1 = new System.Windows.Forms.MenuItem();
			this.miOptions = new System.Windows.Forms.MenuItem();
			this.miLanguage = new System.Windows.Forms.MenuItem();
			this.miEsperanto = new System.Windows.Forms.MenuItem();
			this.miDifficulty = new System.Windows.Forms.MenuItem();
			this.miDifficultyEasy = new System.Windows.Forms.MenuItem();
			this.miDifficultyNormal = new System.Windows.Forms.MenuItem();
			this.miDifficultyAverage = new System.Windows.Forms.MenuItem();
			this.miMaxPoints = new System.Windows.Forms.MenuItem();
			this.miMaxPoints5000 = new System.Windows.Forms.MenuItem();
			this.miMaxPoints10000 = new System.Windows.Forms.MenuItem();
			this.miMaxPoints20000 = new System.Windows.Forms.MenuItem();
			this.miMaxPoints50000 = new System.Windows.Forms.MenuItem();
			this.miAnimationSpeed = new System.Windows.Forms.MenuItem();
			this.miAnimationSlow = new System.Windows.Forms.MenuItem();
			this.miAnimationNormal = new System.Windows.Forms.MenuItem();
			this.miAnimationFast = new System.Windows.Forms.MenuItem();
			this.miSeparator2 = new System.Windows.Forms.MenuItem();
			this.miRegularo = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer();
			this.miEnglish = new System.Windows.Forms.MenuItem();
			this.miRussian = new System.Windows.Forms.MenuItem();
			this.miFrancais = new System.Windows.Forms.MenuItem();
			this.miStatistics = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			
			// mainMenu1
			this.mainMenu1.MenuItems.Add(this.miAction);
			this.mainMenu1.MenuItems.Add(this.miMenu);

			this.miAction.Text = "";
			this.miAction.Click += new System.EventHandler(this.miAction_Click);

			// Menu del programma
			this.miMenu.MenuItems.Add(this.miNewNormalGame);
			this.miMenu.MenuItems.Add(this.miNewGame);
			this.miMenu.MenuItems.Add(this.miSeparator1);
			this.miMenu.MenuItems.Add(this.miOptions);
			this.miMenu.MenuItems.Add(this.miSeparator2);
			this.miMenu.MenuItems.Add(this.miStatistics);
			this.miMenu.MenuItems.Add(this.miRegularo);
			this.miMenu.MenuItems.Add(this.miAbout);
			this.miMenu.MenuItems.Add(this.miExit);
			
			this.miMenu.Text = "Menu";
			
			// miNewNormalGame
			this.miNewNormalGame.Text = "New Normal 4P Game";
			this.miNewNormalGame.Click += new System.EventHandler(this.miNewNormalGame_Click);
			
			// miNewGame
			this.miNewGame.MenuItems.Add(this.miNewGame4);
			this.miNewGame.MenuItems.Add(this.miNewGame3);
			this.miNewGame.MenuItems.Add(this.miNewGame2);
			
			this.miNewGame.Text = "New Game";
			this.miNewGame.Click += new System.EventHandler(this.miNewGame_Click);
			
			// miNewGame4
			this.miNewGame4.Text = "4 players";
			this.miNewGame4.Click += new System.EventHandler(this.miNewGame4_Click);
			
			// miNewGame3
			this.miNewGame3.Text = "3 players";
			this.miNewGame3.Click += new System.EventHandler(this.miNewGame3_Click);
			
			// miNewGame2
			this.miNewGame2.Text = "2 players";
			this.miNewGame2.Click += new System.EventHandler(this.miNewGame2_Click);
			
			// miSeparator1
			this.miSeparator1.Text = "-";
			
			// miOptions
			this.miOptions.MenuItems.Add(this.miLanguage);
			this.miOptions.MenuItems.Add(this.miDifficulty);
			this.miOptions.MenuItems.Add(this.miMaxPoints);
			this.miOptions.MenuItems.Add(this.miAnimationSpeed);
			
			this.miOptions.Text = "Options";
			
			// miLanguage
			this.miLanguage.MenuItems.Add(this.miEnglish);
			this.miLanguage.MenuItems.Add(this.miEsperanto);
			this.miLanguage.MenuItems.Add(this.miFrancais);
			this.miLanguage.MenuItems.Add(this.miRussian);

			this.miLanguage.Text = "Language";
			
			// miEsperanto
			this.miEsperanto.Text = "Esperanto";
			this.miEsperanto.Click += new EventHandler(this.miDefaultLanguage_Click);
			
			// miDifficulty
			this.miDifficulty.MenuItems.Add(this.miDifficultyEasy);
			this.miDifficulty.MenuItems.Add(this.miDifficultyNormal);
			this.miDifficulty.MenuItems.Add(this.miDifficultyAverage);
			
			this.miDifficulty.Text = "Difficulty";
			
			// miDifficultyEasy
			this.miDifficultyEasy.Text = "Easy";
			this.miDifficultyEasy.Click += new System.EventHandler(this.miDifficultyEasy_Click);
			
			// miDifficultyNormal
			this.miDifficultyNormal.Text = "Normal";
			this.miDifficultyNormal.Click += new System.EventHandler(this.miDifficultyNormal_Click);
			
			// miDifficultyAverage
			this.miDifficultyAverage.Text = "Average";
			this.miDifficultyAverage.Click += new System.EventHandler(this.miDifficultyAverage_Click);
			
			// miMaxPoints
			this.miMaxPoints.MenuItems.Add(this.miMaxPoints5000);
			this.miMaxPoints.MenuItems.Add(this.miMaxPoints10000);
			this.miMaxPoints.MenuItems.Add(this.miMaxPoints20000);
			this.miMaxPoints.MenuItems.Add(this.miMaxPoints50000);
			
			this.miMaxPoints.Text = "Max Points";
			
			// miMaxPoints5000
			this.miMaxPoints5000.Text = "5000";
			this.miMaxPoints5000.Click += new System.EventHandler(this.miMaxPoints_Click);
			
			// miMaxPoints10000
			this.miMaxPoints10000.Text = "10000";
			this.miMaxPoints10000.Click += new System.EventHandler(this.miMaxPoints_Click);
			
			// miMaxPoints20000
			this.miMaxPoints20000.Text = "20000";
			this.miMaxPoints20000.Click += new System.EventHandler(this.miMaxPoints_Click);
			
			// miMaxPoints50000
			this.miMaxPoints50000.Text = "50000";
			this.miMaxPoints50000.Click += new System.EventHandler(this.miMaxPoints_Click);
			
			// miAnimationSpeed
			this.miAnimationSpeed.MenuItems.Add(this.miAnimationSlow);
			this.miAnimationSpeed.MenuItems.Add(this.miAnimationNormal);
			this.miAnimationSpeed.MenuItems.Add(this.miAnimationFast);
			
			this.miAnimationSpeed.Text = "Animation Speed";
			
			// miAnimationSlow
			this.miAnimationSlow.Text = "Slow";
			this.miAnimationSlow.Click += new System.EventHandler(this.miAnimationSlow_Click);
			
			// miAnimationNormal
			this.miAnimationNormal.Text = "Normal";
			this.miAnimationNormal.Click += new System.EventHandler(this.miAnimationNormal_Click);
			
			// miAnimationFast
			this.miAnimationFast.Text = "Fast";
			this.miAnimationFast.Click += new System.EventHandler(this.miAnimationFast_Click);
			
			// miSeparator2
			this.miSeparator2.Text = "-";
			
			// miRegularo
			this.miRegularo.Text = "Regularo";
			this.miRegularo.Click += new System.EventHandler(this.miRegularo_Click);
			
			// miAbout
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			
			// miExit
			this.miExit.Text = "Exit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);

			// timer1
			this.timer1.Enabled = true;
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

			// miEnglish
			this.miEnglish.Text = "English";
			this.miEnglish.Click += new System.EventHandler(this.miEnglish_Click);

			// miRussian
			this.miRussian.Text = "Русский";
			this.miRussian.Click += new System.EventHandler(this.miRussian_Click);

			// miFrancais
			this.miFrancais.Text = "Francais";
			this.miFrancais.Click += new System.EventHandler(this.miFrancais_Click);

			// miStatistics
			this.miStatistics.Text = "Statistics";
			this.miStatistics.Click += new System.EventHandler(this.miStatistics_Click);


			// MainForm
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "Mille Bornes";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Starts the splash form on its own thread, then builds and runs the main form on this
		/// thread once the splash is on screen. Form1_Load later closes the splash.
		/// </summary>
		[MTAThread]
		static void Main()
		{
			Thread wth = new Thread(new ThreadStart(StartSplash));
			wth.Start();			
			// Mono's drawing is not thread-safe, so the main window is built once the splash shows.
			do { Thread.Sleep(100); } while (splash == null || !splash.Visible);
			Application.Run(new MainForm());
		}
		
		/// <summary>
		/// Written by the splash thread and read by Main's wait loop and by CloseSplash, which
		/// resets it to null.
		/// </summary>
		static SplashForm splash;
		/// <summary>
		/// Runs on the splash thread. Application.Run gives the splash its own message loop there,
		/// which is why CloseSplash must go through Invoke.
		/// </summary>
		public static void StartSplash()
		{
			splash = new SplashForm();
			Application.Run(splash);

		}

		/// <summary>
		/// Starts a four-player game when none is running; otherwise passes the human player to
		/// game.HumanTurn, the same as the Return key.
		/// </summary>
		private void miAction_Click(object sender, System.EventArgs e)
		{
			if (!game.GameStarted) {
				NewGame(GameRule.GAME_RULE_4_PLAYERS);
			} else {
				game.HumanTurn(Human);
			}
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			using (AboutDlg diag = new AboutDlg())
			{
				diag.ShowDialog();
			}
		}

		private void Form1_KeyDownStub(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = true;
		}
		
		/// <summary>
		/// Keyboard play: Return acts like the action item, Left and Right step the selection, 1 to
		/// 7 pick a hand slot directly, and Up or Down toggle drop mode. Every key is marked
		/// handled, including Back and any key not listed.
		/// </summary>
		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return) {
				if (!game.GameStarted) {
					NewGame(GameRule.GAME_RULE_4_PLAYERS);
				} else {
					game.HumanTurn(Human);
				}
			} else if (e.KeyCode == Keys.Left) {
				// Range limits on SelectedCard are left to the Player class. Only the hand area is
				// invalidated, not the whole form.
				Human.SelectedCard--;
				invalidateHand();
			} else if (e.KeyCode == Keys.Right) {
				Human.SelectedCard++;
				invalidateHand();
			} else if (e.KeyCode == Keys.D1){
				Human.SelectedCard = 0;
				invalidateHand();
			} else if (e.KeyCode == Keys.D2){
				Human.SelectedCard = 1;
				invalidateHand();
			} else if (e.KeyCode == Keys.D3){
				Human.SelectedCard = 2;
				invalidateHand();
			} else if (e.KeyCode == Keys.D4){
				Human.SelectedCard = 3;
				invalidateHand();
			} else if (e.KeyCode == Keys.D5){
				Human.SelectedCard = 4;
				invalidateHand();
			} else if (e.KeyCode == Keys.D6){
				Human.SelectedCard = 5;
				invalidateHand();
			} else if (e.KeyCode == Keys.D7){
				Human.SelectedCard = 6;
				invalidateHand();
			} else if (e.KeyCode == Keys.Back){
			} else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) {
				// Drop mode is redrawn in the hand, and the action caption is recomputed as well.
				Human.IsDropCard = !Human.IsDropCard;
				invalidateHand();
				OnSelectChanged();
			}
			e.Handled = true;
		}
		
		/// <summary>
		/// Invalidates the hand strip with 5 pixels to spare on each side: 207 + 10 = 217 wide and
		/// 36 + 10 = 46 tall. This covers the selection frame drawn one pixel outside a card.
		/// </summary>
		private void invalidateHand()
		{
			this.Invalidate(new Rectangle(H_HAND_X - 5, H_HAND_Y - 5, H_HAND_WIDTH+10, CARD_HEIGHT+10));
		}

		#region UI

		/// <summary>
		/// Left empty so the background is never erased before Form1_Paint, which copies a full
		/// off-screen image over the client area anyway.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Flicker!!
		}

		/// <summary>
		/// Shows the last four decimal digits of distance in a fixed four-glyph field. Glyphs are
		/// first drawn on a foreColor buffer with white keyed out; the buffer is then drawn over a
		/// backColor box with black keyed out. White glyph pixels therefore come out in foreColor
		/// and black ones in backColor. Example: 725 becomes "0000725", and slots 3 to 0 get 5, 2,
		/// 7 and 0. A negative value puts '-' among the last four characters, and Int32.Parse
		/// throws on it.
		/// </summary>
		private void DrawDistance(Graphics g, int x, int y, int distance, Color foreColor, Color backColor)
		{
			ImageAttributes imgAttr;
			Rectangle rect;
			
			// add some 0 to get a 4 char string
			String strDist = "0000" + distance.ToString();
			
			Bitmap buffImg = new Bitmap(DIGITAL_WIDTHx4, DIGITAL_HEIGHT);
			Graphics buffGraph = Graphics.FromImage(buffImg);
			
			// hardcoded image colors
			using (SolidBrush sb = new SolidBrush(foreColor)) {
				buffGraph.FillRectangle(sb, 0, 0, buffImg.Width, buffImg.Height);
			}
			
			imgAttr = new ImageAttributes();
			imgAttr.SetColorKey(Color.White, Color.White);
			
			for (int i=3, j=strDist.Length-1; i >=0; i--, j--) {
				string chDist = strDist.Substring(j, 1);
				int num = Int32.Parse(chDist);
				rect = new Rectangle(i*DIGITAL_WIDTH, 0, DIGITAL_WIDTH, DIGITAL_HEIGHT);
				// Glyph d is read from x = 14 * d in the digits strip; the glyph for 7, for
				// example, starts at x = 98.
				buffGraph.DrawImage(digitalsImage, rect, num*(DIGITAL_WIDTH+1), 0, DIGITAL_WIDTH, DIGITAL_HEIGHT, GraphicsUnit.Pixel, imgAttr);
			}
			
			ImageAttributes imgAttr2 = new ImageAttributes();
			imgAttr2.SetColorKey(Color.Black, Color.Black);
			
			Rectangle rectFinal = new Rectangle(x, y, DIGITAL_WIDTHx4, DIGITAL_HEIGHT);
			using (SolidBrush sb = new SolidBrush(backColor)) {
				g.FillRectangle(sb, rectFinal);
			}
			g.DrawImage(buffImg, rectFinal, 0, 0, buffImg.Width, buffImg.Height, GraphicsUnit.Pixel, imgAttr2);
			
			imgAttr.Dispose();
			imgAttr2.Dispose();
			buffGraph.Dispose();
			buffImg.Dispose();
		}

		private void MoveCard(int x0, int y0, int x1, int y1, MilleBornes.Card c)
		{
			MoveCard(x0, y0, x1, y1, GetCardRect(c.Type));
		}
		
		/// <summary>
		/// Animates a card from (x0, y0) to (x1, y1) straight on the screen, blocking the UI thread
		/// for the whole move. Each frame covers the union of the old and new card rectangles. The
		/// old spot is restored from imgMemory and the card is drawn at the new spot. The rest of
		/// the buffer stays magenta, which the final keyed draw leaves transparent, so the screen
		/// there is untouched. The card never enters imgMemory, so the next repaint shows only what
		/// the game state holds.
		/// </summary>
		private void MoveCard(int x0, int y0, int x1, int y1, Rectangle srcRect)
		{
			// Brings imgMemory and the screen up to date first, since every frame restores the old
			// spot from imgMemory.
			this.Refresh();
			
			// This brush should match the background color used for the photo
			SolidBrush srcBrush = new SolidBrush(Color.Magenta);
			Rectangle rect0 = new Rectangle(x0, y0, CARD_WIDTH, CARD_HEIGHT);
			
			float x = x0;
			float y = y0;
			// When start and end coincide, dist is 0 and dx and dy become NaN. ddist then rounds
			// to 0, so the single frame uses (x1, y1) and the NaN values are never read.
			float dist = (float)Math.Sqrt(Math.Pow(x0-x1, 2)+Math.Pow(y0-y1, 2));
			float dy = (y1-y0)/dist;
			float dx = (x1-x0)/dist;
			
			// Longer trips take bigger steps. With MoveSpeed 2 and a distance of 150, step = 2 + 3
			// = 5 and ddist = 30, giving 31 frames.
			float step = MoveSpeed + (float)Math.Floor(dist / 50.0f);
			
			float Sx = step*dx;
			float Sy = step*dy;
			
			Rectangle rect1;
			
			int ddist = (int)Math.Round(dist / step);
			int xx = x0;
			int yy = y0;
			while (ddist >= 0) {
				// The last frame is placed exactly at the target, so accumulated float steps
				// cannot leave the card a pixel short.
				if (ddist == 0) {
					xx = x1;
					yy = y1;
				} else {
					xx = (int)x;
					yy = (int)y;
				}
				
				// nuova posizione
				rect1 = new Rectangle(xx, yy, CARD_WIDTH, CARD_HEIGHT);
				
				// area da disegnare
				Rectangle rectComposite = Rectangle.Union(rect0, rect1);
				
				// bitmap di appoggio
				Bitmap buffImg = new Bitmap(rectComposite.Width, rectComposite.Height);

				// graphic context di appoggio
				Graphics buffGraph = Graphics.FromImage(buffImg);

				// area di colore per lo sfondo
				buffGraph.FillRectangle(srcBrush, 0, 0, rectComposite.Width, rectComposite.Height);

				// area sorgente dall'img deskip
				Rectangle compRect0 = new Rectangle(rect0.X - rectComposite.X, rect0.Y - rectComposite.Y, rect0.Width, rect0.Height);

				// area di destinazione sul bitmap di appoggio
				Rectangle compRect1 = new Rectangle(rect1.X - rectComposite.X, rect1.Y - rectComposite.Y, rect1.Width, rect1.Height);

				// disegna l'img deskip sul bitmp di appoggio
				buffGraph.DrawImage(imgMemory, compRect0, rect0, GraphicsUnit.Pixel);
				
				// disegna l'img deckstack sul bitmap di appoggio
				buffGraph.DrawImage(Locale.Current.CardsImageBitmap, compRect1, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, attrMagentaMagenta);

				// disegna il bitmap di appoggio sullo schermo
				gPhys.DrawImage(buffImg, rectComposite, 0, 0, buffImg.Width, buffImg.Height, GraphicsUnit.Pixel, attrMagentaMagenta);
				
				// rilascia risorse
				buffGraph.Dispose();
				buffImg.Dispose();
				
				// destinazione = sorgente allo step successivo
				rect0 = new Rectangle(xx, yy, CARD_WIDTH, CARD_HEIGHT);
				x += Sx;
				y += Sy;
				ddist--;
				
				// The pause per frame is 10 ms at every speed setting; the chosen speed only changes
				// the step length.
				Thread.Sleep(10);
			}
		}
		
		/// <summary>
		/// imgMemory is the off-screen copy of the whole client area that Paint draws through gImg.
		/// gPhys draws straight on the form and is used only by MoveCard.
		/// </summary>
		Bitmap imgMemory;
		Graphics gImg;
		Graphics gPhys;
		
		/// <summary>
		/// Creates the drawing surfaces at the current client size. It must run before the first
		/// paint or animation, and _Release frees them. Every draw that passes attrMagentaMagenta
		/// treats magenta as transparent.
		/// </summary>
		private void _Initialize()
		{
			imgMemory = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
			gImg = Graphics.FromImage(imgMemory);
			
			// Physic graphic context for the current form
			gPhys = this.CreateGraphics();

			//cmap logic
			attrMagentaMagenta = new ImageAttributes();
			attrMagentaMagenta.SetColorKey(Color.Magenta, Color.Magenta);
			
		}
		
		private void _Release()
		{
			gPhys.Dispose();
			gImg.Dispose();
			imgMemory.Dispose();
		}
		
		private Rectangle GetCardRect(MilleBornes.Card.CardType ct)
		{
			return GetCardRect((int)ct);
		}
		
		/// <summary>
		/// The card sheet holds five 27 x 36 cells per row, counted left to right, then top to
		/// bottom. Example: card 13 is row 2, column 3, at (81, 72). The CardType overload uses the
		/// enum's integer value as this index.
		/// </summary>
		private Rectangle GetCardRect(int cardNum)
		{
			int i = cardNum / 5;
			int j = cardNum - 5*i;
			return new Rectangle(j*CARD_WIDTH, i*CARD_HEIGHT, CARD_WIDTH, CARD_HEIGHT);
		}
		
		/// <summary>
		/// A null card draws nothing, so empty piles and hand slots show plain table.
		/// </summary>
		private void DrawCard(Graphics g, int x, int y, MilleBornes.Card c)
		{
			if (c == null)
				return;
			
			Rectangle rect = GetCardRect(c.Type);
			Rectangle rectFinal = new Rectangle(x, y, CARD_WIDTH, CARD_HEIGHT);
			g.DrawImage(Locale.Current.CardsImageBitmap, rectFinal, rect.X, rect.Y, rect.Width, rect.Height, GraphicsUnit.Pixel, attrMagentaMagenta);
		}
		
		/// <summary>
		/// Draws a black cross inset 2 pixels, used on invalid pile cards and on the selected card
		/// in drop mode.
		/// </summary>
		private void DrawInvalidCard(Graphics g, int x, int y)
		{
			Pen p = new Pen(Color.Black);
			g.DrawLine(p, x + 2, y + 2, x + CARD_WIDTH - 2, y + CARD_HEIGHT - 2);
			g.DrawLine(p, x + CARD_WIDTH  - 2, y + 2, x + 2, y + CARD_HEIGHT - 2);
			p.Dispose();
		}
		
		/// <summary>
		/// Draws nothing while the safety is not in play. Example: an offset of 3 gives row 1,
		/// column 1, read from (108 + 14 - 1, 108 + 18) = (121, 126). The -1 on the second column
		/// fits two 14-pixel icons into the 27-pixel cell.
		/// </summary>
		private void DrawSafetyState(Graphics g, int x, int y, bool state, MilleBornes.Card.CardType ct)
		{
			if (state) {
				// GetCardRect(19) is cell row 3, column 4, at (108, 108). The small safety icons
				// are taken from it as a 2 x 2 grid, indexed from the first safety card type upward.
				Rectangle rect = GetCardRect(19);
				int num = ct - CardType.SAFETY_CARD_DRIVING_ACE;
				int row = num/2;
				int col = num - 2*row;
				Rectangle rectFinal = new Rectangle(x, y, CARD_SMALL_SAFETY_WIDTH, CARD_SMALL_SAFETY_HEIGHT);
				g.DrawImage(Locale.Current.CardsImageBitmap, rectFinal, rect.X + col * CARD_SMALL_SAFETY_WIDTH - (col > 0 ? 1 : 0), rect.Y + row * CARD_SMALL_SAFETY_HEIGHT, CARD_SMALL_SAFETY_WIDTH, CARD_SMALL_SAFETY_HEIGHT, GraphicsUnit.Pixel, attrMagentaMagenta);
			}
		}
		
		/// <summary>
		/// Picks one of six frames in the players strip: 0 for the human, 2 for the human's partner
		/// and 4 for team 2, plus 1 when that player has the turn. Example: a team 2 player on turn
		/// uses frame 5, read from x = 75.
		/// </summary>
		private void DrawPlayer(Graphics g, int x, int y, int team, bool human, bool selected)
		{
			int num = 0;
			if (team == 2) {
				num = 4;
			} else if (!human) {
				num = 2;
			}
			if (selected)
				num++;
			Rectangle rect = new Rectangle(num * AVATAR_WIDTH, 0, AVATAR_WIDTH, AVATAR_HEIGHT);
			Rectangle rectFinal = new Rectangle(x, y, AVATAR_WIDTH, AVATAR_HEIGHT);
			g.DrawImage(playersImage, rectFinal, rect, GraphicsUnit.Pixel);
		}
		
		/// <summary>
		/// Draws the background layers into imgMemory. The order is: table colours and divider
		/// lines, the upper table image, the road and cars, the lower table image at Y02, then
		/// avatars and the drop pile. The two table methods draw over this, so it must run first.
		/// </summary>
		private void _DrawTable()
		{
			using (SolidBrush sb = new SolidBrush(humanTableColor)) {
				gImg.FillRectangle(sb, 0, 0, this.Width, this.Height);
			}
			using (SolidBrush sb = new SolidBrush(compTableColor)) {
				gImg.FillRectangle(sb, 0, 0, 0 + this.Width, Y00);
				gImg.FillRectangle(sb, 0, Y00, 0 + X00, HH1);
				gImg.FillRectangle(sb, X00 + WORKAREA_WIDTH, 0 , this.Width - X00 - WORKAREA_WIDTH, Y00 + HH2);
			}
			using (Pen aPen = new Pen(Color.Black)) {
				gImg.DrawLine(aPen, 0, Y00 + HH1, this.Width / 2, Y00 + HH1);
				gImg.DrawLine(aPen, this.Width / 2, Y00 + HH2, this.Width, Y00 + HH2);	
			}

			// The upper AH1 rows of the table image fill the top of the work area. The rest is
			// drawn at Y02, so any extra client height falls between the two parts.
			gImg.DrawImage(Locale.Current.TableImageBitmap, new Rectangle(X00, Y00, WORKAREA_WIDTH, AH1), new Rectangle(0, 0, Locale.Current.TableImageBitmap.Width, AH1), GraphicsUnit.Pixel);
			
			if (isShowRoad) {
				if (isLandscape) {
					int X = X00 + WORKAREA_WIDTH;
					gImg.DrawImage(roadImage, X, 0);
					_DrawCars(X, 0);
				} else {
					// isPortrait
					int Y = Y00 + AH1 + (this.ClientSize.Height - WORKAREA_HEIGHT - roadImage.Height) / 2;
					gImg.DrawImage(roadImage, 0, Y);
					_DrawCars(0, Y);
				}
			}
			
			gImg.DrawImage(Locale.Current.TableImageBitmap, new Rectangle(X00, Y02, WORKAREA_WIDTH, AH2-AH1+54), new Rectangle(0, AH1, Locale.Current.TableImageBitmap.Width, Locale.Current.TableImageBitmap.Height - AH1), GraphicsUnit.Pixel);
			
			DrawPlayer(gImg, H_PLAYER_1_X, H_PLAYER_1_Y, 1, true, game.TurnPlayer == 1);
			
			DrawPlayer(gImg, C_PLAYER_2_X, C_PLAYER_2_Y, 2, false, game.TurnPlayer == 2);
			// Player 4 is drawn from three players upward and player 3 only with four; these
			// comparisons treat GameRule values as ordered by player count.
			if (game.Rule > GameRule.GAME_RULE_2_PLAYERS) {
				DrawPlayer(gImg, C_PLAYER_4_X, C_PLAYER_4_Y, 2, false, game.TurnPlayer == 4);
				if (game.Rule > GameRule.GAME_RULE_3_PLAYERS) {
					DrawPlayer(gImg, H_PLAYER_3_X, H_PLAYER_3_Y, 1, false, game.TurnPlayer == 3);
				}
			}
			DrawCard(gImg, DROP_ZONE_X, DROP_ZONE_Y, game.DropCard);
		}

		/// <summary>
		/// Places the human and computer cars along the road from each side's total plus its score
		/// in the current round. In landscape the 9 x 15 sprites run down two lanes at x + 3 and x
		/// + 18; in portrait the 15 x 9 sprites run across at y + 3 and y + 18.
		/// </summary>
		private void _DrawCars(int x, int y)
		{
			Rectangle rectH, rectC;
			int x0, y0, x1, y1;
			if (isLandscape) {
				rectH = new Rectangle(0, 0, 9, 15);
				rectC = new Rectangle(9, 0, 9, 15);
				x0 = x + 3;
				y0 = calculateDistPixels(y, this.ClientSize.Height, totalHScore + game.TemporaryTurnHumanScore.Score);
				_DrawCar(x0, y0, rectH);
				x1 = x + 18;
				y1 = calculateDistPixels(y, this.ClientSize.Height, totalCScore + game.TemporaryTurnCompScore.Score);
				_DrawCar(x1, y1, rectC);
			} else {
				// isPortrait
				rectH = new Rectangle(0, 15, 15, 9);
				rectC = new Rectangle(0, 24, 15, 9);
				y0 = y + 3;
				x0 = calculateDistPixels(x, this.ClientSize.Width, totalHScore + game.TemporaryTurnHumanScore.Score);
				_DrawCar(x0, y0, rectH);
				y1 = y + 18;
				x1 = calculateDistPixels(x, this.ClientSize.Width, totalCScore + game.TemporaryTurnCompScore.Score);
				_DrawCar(x1, y1, rectC);
			}
		}

		/// <summary>
		/// Maps a score to a car position along a road of length d starting at c0, keeping a
		/// 3-pixel margin and room for a 15-pixel car. Scores are capped at GameMaxScore, and a
		/// higher score moves the car toward c0. Example: d = 320 and a maximum of 5000 give l =
		/// 299. Score 0 puts the car at c0 + 302, score 2500 at c0 + 3 + (299 - 149) = c0 + 153,
		/// and 5000 or more at c0 + 3.
		/// </summary>
		private int calculateDistPixels(int c0, int d, int score)
		{
			int b = 3;
			int l = d - 2 * b - 15;
			return c0 + b + (l - ((score < game.GameMaxScore) ? score : game.GameMaxScore) * l / game.GameMaxScore);
		}
				
		private void _DrawCar(int x, int y, Rectangle carRect)
		{
			gImg.DrawImage(carsImage,
			               new Rectangle(x, y, carRect.Width, carRect.Height),
			               carRect.X, carRect.Y, carRect.Width, carRect.Height,
			               GraphicsUnit.Pixel, attrMagentaMagenta);
		}
		
		/// <summary>
		/// Draws the computer team's piles, safeties, distance counter and status dot at the C_
		/// positions.
		/// </summary>
		private void _DrawCompTable()
		{
			MilleBornes.Table TableTwo = game.TableTwo;
			DrawCard		(gImg, C_BATTLE_X, C_BATTLE_Y, TableTwo.BattleCard);
			if (TableTwo.isInvalidBattleCard) {
				DrawInvalidCard(gImg, C_BATTLE_X, C_BATTLE_Y);
			}
			
			DrawCard		(gImg, C_LIMIT_X, C_LIMIT_Y, TableTwo.SpeedLimitCard);
			if (TableTwo.isInvalidSpeedLimitCard) {
				DrawInvalidCard(gImg, C_LIMIT_X, C_LIMIT_Y);
			}
			DrawSafetyState	(gImg, C_SAFETY_A_X, C_SAFETY_A_Y, TableTwo.hasDrivingAce, CardType.SAFETY_CARD_DRIVING_ACE);
			DrawSafetyState	(gImg, C_SAFETY_P_X, C_SAFETY_P_Y, TableTwo.hasPunctureProof, CardType.SAFETY_CARD_PUNCTURE_PROOF);
			DrawSafetyState	(gImg, C_SAFETY_E_X, C_SAFETY_E_Y, TableTwo.hasExtraTank, CardType.SAFETY_CARD_EXTRA_TANK);
			DrawSafetyState	(gImg, C_SAFETY_G_X, C_SAFETY_G_Y, TableTwo.hasRightOfWay, CardType.SAFETY_CARD_RIGHT_OF_WAY);
			DrawCard		(gImg, C_DISTANCE_X, C_DISTANCE_Y, TableTwo.DistanceCard);
			DrawDistance	(gImg, C_DISTANCE_INDICATOR_X, C_DISTANCE_INDICATOR_Y, TableTwo.Distance, compForeColor, compBackColor);
			DrawStatus		(gImg, C_STATUS_INDICATOR_X, C_STATUS_INDICATOR_Y, TableTwo);
		}
		
		/// <summary>
		/// Uses the same layout as the computer side at the H_ positions, plus the hand. Empty hand
		/// slots are skipped but keep their place, because a slot's x comes from its index.
		/// </summary>
		private void _DrawHumanTable()
		{
			MilleBornes.Table TableOne = game.TableOne;
			DrawCard		(gImg, H_BATTLE_X, H_BATTLE_Y, TableOne.BattleCard);
			if (TableOne.isInvalidBattleCard) {
				DrawInvalidCard(gImg, H_BATTLE_X, H_BATTLE_Y);
			}
			
			DrawCard		(gImg, H_LIMIT_X, H_LIMIT_Y, TableOne.SpeedLimitCard);
			if (TableOne.isInvalidSpeedLimitCard) {
				DrawInvalidCard(gImg, H_LIMIT_X, H_LIMIT_Y);
			}
			DrawSafetyState	(gImg, H_SAFETY_A_X, H_SAFETY_A_Y, TableOne.hasDrivingAce, CardType.SAFETY_CARD_DRIVING_ACE);
			DrawSafetyState	(gImg, H_SAFETY_P_X, H_SAFETY_P_Y, TableOne.hasPunctureProof, CardType.SAFETY_CARD_PUNCTURE_PROOF);
			DrawSafetyState	(gImg, H_SAFETY_E_X, H_SAFETY_E_Y, TableOne.hasExtraTank, CardType.SAFETY_CARD_EXTRA_TANK);
			DrawSafetyState	(gImg, H_SAFETY_G_X, H_SAFETY_G_Y, TableOne.hasRightOfWay, CardType.SAFETY_CARD_RIGHT_OF_WAY);
			DrawCard		(gImg, H_DISTANCE_X, H_DISTANCE_Y, TableOne.DistanceCard);
			DrawDistance	(gImg, H_DISTANCE_INDICATOR_X, H_DISTANCE_INDICATOR_Y, TableOne.Distance, humanForeColor, humanBackColor);
			
			MilleBornes.Card[] humanHandArray = Human.Hand;
			for (int slot = 0; slot < humanHandArray.Length; slot++) {
				MilleBornes.Card handCard = humanHandArray[slot];
				if (handCard != null) {
					DrawCard(gImg, H_HAND_X + slot * (CARD_WIDTH + H_HAND_DX), H_HAND_Y, handCard);
				}
			}
			Pen selectedPen = new Pen(selectedColor, 2.0f);
			// The frame's position follows SelectedCard; slot 2, for example, starts at H_HAND_X -
			// 1 + 60.
			int selX = H_HAND_X - 1 + Human.SelectedCard * (CARD_WIDTH + H_HAND_DX);
			int selY = H_HAND_Y - 1;
			// The frame is one pixel larger than a card each way, matching the one-pixel offset of
			// selX and selY.
			Rectangle selRect = new Rectangle(selX, selY, CARD_WIDTH+1, CARD_HEIGHT+1);
			gImg.DrawRectangle(selectedPen, selRect);
			selectedPen.Dispose();
			if (Human.IsDropCard) {
				DrawInvalidCard(gImg, selX, selY);
			}
			DrawStatus(gImg, H_STATUS_INDICATOR_X, H_STATUS_INDICATOR_Y, TableOne);
		}
		
		/// <summary>
		/// Colours the status dot. It is lime when the table can move, or when there is no battle
		/// card and right of way is held. It is yellow when the battle card is a remedy or marked
		/// invalid, and red otherwise. The black start value is always replaced.
		/// </summary>
		private void DrawStatus(Graphics g, int x, int y, MilleBornes.Table t)
		{
			Color c = Color.Black;
			if (t.canMove) {
				c = Color.Lime;
			} else if (t.BattleCard != null) {
				if (t.BattleCard.isRemedy 
				    || t.isInvalidBattleCard) {
					c = Color.Yellow;
				} else {
					c = Color.Red;
				}
			} else if (t.hasRightOfWay) {
				c = Color.Lime;
			} else {
				c = Color.Red;
			}
			SolidBrush sb = new SolidBrush(c);
			g.FillEllipse(sb, x, y, STATUS_DIAMETER, STATUS_DIAMETER);
			sb.Dispose();
		}

		

		/// <summary>
		/// Rebuilds imgMemory in layer order: background and avatars first, then both tables.
		/// </summary>
		private void _RefreshScreen()
		{
			this._DrawTable();
			this._DrawCompTable();
			this._DrawHumanTable();
		}
		
		/// <summary>
		/// Turns the decision available for the selected card into a localized caption for the
		/// first top-level menu item, with ACTION_NONE for any other decision. Only the easy level
		/// shows this hint; other levels show a single space.
		/// </summary>
		public void OnSelectChanged()
		{
			string actionName = Locale.Current.GetString("ACTION_NONE");
			
			MilleBornes.Player.CardDecision selectedDecision = Human.SelectedCardAvailableDecision;
			
			if (selectedDecision == MilleBornes.Player.CardDecision.CARD_DECISION_ATTACK) {
				actionName = Locale.Current.GetString("ACTION_ATTACK");
			} else if (selectedDecision == MilleBornes.Player.CardDecision.CARD_DECISION_DISTANCE) {
				actionName = Locale.Current.GetString("ACTION_MOVE");
			} else if (selectedDecision == MilleBornes.Player.CardDecision.CARD_DECISION_DROP) {
				actionName = Locale.Current.GetString("ACTION_DROP");
			} else if (selectedDecision == MilleBornes.Player.CardDecision.CARD_DECISION_REMEDY) {
				actionName = Locale.Current.GetString("ACTION_REMEDY");
			} else if (selectedDecision == MilleBornes.Player.CardDecision.CARD_DECISION_SAFETY) {
				actionName = Locale.Current.GetString("ACTION_SAFETY");
			}
			
			if (Difficulty == GameDifficulty.DIFFICULTY_EASY) {
				mainMenu1.MenuItems[0].Text = actionName;
			} else {
				mainMenu1.MenuItems[0].Text = " ";
			}
		}
		
		/// <summary>
		/// Refresh repaints at once, which rebuilds imgMemory; the action caption is then
		/// recomputed for the new state.
		/// </summary>
		public void OnUpdateGame()
		{
			this.Refresh();
			OnSelectChanged();
		}

		/// <summary>
		/// Shows the final state, then the end-of-round dialog. Yes starts another round that keeps
		/// the totals; any other answer starts a new game with the same rule. Always returns true
		/// to the game.
		/// </summary>
		public bool OnEndGame()
		{
			OnUpdateGame();
			using (EndGameDialog diag = new EndGameDialog(this, game)) {
				DialogResult dialogResult = diag.ShowDialog();
				if (dialogResult == DialogResult.Yes) {
					// New round
					ContinueGame();
				} else {
					NewGame(game.Rule);
				}
				return true;
			}
		}
		
		/// <summary>
		/// Repaints, then draws message row messageNum straight on the screen and blocks the UI
		/// thread for time milliseconds. The message never enters imgMemory, so the next repaint
		/// removes it.
		/// </summary>
		private void ShowTextMessage(int messageNum, int time)
		{
			OnUpdateGame();
			using (Graphics g = this.CreateGraphics()) {
				g.DrawImage(Locale.Current.MessagesImageBitmap, MESSAGE_X, MESSAGE_Y, new Rectangle(0, MESSAGE_H*messageNum, MESSAGE_W, MESSAGE_H), GraphicsUnit.Pixel);
			}
			Thread.Sleep(time);
		}
		
		/// <summary>
		/// Replaces the game with a fresh one using the current difficulty and point target, and
		/// clears the score totals. The form's handlers are wired before game.NewGame, so any event
		/// raised from then on reaches this form.
		/// </summary>
		public void NewGame(GameRule gameRule)
		{
			game = new MilleBornes.Game(gameRule, gameDifficulty, maxPoints);
			totalHScore = 0;
			totalCScore = 0;
			_InitializeGame();
			
			game.ClearPlayers();
			game.NewGame();
			
			OnUpdateGame();
		}
		
		/// <summary>
		/// Starts another round of the same game. The totals are read from the game before
		/// game.ContinueGame runs, and the screen is refreshed both before and after it.
		/// </summary>
		public void ContinueGame()
		{
			game.ClearPlayers();
			
			totalHScore = game.TotalHumanScore;
			totalCScore = game.TotalCompScore;
			
			OnUpdateGame();
			
			game.ContinueGame();
			
			OnUpdateGame();
		}
		
		/// <summary>
		/// Shows message 2 over the table for one second, then repaints to clear it.
		/// </summary>
		public void OnAnimateCoupFourre()
		{
			OnUpdateGame();
			ShowTextMessage(2, 1000);
			OnUpdateGame();
		}
		
		/// <summary>
		/// Works out where a played card starts and ends, then animates it with MoveCard. A card
		/// starts at the selected hand slot for the human and at player 3's avatar for the partner.
		/// For team 2 it starts at player 2's avatar, or otherwise player 4's.
		/// </summary>
		public void OnAnimateDecision(MilleBornes.Player p, MilleBornes.Card c, MilleBornes.Player.CardDecision decision)
		{
			int x0 = 0, y0 = 0;
			if (p.isHumanPlayer) {
				// human hand card position
				x0 = H_HAND_X + Human.SelectedCard * (CARD_WIDTH + H_HAND_DX);
				y0 = H_HAND_Y;
			} else if (p.Team == 1) {
				// partner avatar
				x0 = H_PLAYER_3_X;
				y0 = H_PLAYER_3_Y;
			} else {
				if (p.PlayerNum == 2) {
					// computer avatar #1
					x0 = C_PLAYER_2_X;
					y0 = C_PLAYER_2_Y;
				} else {
					// computer avatar #2
					x0 = C_PLAYER_4_X;
					y0 = C_PLAYER_4_Y;
				}
			}
			
			
			// Distance and safety cards go to the player's own team. Attacks go to the other
			// team's limit or battle pile. Remedies go to the own limit pile for an end of limit
			// and to the own battle pile otherwise, and drops go to the shared pile. x1 and y1
			// stay 0 for any other decision.
			int x1 = 0, y1 =0;
			if (decision == MilleBornes.Player.CardDecision.CARD_DECISION_DISTANCE) {
				x1 = p.Team == 1 ? H_DISTANCE_X : C_DISTANCE_X;
				y1 = p.Team == 1 ? H_DISTANCE_Y : C_DISTANCE_Y;
			} else if (decision == MilleBornes.Player.CardDecision.CARD_DECISION_ATTACK) {
				if (c.isHazardSpeedLimit) {
					x1 = p.Team == 1 ? C_LIMIT_X : H_LIMIT_X;
					y1 = p.Team == 1 ? C_LIMIT_Y : H_LIMIT_Y;
				} else {
					x1 = p.Team == 1 ? C_BATTLE_X : H_BATTLE_X;
					y1 = p.Team == 1 ? C_BATTLE_Y : H_BATTLE_Y;
				}
			} else if (decision == MilleBornes.Player.CardDecision.CARD_DECISION_REMEDY) {
				if (c.isRemedyEndOfLimit) {
					x1 = p.Team == 1 ? H_LIMIT_X : C_LIMIT_X;
					y1 = p.Team == 1 ? H_LIMIT_Y : C_LIMIT_Y;
				} else {
					x1 = p.Team == 1 ? H_BATTLE_X : C_BATTLE_X;
					y1 = p.Team == 1 ? H_BATTLE_Y : C_BATTLE_Y;
				}
			} else if (decision == MilleBornes.Player.CardDecision.CARD_DECISION_SAFETY) {
				x1 = p.Team == 1 ? H_SAFETY_X : C_SAFETY_X;
				y1 = p.Team == 1 ? H_SAFETY_Y : C_SAFETY_Y;
			} else if (decision == MilleBornes.Player.CardDecision.CARD_DECISION_DROP) {
				x1 = DROP_ZONE_X;
				y1 = DROP_ZONE_Y;
			}
			
			MoveCard(x0, y0, x1, y1, c);
		}
		
		// handlers
		private void Form1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Rebuilds the whole off-screen image on every paint and copies it in one draw. The
			// paint graphics is clipped to the invalidated region, such as the hand area from
			// invalidateHand.
			_RefreshScreen();
			e.Graphics.DrawImage(imgMemory, 0, 0);
		}

		/// <summary>
		/// The splash belongs to the splash thread, so KillMe runs there through Invoke before the
		/// form is disposed. Setting splash to null makes later calls, such as the one from
		/// OnClosing, return at once.
		/// </summary>
		private void CloseSplash()
		{
			if (splash == null)
				return;

			splash.Invoke(new EventHandler(splash.KillMe));
			splash.Dispose();
			splash = null;
		}
		
		/// <summary>
		/// Loads the embedded digit and avatar images. When the road is shown it also loads the car
		/// image and picks road_L in landscape or road_N otherwise. The three-second sleep keeps
		/// the splash up before CloseSplash and blocks this thread meanwhile.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			digitalsImageStream = System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("SmartMilleBornes.images.digitals.gif");
			digitalsImage = new Bitmap(digitalsImageStream);

			playersImageStream = System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("SmartMilleBornes.images.players.gif");
			playersImage = new Bitmap(playersImageStream);
			
			if (isShowRoad) {
				roadImageStream = System.Reflection.Assembly.GetExecutingAssembly().
					GetManifestResourceStream("SmartMilleBornes.images." + (isLandscape ? "road_L" : "road_N") + ".gif");
				roadImage = new Bitmap(roadImageStream);
				
				carsImageStream = System.Reflection.Assembly.GetExecutingAssembly().
					GetManifestResourceStream("SmartMilleBornes.images.cars.gif");
				carsImage = new Bitmap(carsImageStream);
			}
			
			Thread.Sleep(3000);
			CloseSplash();
		}
		
		/// <summary>
		/// Subscribes this form to the current game's events and to the human player's selection
		/// changes. NewGame calls it for each new Game object.
		/// </summary>
		private void _InitializeGame()
		{
			game.EndGame += new MilleBornes.Game.EndGameHandler(this.OnEndGame);
			game.UpdateGame += new MilleBornes.Game.UpdateGameHandler(this.OnUpdateGame);
			game.AnimateDecision += new MilleBornes.Game.AnimateDecisionHandler(this.OnAnimateDecision);
			game.AnimateCoupFourre += new MilleBornes.Game.AnimateCoupFourreHandler(this.OnAnimateCoupFourre);
			game.SaveWinStatistics += new MilleBornes.Game.SaveWinStatisticsHandler(this.OnSaveWinStatistics);
			Human.SelectedCardChanged += new MilleBornes.Player.SelectedCardChangedHandler(this.OnSelectChanged);
		}
		
		/// <summary>
		/// Closes the splash if the form closes while it is still open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			CloseSplash();
			base.OnClosing(e);
		}

		private void miExit_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

		private void miNewGame_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Puts the current time into the title; the timer ticks every 5000 ms.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			this.Text = "SMB QVGA (" + DateTime.Now.ToString("HH:mm") + ")";
		}
		
// --------------------------------------------------
		#region Localization
		
		private System.Windows.Forms.MenuItem miEnglish;
		private System.Windows.Forms.MenuItem miFrancais;
		private System.Windows.Forms.MenuItem miRussian;
		private System.Windows.Forms.MenuItem miStatistics;

		/// <summary>
		/// Reloads each language-dependent menu caption from Locale.Current. The Max Points items
		/// keep the numeric text that miMaxPoints_Click parses, and the next OnSelectChanged
		/// overwrites the action item's caption.
		/// </summary>
		public void Localize()
		{
			miMenu.Text = Locale.Current.GetString("MENU_MENU");

			miAction.Text = Locale.Current.GetString("MENU_ACTION_EMPTY");
			
			miNewGame.Text = Locale.Current.GetString("MENU_NEW_GAME");
			miNewNormalGame.Text = Locale.Current.GetString("MENU_NEW_NORMAL_GAME");
			miNewGame2.Text = Locale.Current.GetString("MENU_NEW_GAME_2");
			miNewGame3.Text = Locale.Current.GetString("MENU_NEW_GAME_3");
			miNewGame4.Text = Locale.Current.GetString("MENU_NEW_GAME_4");

			miExit.Text = Locale.Current.GetString("MENU_EXIT");
			
			miOptions.Text = Locale.Current.GetString("MENU_OPTIONS");
			miLanguage.Text = Locale.Current.GetString("MENU_LANGUAGE");
			miMaxPoints.Text = Locale.Current.GetString("MENU_MAXPOINTS");
			miDifficulty.Text = Locale.Current.GetString("MENU_DIFFICULTY");
			miDifficultyEasy.Text = Locale.Current.GetString("MENU_DIFFICULTY_EASY");
			miDifficultyNormal.Text = Locale.Current.GetString("MENU_DIFFICULTY_NORMAL");
			miDifficultyAverage.Text = Locale.Current.GetString("MENU_DIFFICULTY_AVERAGE");
			
			miAbout.Text = Locale.Current.GetString("MENU_ABOUT");
			miRegularo.Text = Locale.Current.GetString("MENU_RULES");
			
			miAnimationSpeed.Text = Locale.Current.GetString("MENU_ANIMATION_SPEED");
			miAnimationSlow.Text = Locale.Current.GetString("MENU_ANIMATION_SPEED_SLOW");
			miAnimationNormal.Text = Locale.Current.GetString("MENU_ANIMATION_SPEED_NORMAL");
			miAnimationFast.Text = Locale.Current.GetString("MENU_ANIMATION_SPEED_FAST");
			
			miStatistics.Text = Locale.Current.GetString("MENU_STATS");
		}

		
		/// <summary>
		/// Switches language and skin. Painting is unhooked meanwhile, because the drawing methods
		/// read their card, table and message bitmaps from Locale.Current. On a
		/// BadSkinFormatException the message is shown and applyLocale(null) is loaded instead.
		/// Painting is then hooked back and the form repainted.
		/// </summary>
		private void ApplyLocale(string localeFile, MenuItem sender)
		{
			this.Paint -= new PaintEventHandler(this.Form1_Paint);
			try {
				Locale.applyLocale(localeFile);
			} catch (BadSkinFormatException bsfe) {
				MessageBox.Show(bsfe.Message);
				Locale.applyLocale(null);
			}
			Localize();
			checkSelectedLocale(sender);
			OnSelectChanged();
			this.Paint += new PaintEventHandler(this.Form1_Paint);
			this.Refresh();
		}

		/// <summary>
		/// Checks only the chosen language item, radio style.
		/// </summary>
		private void checkSelectedLocale(MenuItem mi)
		{
			foreach (MenuItem tmi in miLanguage.MenuItems) {
				tmi.Checked = tmi == mi;
			}
		}
		
		/// <summary>
		/// Read-only pair of a display name and a locale file name.
		/// </summary>
		public class LocaleInfo
		{
			private string name;
			private string file;
			
			public LocaleInfo(string name, string file)
			{
				this.name = name;
				this.file = file;
			}

			public string Name { get { return name; } }
			public string File { get { return file; } }
		}
		
		#endregion
// --------------------------------------------------

		#region New Game like options
		
		private void miNewGame2_Click(object sender, System.EventArgs e)
		{
			NewGame(GameRule.GAME_RULE_2_PLAYERS);
		}

		private void miNewGame3_Click(object sender, System.EventArgs e)
		{
			NewGame(GameRule.GAME_RULE_3_PLAYERS);
		}

		private void miNewGame4_Click(object sender, System.EventArgs e)
		{
			NewGame(GameRule.GAME_RULE_4_PLAYERS);
		}
		
		private void miNewNormalGame_Click(object sender, System.EventArgs e)
		{
			NewGame(GameRule.GAME_RULE_4_PLAYERS);
		}
		
		/// <summary>
		/// The item's own text is the point value, such as "10000". The new target is stored at
		/// once but reaches a game only at the next NewGame; the running game keeps its own.
		/// </summary>
		private void miMaxPoints_Click(object sender, System.EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			
			foreach (MenuItem tmi in miMaxPoints.MenuItems) {
				tmi.Checked = false;
			}
			mi.Checked = true;
			
			maxPoints = int.Parse(mi.Text);
			SaveOptionsMaxPoints(maxPoints);
		}
		
		/// <summary>
		/// Difficulty changes reach the running game immediately through SaveOptionsDifficulty.
		/// </summary>
		private void miDifficultyEasy_Click(object sender, System.EventArgs e)
		{
			SaveOptionsDifficulty(GameDifficulty.DIFFICULTY_EASY);
		}
		
		private void miDifficultyNormal_Click(object sender, System.EventArgs e)
		{
			SaveOptionsDifficulty(GameDifficulty.DIFFICULTY_NORMAL);
		}
		
		private void miDifficultyAverage_Click(object sender, System.EventArgs e)
		{
			SaveOptionsDifficulty(GameDifficulty.DIFFICULTY_AVERAGE);
		}

		private GameDifficulty Difficulty		{ get { return gameDifficulty; } set { gameDifficulty = value; } }
		
		#endregion
		/// <summary>
		/// Adds one to HumanWin, CompWin or NobodyWin in the registry, depending on which score is
		/// higher; a tie counts as NobodyWin. It then counts the game under a registry value named
		/// after the computer players' strategies, joined with dots in the game's enumeration
		/// order. Each strategy line-up thus gets its own counter.
		/// </summary>
		private void OnSaveWinStatistics(int humanScore, int compScore)
		{
			OpenNETCF.Win32.RegistryKey rkSoftware = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey("Software");
			OpenNETCF.Win32.RegistryKey rkMilleBornes = rkSoftware.CreateSubKey("SmartMilleBornes");

			// CompWin counter
			int nCompWin = int.Parse(rkMilleBornes.GetValue("CompWin", "0").ToString());

			// HumanWin counter
			int nHumanWin = int.Parse(rkMilleBornes.GetValue("HumanWin", "0").ToString());
			
			// NobodyWin counter
			int nNobodyWin = int.Parse(rkMilleBornes.GetValue("NobodyWin", "0").ToString());
			
			// increments winner or nobody counter
			if (humanScore > compScore) {
				nHumanWin++;
			} else if (compScore > humanScore) {
				nCompWin++;
			} else {
				nNobodyWin++;
			}
			
			rkMilleBornes.SetValue("CompWin", nCompWin);
			rkMilleBornes.SetValue("HumanWin", nHumanWin);
			rkMilleBornes.SetValue("NobodyWin", nNobodyWin);
			
			// strategies counter
			string strategies = "";
			foreach (MilleBornes.Player p in game) {
				if (!p.isHumanPlayer) {
					if (strategies.Length > 0)
						strategies += ".";
					strategies += p.Strategy.Name;
				}
			}
			
			int t = int.Parse(rkMilleBornes.GetValue(strategies, "0").ToString());
			rkMilleBornes.SetValue(strategies, ++t);
			
			rkMilleBornes.Close();
			rkSoftware.Close();
		}

		/// <summary>
		/// Each speed item checks itself and clears the other two, then saves and applies its
		/// speed.
		/// </summary>
		private void miAnimationSlow_Click(object sender, System.EventArgs e)
		{
			miAnimationSlow.Checked = true;
			miAnimationNormal.Checked = false;
			miAnimationFast.Checked = false;
			SaveOptionsAnimSpeed(MoveSpeedSlow);
		}

		private void miAnimationNormal_Click(object sender, System.EventArgs e)
		{
			miAnimationSlow.Checked = false;
			miAnimationNormal.Checked = true;
			miAnimationFast.Checked = false;
			SaveOptionsAnimSpeed(MoveSpeedNormal);
		}

		private void miAnimationFast_Click(object sender, System.EventArgs e)
		{
			miAnimationSlow.Checked = false;
			miAnimationNormal.Checked = false;
			miAnimationFast.Checked = true;
			SaveOptionsAnimSpeed(MoveSpeedFast);
		}
		/// <summary>
		/// Puts a right-of-way safety straight onto the human's table through applyCard, outside
		/// the normal turn flow.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			Human.Table.applyCard( new MilleBornes.Card(CardType.SAFETY_CARD_RIGHT_OF_WAY));
		}

		/// <summary>
		/// Same for the opposing table, followed by a repaint.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			Human.EnemyTable.applyCard( new MilleBornes.Card(CardType.SAFETY_CARD_RIGHT_OF_WAY));
			this.Refresh();
		}

		private void miRegularo_Click(object sender, System.EventArgs e)
		{
			// Opens the English rules page from the application folder in the browser, whatever
			// the current language.
			System.Diagnostics.Process.Start("IExplore.exe", @"file://" + path + "rules_en.htm");
		}

		/// <summary>
		/// Applies Esperanto, then stores it so the next start loads it.
		/// </summary>
		private void miDefaultLanguage_Click(object sender, EventArgs e)
		{
			ApplyLocale("eo", (MenuItem)sender);
			SaveOptionsLocale("eo");
		}
		
		private void miEnglish_Click(object sender, EventArgs e)
		{
			ApplyLocale("en", (MenuItem)sender);
			SaveOptionsLocale("en");
		}
		
		private void miFrancais_Click(object sender, EventArgs e)
		{
			ApplyLocale("fr", (MenuItem)sender);
			SaveOptionsLocale("fr");
		}

		private void miRussian_Click(object sender, EventArgs e)
		{
			ApplyLocale("ru", (MenuItem)sender);
			SaveOptionsLocale("ru");
		}

		private void miStatistics_Click(object sender, EventArgs e)
		{
			using (StatisticsDlg diag = new StatisticsDlg())
			{
				diag.ShowDialog();
			}
		}
	}
}
	#endregion
