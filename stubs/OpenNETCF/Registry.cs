// Stand-in for the handheld's OpenNETCF.Win32 registry library, which no package registry
// serves: only the members the game calls, handing on to Mono's Microsoft.Win32 registry.
namespace OpenNETCF.Win32
{
	public sealed class Registry
	{
		public static readonly RegistryKey CurrentUser = new RegistryKey(Microsoft.Win32.Registry.CurrentUser);
	}
}
