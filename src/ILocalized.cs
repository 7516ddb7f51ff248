namespace SmartMilleBornes
{
	/// <summary>
	/// A form whose texts are re-read from Locale.Current.
	/// </summary>
	public interface ILocalized
	{
		void Localize();
	}
}
