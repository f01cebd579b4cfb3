/// <summary>
/// Checks method arguments and conditions on the file system. The Require methods throw when a
/// check fails, while the Is and Try methods return false, and the Try forms also hand back the
/// failure text through a ref string. Many checks go through a few core helpers: RequireNotNull,
/// RequireBoolEqualWithMessage, RequireAssignableToAnyOrNull, TryMatchPattern and
/// TryValidateHexDigits, so a change there affects many callers. The only shared state is two
/// character sets, filled once by the static constructor and not changed afterwards, plus constant
/// regular expressions. Most failures raise ArgumentException or a derived type, but the existence
/// checks throw FileNotFoundException, RequireFileWithExtension can throw
/// InvalidOperationException, and RequireValidTimestamp throws ApplicationException.
/// </summary>
internal static class Guard
{
#region *** 标识符字段 ***

	/// <summary>
	/// Added to a non-negative timestamp in TryValidateTimestamp before the sum is compared with
	/// the limit from GuardHelper.GetMaxTimestamp.
	/// </summary>
	private const System.Int64 TimestampOffset = 16777216L;

	/// <summary>
	/// The padding character at the end of a Base64 string; IsBase64String trims it from the end
	/// and allows at most two.
	/// </summary>
	private const System.Char PaddingChar = '=';

	/// <summary>
	/// Four alternatives tried in order: directory, name and optional extension; directory and
	/// name; name and extension; name alone. Groups 1, 2 and 3 hold directory, name and extension.
	/// The last alternative accepts any run of one or more characters without a line break, so
	/// IsFilePath mainly rejects empty input.
	/// </summary>
	private const System.String FilePathPattern = "^(?<1>.*[\\\\/])(?<2>.+)\\.(?<3>.+)?$|^(?<1>.*[\\\\/])(?<2>.+)$|^(?<2>.+)\\.(?<3>.+)?$|^(?<2>.+)$";

	/// <summary>
	/// Used by IsDomainName: an optional scheme such as "http:", up to two slashes, a run of URI
	/// characters and an optional fragment after "#". It carries no ^ or $ anchors.
	/// </summary>
	private const System.String UriPattern = "(([a-zA-Z][0-9a-zA-Z+\\-\\.]*:)?/{0,2}[0-9a-zA-Z;/?:@&=+$\\.\\-_!~*'()%]+)?(#[0-9a-zA-Z;/?:@&=+$\\.\\-_!~*'()%]+)?";

	private const System.String EmailPattern = "^(?i)[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\z";

	/// <summary>
	/// An attribute value with every bit set. The path checks compare Attributes against it, so the
	/// Directory test applies only when a real attribute set was read for the path.
	/// </summary>
	private const System.IO.FileAttributes MissingFileAttributes = (System.IO.FileAttributes)(-1);

	/// <summary>
	/// Filled from Path.GetInvalidFileNameChars; TryValidateFileName rejects a name that holds any
	/// of these.
	/// </summary>
	private static readonly ComponentOwl.BetterSplitButton.Collections.Set<System.Char> InvalidFileNameChars;

	/// <summary>
	/// The 64 characters of the Base64 alphabet, without '='. IsBase64String strips that padding
	/// before looking characters up here.
	/// </summary>
	private static readonly ComponentOwl.BetterSplitButton.Collections.Set<System.Char> Base64Chars;

#endregion

	/// <summary>
	/// Builds both lookup sets once, before the first use of the class, so every check reads fully
	/// populated sets.
	/// </summary>
	static Guard()
	{
		var base64Chars = new ComponentOwl.BetterSplitButton.Collections.Set<System.Char>();

		for (char c = 'A'; c <= 'Z'; c++)
		{
			base64Chars.Add(c);
		} // for

		for (char c = 'a'; c <= 'z'; c++)
		{
			base64Chars.Add(c);
		} // for

		for (char c = '0'; c <= '9'; c++)
		{
			base64Chars.Add(c);
		} // for

		base64Chars.Add('+');
		base64Chars.Add('/');

		Guard.Base64Chars = base64Chars;

		Guard.InvalidFileNameChars = new ComponentOwl.BetterSplitButton.Collections.Set<System.Char>();

		foreach (var item in System.IO.Path.GetInvalidFileNameChars())
		{
			Guard.InvalidFileNameChars.Add(item);
		} // foreach
	}

	public static void RequireBoolEqual(System.Boolean value, System.Boolean expected, System.String argName)
	{
		Guard.RequireBoolEqualWithMessage(value, expected, argName, string.Empty);
	}

