// Stand-in for the handheld's OpenNETCF.Win32 registry library, which no package registry
// serves: only the members the game calls, handing on to Mono's Microsoft.Win32 registry.
namespace OpenNETCF.Win32
{
	public sealed class RegistryKey
	{
		private Microsoft.Win32.RegistryKey key;

		internal RegistryKey(Microsoft.Win32.RegistryKey key)
		{
			this.key = key;
		}

		public RegistryKey CreateSubKey(string subkey)
		{
			return new RegistryKey(key.CreateSubKey(subkey));
		}

		/// <summary>
		/// Null when the subkey does not exist.
		/// </summary>
		public RegistryKey OpenSubKey(string name)
		{
			Microsoft.Win32.RegistryKey sub = key.OpenSubKey(name, true);
			return sub == null ? null : new RegistryKey(sub);
		}

		public object GetValue(string name, object defaultValue)
		{
			return key.GetValue(name, defaultValue);
		}

		public void SetValue(string name, object value)
		{
			key.SetValue(name, value);
		}

		public void Close()
		{
			key.Close();
		}
	}
}
