using System;
using System.Reflection;
using System.Windows.Forms;
using MilleBornes;

namespace SmartMilleBornes.Tests
{
	/// <summary>
	/// Drives the forms as a user does: their menu items, keys and handlers.
	/// </summary>
	static class Ui
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, Any).GetValue(o);
		}

		public static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, Any).Invoke(o, args);
		}

		public static MenuItem Item(object form, string name) { return Get<MenuItem>(form, name); }
		public static Game Game(MainForm f) { return Get<Game>(f, "game"); }
		public static void Key(MainForm f, Keys key) { Call(f, "Form1_KeyDown", f, new KeyEventArgs(key)); }

		/// <summary>
		/// A main window that is never shown, so never loads its images: it must not be finalized.
		/// </summary>
		public static MainForm NewForm()
		{
			MainForm f = new MainForm();
			GC.SuppressFinalize(f);
			return f;
		}

		public static object Setting(string name)
		{
			using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\SmartMilleBornes")) {
				return k.GetValue(name);
			}
		}

		/// <summary>
		/// Acts on the first visible form of type name once the modal loop that shows it runs.
		/// </summary>
		public static void WhenShown(string typeName, Action<Form> act)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					if (f.GetType().Name == typeName && f.Visible) {
						timer.Dispose();
						act(f);
						return;
					}
				}
			};
			timer.Start();
		}
	}
}