	/// <summary>
	/// The message is built only on failure. A non-empty extInfo goes on its own line ahead of the
	/// standard text, which names argName and the expected value. extInfo must not be null, since
	/// its Length is read.
	/// </summary>
	public static void RequireBoolEqualWithMessage(System.Boolean value, System.Boolean expected, System.String argName, System.String extInfo)
	{
		if (value != expected)
		{
			var sb = new System.Text.StringBuilder();

			if (extInfo.Length != 0)
			{
				sb.AppendLine(extInfo);
			} // if

			sb.AppendFormat("参数 “{0}” 的值不恰当。期望：{1}。", argName, expected);

			throw new System.ArgumentException(sb.ToString());
		} // if
	}

	/// <summary>
	/// Passes an empty extra message, so only the standard text is used.
	/// </summary>
	public static void RequireBoolFalse(System.Boolean value, System.String argName)
	{
		Guard.RequireBoolFalseWithMessage(value, argName, string.Empty);
	}

	public static void RequireBoolFalseWithMessage(System.Boolean value, System.String argName, System.String extInfo)
	{
		Guard.RequireBoolEqualWithMessage(value, false, argName, extInfo);
	}

	public static void RequireBoolTrue(System.Boolean value, System.String argName)
	{
		Guard.RequireBoolTrueWithMessage(value, argName, string.Empty);
	}

	public static void RequireBoolTrueWithMessage(System.Boolean value, System.String argName, System.String extInfo)
	{
		Guard.RequireBoolEqualWithMessage(value, true, argName, extInfo);
	}

	/// <summary>
	/// Checks the array's rank and then the length of each dimension against inclusive
	/// per-dimension bounds; a null array throws ArgumentNullException first. For example, a 3-by-4
	/// array with rank 2, minLengths {1,1} and maxLengths {3,3} fails on dimension 1, because 4
	/// &gt; 3.
	/// </summary>
	public static void RequireDimensions(System.Array target, System.Int32 rank, System.Int32[] minLengths, System.Int32[] maxLengths, System.String argName)
	{
		Guard.RequireNotNull(target, argName);

		// The rank check comes first so that GetLength below is never asked for a dimension the
		// array lacks.
		if (target.Rank != rank)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 维数不正确。", argName));
		} // if

