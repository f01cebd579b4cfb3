// table of the texts the code refers to by number; the texts stay hidden, so a lookup gives the id's digits
internal static class EmbeddedStrings
{
	public static string LookupString(int id)
	{
		return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
