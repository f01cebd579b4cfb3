// helpers for Guard's file and timestamp checks
internal static class GuardHelper
{
	// gets the name of the file at the path, without its extension; false when the path can't be resolved
	public static bool TryGetFileNameWithoutExtension(string path, ref string localName)
	{
		try
		{
			localName = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFullPath(path));
		}
		catch (System.Exception exception) when (exception is System.ArgumentException || exception is System.NotSupportedException || exception is System.IO.PathTooLongException || exception is System.Security.SecurityException)
		{
			return false;
		} // catch

		return localName.Length != 0;
	}

	// the largest value a timestamp may reach once offset
	public static decimal GetMaxTimestamp()
	{
		return System.UInt64.MaxValue;
	}
}