		for (int j = 0; j < rank; j++)
		{
			int length = target.GetLength(j);

			// minLengths[j] and maxLengths[j] are inclusive bounds for dimension j. Both arrays need
			// at least rank entries.
			if (length < minLengths[j] || length > maxLengths[j])
			{
				throw new System.ArgumentException(string.Format("参数 “{0}” 长度不正确。", argName));
			} // if
		} // for
	}

	/// <summary>
	/// Requires target to implement ICollection&lt;T&gt; and to hold at least one item. Unlike
	/// RequireNotEmpty, this accepts a generic collection such as HashSet&lt;T&gt;, which does not
	/// implement the non-generic ICollection. A null target throws ArgumentNullException from the
	/// type check.
	/// </summary>
	public static void RequireNotEmptyTyped<T>(System.Object target, System.String argName)
	{
		Guard.RequireInstanceOf(target, typeof(System.Collections.Generic.ICollection<T>), argName);

		if (((System.Collections.Generic.ICollection<T>)target).Count == 0)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 缺少最小数量元素。", argName));
		} // if
	}

	/// <summary>
	/// Applies the same rule through the non-generic ICollection: a List&lt;T&gt; or an array
	/// passes the type check, but a HashSet&lt;T&gt; does not.
	/// </summary>
	public static void RequireNotEmpty(System.Object target, System.String argName)
	{
		Guard.RequireInstanceOf(target, typeof(System.Collections.ICollection), argName);

		if (((System.Collections.ICollection)target).Count == 0)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 缺少最小数量元素。", argName));
		} // if
	}

	/// <summary>
	/// Bounds are inclusive. For example, minCount 1 and maxCount 3 accept counts 1 to 3 and reject
	/// an empty collection with a message giving the actual count and the range.
	/// </summary>
	public static void RequireCountInRange(System.Object target, System.Int32 minCount, System.Int32 maxCount, System.String argName)
	{
		Guard.RequireInstanceOf(target, typeof(System.Collections.ICollection), argName);

		int count = ((System.Collections.ICollection)target).Count;

		if (count < minCount || count > maxCount)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 的元素数量不正确。实际：{1}，期望：[{2}，{3}]。",
																argName, count, minCount, maxCount));
		} // if
	}

	/// <summary>
	/// The collection's own Contains decides membership, so its comparer applies. A null target or
	/// key throws ArgumentNullException before the lookup.
	/// </summary>
	public static void RequireContains<TValue>(System.Collections.Generic.ICollection<TValue> target, TValue key, System.String targetArgName, System.String keyArgName)
	{
		Guard.RequireNotNull(target, targetArgName);
		Guard.RequireNotNull(key, keyArgName);

		if (!target.Contains(key))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不包含参数 “{1}” 的值。", targetArgName, keyArgName));
		} // if
	}

	/// <summary>
	/// Each of the four sides must be zero or more. The message includes the text form of the
	/// Padding.
	/// </summary>
	public static void RequireNonNegativePadding(System.Windows.Forms.Padding target, System.String argName)
	{
		if (target.Left < 0 || target.Top < 0 ||
			target.Right < 0 || target.Bottom < 0)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 中有负值。实际：{1}。", argName, target));
		} // if
	}

	public static void RequireNonNegativeSize(System.Drawing.Size target, System.String argName)
	{
		if (target.Width < 0 || target.Height < 0)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 中有负值。实际：{1}。", argName, target));
		} // if
	}

	/// <summary>
	/// Checks X, Y, Width and Height. Right and Bottom are derived from these and are not tested
	/// separately.
	/// </summary>
	public static void RequireNonNegativeRectangle(System.Drawing.Rectangle target, System.String argName)
	{
		if (target.Left < 0 || target.Top < 0 ||
			target.Width < 0 || target.Height < 0)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 中有负值。实际：{1}。", argName, target));
		} // if
	}

	/// <summary>
	/// Equality uses the Equals of target, so for a reference type without an override it means the
	/// same instance. Only target is null-checked; key is handed to Equals as it is.
	/// </summary>
	public static void RequireEqualValues<T>(T target, T key, System.String targetArgName, System.String keyArgName)
	{
		Guard.RequireNotNull(target, targetArgName);

		if (!target.Equals(key))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 与参数 “{1}” 的值不相等。", targetArgName, keyArgName));
		} // if
	}

	/// <summary>
	/// Mirrors RequireEqualValues: it throws when target.Equals(key) is true.
	/// </summary>
	public static void RequireNotEqualValues<T>(T target, T key, System.String targetArgName, System.String keyArgName)
	{
		Guard.RequireNotNull(target, targetArgName);

		if (target.Equals(key))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 与参数 “{1}” 的值相等。", targetArgName, keyArgName));
		} // if
	}

	/// <summary>
	/// Runs three steps in order: the path syntax check, a check that nothing other than a
	/// directory sits at the path, and Directory.Exists. The middle step lets a path that names an
	/// existing file fail with its own message instead of the not-found one.
	/// </summary>
	public static void RequireDirectory(System.String targetDirectory, System.String localArgName)
	{
		Guard.RequireFilePath(targetDirectory, localArgName);

		// FileInfo is used only to read the attributes of whatever is at the path, and this works
		// for directories as well.
		var directoryInfo = new System.IO.FileInfo(targetDirectory);

		if (directoryInfo.Attributes != Guard.MissingFileAttributes &&
			(directoryInfo.Attributes & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
		{
			throw new System.ArgumentException(string.Format("目录名不可能是一个文件。"));
		} // if

		if (!System.IO.Directory.Exists(targetDirectory))
		{
			throw new System.IO.FileNotFoundException(string.Format("系统找不到指定文件 “{0}”。", localArgName));
		} // if
	}

	/// <summary>
	/// Non-throwing counterpart of RequireFile that also applies the path syntax check. It returns
	/// false for a null or empty path, an existing directory or a missing file.
	/// </summary>
	public static System.Boolean IsFile(System.String path)
	{
		if (!Guard.IsFilePath(path))
		{
			return false;
		} // if

		var directoryInfo = new System.IO.FileInfo(path);

		// An existing directory is not a file, as in RequireFile.
		if (directoryInfo.Attributes != Guard.MissingFileAttributes &&
			(directoryInfo.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
		{
			return false;
		} // if

		return System.IO.File.Exists(path);
	}

	/// <summary>
	/// Unlike RequireDirectory and RequireExistingPath, this has no path syntax check. A null or
	/// malformed path reaches the FileInfo constructor and fails with whatever exception that
	/// constructor raises.
	/// </summary>
	public static void RequireFile(System.String targetFile, System.String localArgName)
	{
		var fileInfo = new System.IO.FileInfo(targetFile);

		// The directory case is tested before File.Exists, because File.Exists is false for a
		// directory and would otherwise give the not-found message.
		if (fileInfo.Attributes != Guard.MissingFileAttributes &&
			(fileInfo.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不能为文件夹。", localArgName));
		} // if

		if (!System.IO.File.Exists(targetFile))
		{
			throw new System.IO.FileNotFoundException(string.Format("系统找不到指定文件 “{0}”。", localArgName));
		} // if
	}

	/// <summary>
	/// Passes only when target is an existing file and localArgName is a lowercase hex string of
	/// the length that HashHelper.GetHashSize sets for the default HashAlgorithmType. The file name
	/// without extension, as GuardHelper produces it, must then equal localArgName exactly.
	/// </summary>
	public static void RequireFileWithExtension(System.String target, System.String localArgName)
	{
		Guard.RequireFile(target, "文件路径");
		Guard.RequireHexString(localArgName, default(HashAlgorithmType), EmbeddedStrings.LookupString(39437));

		System.String localName = null;

		// When the helper cannot produce a name, this throws InvalidOperationException rather than
		// ArgumentException.
		if (!GuardHelper.TryGetFileNameWithoutExtension(target, ref localName))
		{
			throw new System.InvalidOperationException(string.Format("调用方的文件路径 “{0}” 存在安全漏洞。", target));
		} // if

		// Ordinal comparison is case-sensitive, so "ABCD" and "abcd" differ. The hex check admits
		// only lowercase letters, so a matching file name must be lowercase too.
		if (!localName.Equals(localArgName, System.StringComparison.Ordinal))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不是调用方的文件名 “{1}”。",
																target, localArgName));
		} // if
	}

	/// <summary>
	/// Throws ArgumentException carrying the message that TryValidateFileName built, either the
	/// null-or-empty text or the text naming the first illegal character.
	/// </summary>
	public static void RequireValidFileName(System.String target, System.String targetArgName)
	{
		System.String extInfo = null;

		if (!Guard.TryValidateFileName(target, targetArgName, ref extInfo))
		{
			throw new System.ArgumentException(extInfo);
		} // if
	}

	/// <summary>
	/// Discards the failure message and supplies its own argument name from EmbeddedStrings.
	/// </summary>
	public static System.Boolean IsValidFileName(System.String target)
	{
		System.String temp = null;

		return Guard.TryValidateFileName(target, EmbeddedStrings.LookupString(39594), ref temp);
	}

	/// <summary>
	/// Stops at the first character found in InvalidFileNameChars; for example, on Windows "a?b"
	/// fails at index 1 and extInfo names '?'. A null or empty target fails first: its
	/// ArgumentNullException or ArgumentException is caught as ArgumentException, so that case also
	/// returns false.
	/// </summary>
	public static System.Boolean TryValidateFileName(System.String target, System.String argName, ref System.String extInfo)
	{
		try
		{
			Guard.RequireNonEmpty(target, argName);
		}
		catch (System.ArgumentException ex)
		{
			extInfo = ex.Message;

			return false;
		} // try

		// Only a bare name can pass, because path separators such as '\\' are among the invalid
		// characters and a full path fails here.
		for (int j = 0; j < target.Length; j++)
		{
			if (Guard.InvalidFileNameChars.Contains(target[j]))
			{
				extInfo = string.Format("{0} 包含非法字符“{1}”。", argName, target[j]);

				return false;
			} // if
		} // for

		return true;
	}

	/// <summary>
	/// Rejects null or empty input first, then any string that FilePathPattern does not match.
	/// </summary>
	public static void RequireFilePath(System.String filePath, System.String localArgName)
	{
		Guard.RequireNonEmpty(filePath, localArgName);

		if (!Guard.IsFilePath(filePath))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 中的 “\\” 或 “：” 不正确。", localArgName));
		} // if
	}

	/// <summary>
	/// Chooses Directory.Exists or File.Exists from the Directory flag of the attributes that were
	/// read. If Attributes equals MissingFileAttributes, every flag including Directory is set, so
	/// Directory.Exists is asked.
	/// </summary>
	public static void RequireExistingPath(System.String target, System.String localArgName)
	{
		Guard.RequireFilePath(target, localArgName);

		var fileInfo = new System.IO.FileInfo(target);

		bool isExistence = (fileInfo.Attributes & System.IO.FileAttributes.Directory)
																== System.IO.FileAttributes.Directory
																	? System.IO.Directory.Exists(target)
																	: System.IO.File.Exists(target);

		if (!isExistence)
		{
			throw new System.IO.FileNotFoundException(string.Format("系统找不到指定文件 “{0}”。", localArgName));
		} // if
	}

	/// <summary>
	/// Makes the same decision as RequireExistingPath but returns false instead of throwing. Input
	/// that fails IsFilePath returns false before any file-system call.
	/// </summary>
	public static System.Boolean IsExistingPath(System.String target, System.String localArgName)
	{
		if (!Guard.IsFilePath(target))
		{
			return false;
		} // if

		var fileInfo = new System.IO.FileInfo(target);

		return (fileInfo.Attributes & System.IO.FileAttributes.Directory)
																== System.IO.FileAttributes.Directory
																	? System.IO.Directory.Exists(target)
																	: System.IO.File.Exists(target);
	}

	/// <summary>
	/// The failure text from TryMatchPattern is discarded, and a null target returns false rather
	/// than throwing.
	/// </summary>
	public static System.Boolean IsFilePath(System.String target)
	{
		System.String temp = string.Empty;

		return Guard.TryMatchPattern(target, Guard.FilePathPattern, "文件路径", ref temp);
	}

	/// <summary>
	/// Reports a timestamp over the limit as ApplicationException, carrying the text from
	/// TryValidateTimestamp.
	/// </summary>
	public static void RequireValidTimestamp(System.Int64 timestamp)
	{
		System.String extInfo = null;

		if (!Guard.TryValidateTimestamp(timestamp, ref extInfo))
		{
			throw new System.ApplicationException(extInfo);
		} // if
	}

	public static System.Boolean IsValidTimestamp(System.Int64 timestamp)
	{
		System.String extInfo = null;

		return Guard.TryValidateTimestamp(timestamp, ref extInfo);
	}

	/// <summary>
	/// A negative timestamp is rejected by RequireBoolTrue, which throws ArgumentException. So for
	/// that case this method and IsValidTimestamp throw instead of returning false; only the upper
	/// limit is reported through extInfo.
	/// </summary>
	public static System.Boolean TryValidateTimestamp(System.Int64 timestamp, ref System.String extInfo)
	{
		bool validity = timestamp >= 0L;

		Guard.RequireBoolTrue(validity, EmbeddedStrings.LookupString(40295));

		// Because timestamp is known to be at least 0, the sum is at least the offset. For example,
		// timestamp = 0 gives 16777216.
		System.Int64 tempValue = timestamp + Guard.TimestampOffset;

		// The sum must not exceed the value from GuardHelper.GetMaxTimestamp; a sum equal to that
		// value still passes.
		if (tempValue > GuardHelper.GetMaxTimestamp())
		{
			extInfo = "计算后的数值发生溢出，不能大于 System.UInt64.MaxValue。";

			return false;
		} // if

		extInfo = string.Empty;

		return true;
	}

	/// <summary>
	/// Throws when IsBase64String returns false, which includes null and empty input.
	/// </summary>
	public static void RequireBase64String(System.String target, System.String localArgName)
	{
		if (!Guard.IsBase64String(target))
		{
			throw new System.ArgumentException(string.Format("{0} 不是合法的 “BASE64” 字符串。", localArgName));
		} // if
	}

	/// <summary>
	/// Removes line breaks first. What is left must be a non-empty multiple of four characters, may
	/// end with at most two '=' characters, and every other character must be in Base64Chars. For
	/// example, "QUJD" and "QQ==" pass, "Q===" fails on padding and "QUJ" fails on length.
	/// </summary>
	public static System.Boolean IsBase64String(System.String target)
	{
		if (target == null)
		{
			return false;
		} // if

		target = target.Replace("\r", string.Empty).Replace("\n", string.Empty); // 消除回车符和换行符。

		int precount = target.Length;

		if (precount == 0)
		{
			return false;
		} // if

		if ((target.Length % 4) > 0) // 字符串需要被 4 个字节补齐
		{
			return false;
		} // if

		int postcount = target.Length;

		target = target.TrimEnd(Guard.PaddingChar); // 消除 “equal sign” 字符。

		int suffixCount = target.Length;

		// postcount minus suffixCount is the number of trailing '=' removed; for "QQ==" that is 4
		// - 2 = 2, which passes.
		if ((postcount - suffixCount) > 2) // 最多只能有 2 个 “equal sign” 字符。
		{
			return false;
		} // if

		// Any '=' left inside the string, as in "Q=QQ", is not in Base64Chars and fails here.
		foreach (var item in target)
		{
			if (!Guard.Base64Chars.Contains(item))
			{
				return false;
			} // if
		} // foreach

		return true;
	}

	/// <summary>
	/// Null or empty text fails through RequireNonEmpty before the pattern is tried.
	/// </summary>
	public static void RequireEmailAddress(System.String target, System.String argName)
	{
		Guard.RequireNonEmpty(target, argName);

		if (!Guard.IsEmailAddress(target))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不是合法的文件路径。", argName));
		} // if
	}

	/// <summary>
	/// Matches EmailPattern through TryMatchPattern and drops the failure text, so null returns
	/// false.
	/// </summary>
	public static System.Boolean IsEmailAddress(System.String target)
	{
		System.String temp = string.Empty;

		return Guard.TryMatchPattern(target, Guard.EmailPattern, "文件名", ref temp);
	}

	/// <summary>
	/// The expected size comes from HashHelper.GetHashSize for the given algorithm, and
	/// TryValidateHexDigits doubles it into a count of hex characters. The argument name shown in
	/// messages is looked up from EmbeddedStrings.
	/// </summary>
	public static void RequireHexString(System.String target, HashAlgorithmType algorithm, System.String localArgName)
	{
		System.String temp = null;

		if (!Guard.TryValidateHexDigits(target, HashHelper.GetHashSize(algorithm), EmbeddedStrings.LookupString(40073), ref temp))
		{
			throw new System.ArgumentException(temp);
		} // if
	}

	/// <summary>
	/// Makes the same check as RequireHexString, but returns false with the message in extInfo
	/// instead of throwing.
	/// </summary>
	public static System.Boolean TryValidateHexString(System.String target, HashAlgorithmType algorithm, System.String localArgName, ref System.String extInfo)
	{
		return Guard.TryValidateHexDigits(target, HashHelper.GetHashSize(algorithm), EmbeddedStrings.LookupString(40073), ref extInfo);
	}

	/// <summary>
	/// Accepts any even-length lowercase hex string, including the empty one, because the size
	/// comes from the input's own length.
	/// </summary>
	public static void RequireHexBytes(System.String target, System.String localArgName)
	{
		System.String temp = null;

		if (!Guard.TryValidateHexBytes(target, localArgName, ref temp))
		{
			throw new System.ArgumentException(temp);
		} // if
	}

	/// <summary>
	/// size counts bytes, so the string must be exactly twice size characters long.
	/// </summary>
	public static void RequireHexDigits(System.String target, System.Int32 size, System.String localArgName)
	{
		System.String temp = null;

		if (!Guard.TryValidateHexDigits(target, size, localArgName, ref temp))
		{
			throw new System.ArgumentException(temp);
		} // if
	}

	public static System.Boolean TryValidateHexBytes(System.String target, System.String localArgName, ref System.String extInfo)
	{
		// The size is half the length, rounded down, so an odd length always fails. For example,
		// length 5 gives size 2, which expects 4 characters. A null target is left to
		// TryValidateHexDigits to report.
		return Guard.TryValidateHexDigits(target, target == null ? 0 : target.Length >> 1, localArgName, ref extInfo); // 除以 2。
	}

	/// <summary>
	/// Checks, in order, that target is not null, size is not negative, the length is exactly size
	/// * 2, and every character is in '0'–'9' or 'a'–'f'. For example, size 2 accepts "0a1f" but
	/// rejects "0A1F" at offset 1. Argument failures are caught and returned as false with their
	/// message.
	/// </summary>
	public static System.Boolean TryValidateHexDigits(System.String target, System.Int32 size, System.String localArgName, ref System.String extInfo)
	{
		try
		{
			Guard.RequireNotNull(target, "target");
			Guard.RequireBoolTrue(size >= 0, "size");
		}
		catch (System.ArgumentException ex)
		{
			extInfo = ex.Message;

			return false;
		} // try

		// https://en.wikipedia.org/wiki/Hexadecimal
		// 每个 16 进制字符占用 4 个 bit。

		System.Int32 length = size << 1; // 乘以 2。

		if (target.Length != length)
		{
			extInfo = string.Format("参数 “target” 需要 {0} 个字符，实际有 {1} 个字符。", length, target.Length);

			return false;
		} // if

		for (int j = 0; j < target.Length; j++)
		{
			char item = target[j];

			if ((item < '0' || item > '9') && (item < 'a' || item > 'f'))
			{
				extInfo = string.Format("{0} “{2}” 是无效的字节字符，偏移量：{3}。", localArgName, target, item, j);

				return false;
			} // if
		} // for

		extInfo = string.Empty;

		return true;
	}

	/// <summary>
	/// Throws ArgumentException with the text TryMatchPattern produced, for a null target, an empty
	/// or invalid pattern, or a failed match.
	/// </summary>
	public static void RequireMatchingPattern(System.String target, System.String regularFormat, System.String localArgName)
	{
		System.String temp = string.Empty;

		if (!Guard.TryMatchPattern(target, regularFormat, localArgName, ref temp))
		{
			throw new System.ArgumentException(temp);
		} // if
	}

	/// <summary>
	/// A null target throws ArgumentNullException; an empty one throws ArgumentException.
	/// </summary>
	public static void RequireNonEmpty(System.String target, System.String localArgName)
	{
		Guard.RequireNotNull(target, localArgName);

		if (target.Length == 0)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不能缺少字符。", localArgName));
		} // if
	}

	/// <summary>
	/// Bounds are inclusive. minLength must be between 0 and maxLength, or
	/// ArgumentOutOfRangeException is thrown before the length of target is compared. For example,
	/// bounds 2 to 5 reject "abcdef", whose length is 6.
	/// </summary>
	public static void RequireLengthInRange(System.String target, System.Int32 minLength, System.Int32 maxLength, System.String localArgName)
	{
		Guard.RequireNotNull(target, localArgName);

		Guard.RequireInRange(minLength, 0, maxLength, "minLength");
		Guard.RequireBoolTrue(maxLength >= minLength, EmbeddedStrings.LookupString(40786));

		if (target.Length < minLength || target.Length > maxLength)
		{
			throw new System.ArgumentException(string.Format("{0} 的长度不在 “[{2}，{3}]” 区间。实际：{1}。",
																localArgName, target.Length, minLength, maxLength));
		} // if
	}

	/// <summary>
	/// Regex.Match succeeds when the pattern matches anywhere in target unless the pattern has its
	/// own anchors. A null target or an empty pattern gives false with the caught message.
	/// </summary>
	public static System.Boolean TryMatchPattern(System.String target, System.String regularFormat, System.String localArgName, ref System.String extInfo)
	{
		try
		{
			Guard.RequireNotNull(target, localArgName);
			Guard.RequireNonEmpty(regularFormat, EmbeddedStrings.LookupString(40901));
		}
		catch (System.ArgumentException ex)
		{
			extInfo = ex.Message;

			return false;
		} // try

		// The pattern is first run against an empty string only to surface a syntax error, which
		// Regex reports as ArgumentException. A bad pattern then gives false with a message
		// instead of an exception from the match below.
		try
		{
			System.Text.RegularExpressions.Regex.Match(string.Empty, regularFormat);
		}
		catch (System.ArgumentException)
		{
			extInfo = string.Format("参数 “{0}” 不是合法的正则表达式。", regularFormat);

			return false;
		} // try

		// Runs with default options, so case and line handling come only from inline flags, such
		// as (?i) in EmailPattern.
		System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(target, regularFormat);

		if (!match.Success)
		{
			extInfo = string.Format("{1} “{0}” 未满足正则表达式 “{2}”。", target, localArgName, regularFormat);

			return false;
		} // if

		extInfo = string.Empty;

		return true;
	}

	/// <summary>
	/// Null or empty text fails through RequireNonEmpty before UriPattern is tried.
	/// </summary>
	public static void RequireDomainName(System.String target, System.String localArgName)
	{
		Guard.RequireNonEmpty(target, localArgName);

		if (!Guard.IsDomainName(target))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不是合法的 “网址” 字符串。", localArgName));
		} // if
	}

	/// <summary>
	/// Null returns false, and the failure text is discarded.
	/// </summary>
	public static System.Boolean IsDomainName(System.String target)
	{
		System.String temp = string.Empty;

		return Guard.TryMatchPattern(target, Guard.UriPattern, "文件路径", ref temp);
	}

	/// <summary>
	/// This is the base check behind many other methods. ArgumentNullException derives from
	/// ArgumentException, so the catch blocks in the Try methods also catch it.
	/// </summary>
	public static void RequireNotNull(System.Object target, System.String argName)
	{
		Guard.RequireNotNullWithMessage(target, argName, null);
	}

	/// <summary>
	/// The single-string ArgumentNullException constructor takes a parameter name. With a non-empty
	/// extInfo, the whole composed text becomes ParamName: extInfo, a new line, a looked-up label
	/// and argName.
	/// </summary>
	public static void RequireNotNullWithMessage(System.Object target, System.String argName, System.String extInfo)
	{
		if (target == null)
		{
			throw new System.ArgumentNullException(string.IsNullOrEmpty(extInfo)
													? argName
													: extInfo + System.Environment.NewLine + EmbeddedStrings.LookupString(40702) + argName);
		} // if
	}

	public static void RequireInstanceOf(System.Object target, System.Type targetType, System.String argName)
	{
		Guard.RequireInstanceOfOrNull(target, targetType, argName, false);
	}

	/// <summary>
	/// Wraps the one type in an array and defers to RequireAssignableToAnyOrNull; ignoreAny set to
	/// true lets a null target pass.
	/// </summary>
	public static void RequireInstanceOfOrNull(System.Object target, System.Type targetType, System.String argName, System.Boolean ignoreAny)
	{
		Guard.RequireAssignableToAnyOrNull(target, new System.Type[] { targetType }, argName, ignoreAny);
	}

	public static void RequireAssignableToAny(System.Object target, System.Collections.Generic.ICollection<System.Type> targetTypes, System.String argName)
	{
		Guard.RequireAssignableToAnyOrNull(target, targetTypes, argName, false);
	}

	/// <summary>
	/// Passes when target is an instance of at least one listed type, counting derived classes and
	/// implemented interfaces as IsInstanceOfType does. A null target returns at once when
	/// ignoreAny is true and otherwise throws ArgumentNullException. An empty type list throws
	/// ArgumentException.
	/// </summary>
	public static void RequireAssignableToAnyOrNull(System.Object target, System.Collections.Generic.ICollection<System.Type> targetTypes, System.String argName, System.Boolean ignoreAny)
	{
		if (ignoreAny && target == null)
		{
			return;
		} // if

		Guard.RequireNotNull(target, argName);
		Guard.RequireNotNull(targetTypes, "targetTypes");

		Guard.RequireBoolTrue(targetTypes.Count != 0, "targetTypes 中至少要有一个 System.Type。");

		foreach (var targetType in targetTypes)
		{
			if (targetType.IsInstanceOfType(target))
			{
				return;
			} // if
		} // foreach

		// The type names are gathered only on failure, so that the message lists every expected
		// type.
		var typeNames = new System.Text.StringBuilder();

		foreach (var targetType in targetTypes)
		{
			typeNames.AppendFormat("“{0}”、", targetType.FullName);
		} // foreach

		// This drops the trailing "、" written after the last type name, keeping its closing quote.
		// Because targetTypes is checked to be non-empty, at least one name is always present to
		// trim.
		typeNames.Remove(typeNames.Length - 1, 1);

		throw new System.ArgumentException(string.Format("参数 “{0}” 不正确。实际：{1}，期望：{2} 及其派生类型的实例。",
															argName, target.GetType().FullName, typeNames));
	}

	/// <summary>
	/// Compares through the non-generic IComparable, so target and both bounds must be the same
	/// comparable type. For example, Int32.CompareTo throws ArgumentException when handed a boxed
	/// Int64.
	/// </summary>
	public static void RequireInRange<T>(T target, T minValue, T maxValue, System.String argName)
		where T : System.IComparable
	{
		Guard.RequireNotNull(target, argName);
		Guard.RequireInRangeOrExclusive(target, minValue, maxValue, false, argName);
	}

	/// <summary>
	/// For example, with minValue 0 and maxValue 10 the inclusive form accepts 0 and 10, while the
	/// exclusive form rejects both and accepts only values between them. Either failure throws
	/// ArgumentOutOfRangeException naming argName, the value and the bounds.
	/// </summary>
	public static void RequireInRangeOrExclusive<T>(T target, T minValue, T maxValue, System.Boolean exclusive, System.String argName)
		where T : System.IComparable
	{
		Guard.RequireNotNull(target, argName);

		bool flag;

		if (exclusive) // minValue < target < maxValue
		{
			flag = target.CompareTo(minValue) <= 0 || target.CompareTo(maxValue) >= 0;
		} // if
		else // minValue <= target <= maxValue
		{
			flag = target.CompareTo(minValue) < 0 || target.CompareTo(maxValue) > 0;
		} // if

		if (flag)
		{
			throw new System.ArgumentOutOfRangeException(string.Format("必须是非负数。{0}：{1}，值的范围：{2}-{3}。",
																			argName, target, minValue, maxValue));
		} // if
	}

	public static void RequireDoubleInRange(System.Double target, System.Double minValue, System.Double maxValue, System.String argName)
	{
		Guard.RequireDoubleInRangeOrExclusive(target, minValue, maxValue, false, argName);
	}

	/// <summary>
	/// The finite check runs first because comparison alone would let non-finite values through.
	/// With maxValue set to PositiveInfinity, a target of PositiveInfinity compares equal and would
	/// pass the inclusive test.
	/// </summary>
	public static void RequireDoubleInRangeOrExclusive(System.Double target, System.Double minValue, System.Double maxValue, System.Boolean exclusive, System.String argName)
	{
		Guard.RequireFiniteDouble(target, argName);
		Guard.RequireInRangeOrExclusive(target, minValue, maxValue, exclusive, argName);
	}

	public static void RequireFiniteDouble(System.Double target, System.String argName)
	{
		if (System.Double.IsNaN(target))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不能是 “NaN（非数值）”。", argName));
		} // if

		if (System.Double.IsInfinity(target))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不能是 “无穷大”。", argName));
		} // if
	}

	public static void RequireFloatInRange(System.Single target, System.Single minValue, System.Single maxValue, System.String argName)
	{
		Guard.RequireFloatInRangeOrExclusive(target, minValue, maxValue, false, argName);
	}

	/// <summary>
	/// Uses the same order and the same reason as RequireDoubleInRangeOrExclusive, with Single
	/// values.
	/// </summary>
	public static void RequireFloatInRangeOrExclusive(System.Single target, System.Single minValue, System.Single maxValue, System.Boolean exclusive, System.String argName)
	{
		Guard.RequireFiniteFloat(target, argName);
		Guard.RequireInRangeOrExclusive(target, minValue, maxValue, exclusive, argName);
	}

	public static void RequireFiniteFloat(System.Single target, System.String argName)
	{
		if (System.Single.IsNaN(target))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不能是 “NaN（非数值）”。", argName));
		} // if

		if (System.Single.IsInfinity(target))
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 不能是 “无穷大”。", argName));
		} // if
	}

	/// <summary>
	/// Null or empty text fails through RequireNonEmpty first. An XmlException from VerifyName is
	/// wrapped as ArgumentException, with the original kept as the inner exception, so callers
	/// handle one exception type.
	/// </summary>
	public static void RequireXmlName(System.String target, System.String localArgName)
	{
		Guard.RequireNonEmpty(target, localArgName);

		try
		{
			System.Xml.XmlConvert.VerifyName(target);
		}
		catch (System.Xml.XmlException ex)
		{
			throw new System.ArgumentException(string.Format("参数 “{0}” 的值不符合 “XML 名称” 的格式。", localArgName), ex);
		} // try
	}
}
