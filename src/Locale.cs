using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

namespace SmartMilleBornes
{
	/// <summary>
	/// The texts of one language (lang/NAME.txt beside the exe) and the images drawn with them.
	/// </summary>
	public class Locale
	{
		private static Locale current;

		private Dictionary<string, string> strings = new Dictionary<string, string>();
		private Stream cardsStream;
		private Stream tableStream;
		private Stream messagesStream;
		private Bitmap cardsImage;
		private Bitmap tableImage;
		private Bitmap messagesImage;

		public static Locale Current { get { return current; } }

		/// <summary>
		/// Makes the language "en", "eo", "fr" or "ru" current; null means Esperanto. On error the
		/// previous locale stays current.
		/// </summary>
		public static void applyLocale(string name)
		{
			if (name == null) {
				name = "eo";
			}
			Locale next = new Locale(name);
			if (current != null) {
				current.Close();
			}
			current = next;
		}

		private Locale(string name)
		{
			string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang"), name + ".txt");
			if (!File.Exists(file)) {
				throw new BadSkinFormatException(file, 0, "file not found");
			}
			string[] lines = File.ReadAllLines(file, Encoding.UTF8);
			for (int i = 0; i < lines.Length; i++) {
				if (lines[i].Trim().Length == 0) {
					continue;
				}
				int eq = lines[i].IndexOf('=');
				if (eq <= 0) {
					throw new BadSkinFormatException(file, i + 1, lines[i]);
				}
				strings[lines[i].Substring(0, eq).Trim()] = lines[i].Substring(eq + 1);
			}

			Assembly assembly = Assembly.GetExecutingAssembly();
			cardsStream = assembly.GetManifestResourceStream("SmartMilleBornes.images.cards.gif");
			cardsImage = new Bitmap(cardsStream);
			tableStream = assembly.GetManifestResourceStream("SmartMilleBornes.images.table.gif");
			tableImage = new Bitmap(tableStream);
			messagesStream = assembly.GetManifestResourceStream("SmartMilleBornes.images.messages.gif");
			messagesImage = new Bitmap(messagesStream);
		}

		/// <summary>
		/// The text for key, or the key itself when the file lacks it.
		/// </summary>
		public string GetString(string key)
		{
			string text;
			if (strings.TryGetValue(key, out text)) {
				return text;
			}
			return key;
		}

		public Bitmap CardsImageBitmap { get { return cardsImage; } }
		public Bitmap TableImageBitmap { get { return tableImage; } }
		public Bitmap MessagesImageBitmap { get { return messagesImage; } }

		public void Close()
		{
			cardsImage.Dispose();
			cardsStream.Close();
			tableImage.Dispose();
			tableStream.Close();
			messagesImage.Dispose();
			messagesStream.Close();
		}
	}
}
