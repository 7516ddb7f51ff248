using System;

namespace SmartMilleBornes
{
	/// <summary>
	/// A language file is missing or holds a line that is not KEY=Text.
	/// </summary>
	public class BadSkinFormatException : Exception
	{
		public BadSkinFormatException(string file, int line, string text)
			: base(file + ", line " + line + ": " + text)
		{
		}
	}
}
