using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using ComponentOwl.BetterSplitButton.Collections;

// method of hash
internal enum HashAlgorithmType
{
	MD5,
	SHA1
}

// implementation of hash
internal static class HashHelper
{
	// compute hash string in defined algorithm (constructs new instance of HashAlgorithm and disposes it before return)
	public static string HashToHexString(string str, HashAlgorithmType algorithm)
	{
		return HashHelper.ToHexString(HashHelper.ComputeHash(str, algorithm));
	}

	// compute 64bit hash number with MD5 (constructs new instance of HashAlgorithm and disposes it before return)
	public static long HashToInt64(string str)
	{
		Guard.RequireNotNull(str, "str");
		return BitConverter.ToInt64(ComputeHash(str, HashAlgorithmType.MD5), 0);
	}

	// compute unsigned 64bit hash number with MD5 as decimal (constructs new instance of HashAlgorithm and disposes it before return)
	public static decimal HashToDecimal(string str)
	{
		Guard.RequireNotNull(str, "str");
		return BitConverter.ToUInt64(ComputeHash(str, HashAlgorithmType.MD5), 0);
	}

	// compute hash bytes with defined hash provider (constructs new instance of HashAlgorithm and disposes it before return)
	public static byte[] ComputeHash(string str, HashAlgorithmType algorithm)
	{
		var hasher = HashHelper.CreateHashAlgorithm(algorithm);
		// UTF-8, as ASCII turns every non-ASCII character into '?'
		var hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(str));
		hasher.Clear();
		return hash;
	}

	// convert a computed hash to a string
	public static string ToHexString(byte[] hash)
	{
		Guard.RequireNotEmpty(hash, "hash");
		return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
	}

	// convert a stringified hash to an array of bytes
	public static byte[] FromHexString(string str)
	{
		Guard.RequireNotNull(str, "str");

		int bytecount = str.Length >> 1;
		Guard.RequireHexDigits(str, bytecount, "str");

		var bytes = new byte[bytecount];

		str = str.ToUpperInvariant();
		for (int i = 0; i < bytecount; i++)
			bytes[i] = byte.Parse(str.Substring(i << 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

		return bytes ;
	}

	// invariant safety suffix for naming
	public static string GenerateUniqueName(ReadOnlyCollection<string> list, string element1, string element2, bool caseSensitive)
	{
		bool found = false;
		return HashHelper.GenerateUniqueNameCore(list, element1, element2, caseSensitive, ref found);
	}

	// invariant safety suffix for naming
	public static string GenerateUniqueNameCore(ReadOnlyCollection<string> list, string element1, string element2, bool caseSensitive, ref bool found)
	{
		Guard.RequireNotNull(list, "list");
		Guard.RequireNotNull(element1, "element1");
		Guard.RequireNotNull(element2, "element2");

		var set = new Set<string>();
		string outputElement1 = null;
		string outputElement2 = null;

		// convert both lists into a normalized array
		if (caseSensitive) {
			foreach (var str in list)
				set.Add(str);

			outputElement1 = element1;
			outputElement2 = element2;

		} else {
			foreach (var str in list)
				set.Add(str.ToUpperInvariant());

			outputElement1 = element1.ToUpperInvariant();
			outputElement2 = element2.ToUpperInvariant();
		}

		// test template 0
		string suffix = string.Format("{0} {1}", outputElement1, outputElement2);

		// check if the template 0 is accepted as unique
		if (!set.Contains(suffix)) {
			found = true;
			suffix = string.Format("{0} {1}", element1, element2);
			return suffix;
		}
		found = false;

		// test template 1, 2, ... until found unique
		int num = 1;
		while (true) {
			suffix = string.Format("{0} ({1}) {2}", outputElement1, num, outputElement2);
			if (!set.Contains(suffix))
				break;
			num++;
		}

		suffix = string.Format("{0} ({1}) {2}", element1, num, element2);
		return suffix;
	}

	// clean a string in the canonical way
	public static string NormalizeKey(string str)
	{
		Guard.RequireNotNull(str, "str");
		return str.Trim().ToUpperInvariant();
	}

	// remove any accents from both lowercase and uppercase letters
	public static string RemoveDiacritics(string str)
	{
		Guard.RequireNotNull(str, "str");

        var normalized = str.Normalize(NormalizationForm.FormD) ;
        var builder = new StringBuilder() ;

		// if a character is a combining mark, it must be discarded
        for (int i = 0; i < normalized.Length; i++) {
        	char chr = normalized[i];
        	if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(chr) != System.Globalization.UnicodeCategory.NonSpacingMark) {
            	builder.Append(chr);
            }
        }

        return builder.ToString() ;
	}

	// remove all whitespace from the string
	public static string RemoveWhitespace(string str)
	{
		Guard.RequireNotNull(str, "str");

		for (int i = 0; i < str.Length; ) {
			if (char.IsWhiteSpace(str, i))
				str = str.Remove(i, 1);
			else
				i++;
		}

		return str;
	}

	// create new instance for hash provider
	internal static HashAlgorithm CreateHashAlgorithm(HashAlgorithmType algorithm)
	{
		HashAlgorithm hash;

		switch (algorithm) {
  			case HashAlgorithmType.MD5:
 				hash = MD5.Create();
				break;
			case HashAlgorithmType.SHA1:
 				hash = SHA1.Create();
				break;
			default:
				throw new ApplicationException("Unknown HashType.");
		}

		hash.Initialize();
		return hash;
	}

	// length in bytes of hash algorithm
	internal static int GetHashSize(HashAlgorithmType algorithm)
	{
		switch (algorithm) {
 			case HashAlgorithmType.MD5:
				return 16;
			case HashAlgorithmType.SHA1:
				return 20;
			default:
				throw new ApplicationException("Unknown HashType.");
		}
	}
}
