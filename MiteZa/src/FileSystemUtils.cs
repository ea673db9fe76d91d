/*
 * Static helpers for path building, file-name cleanup, command-line quoting, end-of-line output
 * and confirmed deletion. Most methods stand alone. IsValidZipArchive relies on IsFile, and
 * DeleteDirectoryWithConfirmation relies on ClearDirectory. The deletion helpers ask the user
 * through the shared logger before removing anything. Several separators, patterns and messages
 * come from StringPool, and the code depends only on the same key returning the same string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

internal static class FileSystemUtils
{
	/// <summary>
	/// Walks upward from the entry directory until it reaches a directory holding at least one file
	/// that matches the pooled search pattern. Returns null if no directory up to the root has one.
	/// </summary>
	public static DirectoryInfo FindRootDirectory()
	{
		DirectoryInfo directoryInfo = new DirectoryInfo(AppBootstrap.GetEntryDirectory());
		while (directoryInfo != null && !ArrayHelper.IsNotEmpty(directoryInfo.GetFiles(StringPool.GetString(313769959))))
		{
			directoryInfo = directoryInfo.Parent;
		}
		return directoryInfo;
	}

	public static string GetDirectorySeparator()
	{
		if (PlatformCheck.IsWindows())
		{
			return StringPool.GetString(313769947);
		}

		return StringPool.GetString(313761022);
	}

	/// <summary>
	/// Returns the path it was given, so calls can be chained.
	/// </summary>
	public static string EnsureDirectoryExists(string fn0)
	{
		if (!Directory.Exists(fn0))
		{
			DirectoryInfo directoryInfo = Directory.CreateDirectory(fn0);
		}
		return fn0;
	}

	/// <summary>
	/// Trims trailing '/' then '\\' from each part and appends the platform separator after every
	/// part, so the result always ends with a separator. For example, {"a/", "b"} gives "a" + sep +
	/// "b" + sep.
	/// </summary>
	public static string JoinPaths(string[] strArray0)
	{
		string text = string.Empty;
		if (strArray0.Length == 0)
		{
			return string.Empty;
		}
		for (int i = 0; i < strArray0.Length; i++)
		{
			string text2 = strArray0[i].TrimEnd('/')
				.TrimEnd('\\');
			text = text + text2 + GetDirectorySeparator();
		}
		return text;
	}

	/// <summary>
	/// Follows the Windows argument quoting rules. When force is false, a non-empty argument with
	/// none of the pooled special characters is returned as is. An empty argument always becomes a
	/// pair of quotes.
	/// </summary>
	public static string EscapeCommandLineArgument(string argument, bool force)
	{
		if (argument == null)
		{
			throw new ArgumentNullException(StringPool.GetString(313769939));
		}
		if (!force && argument.Length > 0 && argument.IndexOfAny(StringPool.GetString(313769926).ToCharArray()) == -1)
		{
			return argument;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append('"');
		int num = 0;
		// Backslashes are only counted, not written, until the next character shows whether they
		// come before a quote. For example, a\"b becomes "a\\\"b": the single backslash before the
		// quote is written as 2*1+1 = 3.
		foreach (char c in argument)
		{
			if (c == '"')
			{
				stringBuilder.Append('\\', num * 2 + 1);
				stringBuilder.Append(c);
			} else if (c == '\\')
			{
				num++;
				continue;
			} else
			{
				stringBuilder.Append('\\', num);
				stringBuilder.Append(c);
			}
			num = 0;
		}
		// Trailing backslashes are doubled so the closing quote is not read as escaped.
		stringBuilder.Append('\\', num * 2);
		stringBuilder.Append('"');
		return stringBuilder.ToString();
	}

	public static string SanitizeFileName(string fn)
	{
		fn = fn.Trim();
		char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
		foreach (char newChar in invalidFileNameChars)
		{
			fn = fn.Replace(newChar, '-');
		}
		return fn;
	}

	/// <summary>
	/// Gives fileName, or when one export already took it, the name with "_2", "_3" ... before the
	/// extension (e.g. "part_2.stl"), and records the name given in taken.
	/// </summary>
	public static string MakeFileNameUnique(HashSet<string> taken, string fileName, string extension)
	{
		// Assumes fileName ends with extension; the stem is cut off by the extension's length.
		string stem = fileName.Substring(0, fileName.Length - extension.Length);
		// HashSet.Add returns false while the name is already taken, so the loop keeps trying
		// "_2", "_3" and so on until Add succeeds.
		for (int i = 2; !taken.Add(fileName); i++)
		{
			fileName = stem + "_" + i + extension;
		}
		return fileName;
	}

	public static string SanitizePath(string fn)
	{
		fn = fn.Trim();
		char[] invalidPathChars = Path.GetInvalidPathChars();
		foreach (char newChar in invalidPathChars)
		{
			fn = fn.Replace(newChar, '-');
		}
		return fn;
	}

	/// <summary>
	/// Each invalid character found is followed by a space. The result is empty when there are
	/// none.
	/// </summary>
	public static string ListInvalidFileNameChars(string fn)
	{
		string text = string.Empty;
		char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
		foreach (char c in invalidFileNameChars)
		{
			if (fn.Contains(c))
			{
				text += $"{c} ";
			}
		}
		return text;
	}

	public static string ListInvalidPathChars(string fn)
	{
		string text = string.Empty;
		char[] invalidPathChars = Path.GetInvalidPathChars();
		foreach (char c in invalidPathChars)
		{
			if (fn.Contains(c))
			{
				text += $"{c} ";
			}
		}
		return text;
	}

	/// <summary>
	/// For "C:\a\b\c.txt", the parent is C:\a\b and the result is C:\a.
	/// </summary>
	public static string GetGrandparentDirectory(string fn)
	{
		return Directory.GetParent(fn).Parent.FullName;
	}

	public static bool IsFile(string sa)
	{
		// File.GetAttributes throws if the path does not exist.
		FileAttributes attributes = File.GetAttributes(sa);
		return (attributes & FileAttributes.Directory) != FileAttributes.Directory;
	}

	/// <summary>
	/// Checks the disk first, then falls back to the text. A trailing separator (either pooled
	/// string from GetDirectorySeparator) or a missing extension means directory. For example, a
	/// nonexistent "out/data" gives true and "report.txt" gives false.
	/// </summary>
	public static bool IsDirectoryPath(string path)
	{
		if (path == null)
		{
			throw new ArgumentNullException(StringPool.GetString(313769914));
		}

		path = path.Trim();
		if (Directory.Exists(path))
		{
			return true;
		}
		if (File.Exists(path))
		{
			return false;
		}
		if ((new string[2] { StringPool.GetString(313769947), StringPool.GetString(313761022) }).Any((string q) =>
		    path.EndsWith(q)))
		{
			return true;
		}
		return string.IsNullOrWhiteSpace(Path.GetExtension(path));
	}

	public static bool IsValidZipArchive(string fileName)
	{
		if (!IsFile(fileName))
		{
			return false;
		}
		try
		{
			string text = fileName;
			using (System.IO.Compression.ZipArchive zipArchive = System.IO.Compression.ZipFile.OpenRead(text))
			{
				// Reading Entries makes the archive's directory be parsed, so a corrupt file fails
				// here. Only InvalidDataException maps to false; other exceptions reach the
				// caller.
				_ = zipArchive.Entries;
				return true;
			}
		} catch (InvalidDataException)
		{
			return false;
		}
	}

	public static string GetNormalizedExtension(string fn)
	{
		// Lowercases the extension and removes every occurrence of the pooled string.
		return Path.GetExtension(fn).ToLower().Replace(StringPool.GetString(313757245), string.Empty);
	}

	/// <summary>
	/// Writes ASCII CR (13), LF (10) or space (32) bytes. Any other enum value writes nothing.
	/// </summary>
	public static void WriteEndOfLine(BinaryWriter bw, MiteZa.fsettings.FEndOfLineChar eol)
	{
		if (eol == MiteZa.fsettings.FEndOfLineChar.CRLF)
		{
			bw.Write((byte)13);
			bw.Write((byte)10);
		} else if (eol == MiteZa.fsettings.FEndOfLineChar.LF)
		{
			bw.Write((byte)10);
		} else if (eol == MiteZa.fsettings.FEndOfLineChar.CR)
		{
			bw.Write((byte)13);
		} else if (eol == MiteZa.fsettings.FEndOfLineChar.Space)
		{
			bw.Write((byte)32);
		}
	}

	/// <summary>
	/// Same mapping as the BinaryWriter overload, but the characters pass through the writer's
	/// encoding.
	/// </summary>
	public static void WriteEndOfLine(StreamWriter sw, MiteZa.fsettings.FEndOfLineChar eol)
	{
		if (eol == MiteZa.fsettings.FEndOfLineChar.CRLF)
		{
			sw.Write((char)13);
			sw.Write((char)10);
		} else if (eol == MiteZa.fsettings.FEndOfLineChar.LF)
		{
			sw.Write((char)10);
		} else if (eol == MiteZa.fsettings.FEndOfLineChar.CR)
		{
			sw.Write((char)13);
		} else if (eol == MiteZa.fsettings.FEndOfLineChar.Space)
		{
			sw.Write((char)32);
		}
	}

	public static string GetEndOfLineName(MiteZa.fsettings.FEndOfLineChar eol)
	{
		if (eol == MiteZa.fsettings.FEndOfLineChar.CRLF)
		{
			return StringPool.GetString(313769905);
		}
		if (eol == MiteZa.fsettings.FEndOfLineChar.LF)
		{
			return StringPool.GetString(313758690);
		}
		if (eol == MiteZa.fsettings.FEndOfLineChar.CR)
		{
			return StringPool.GetString(313769894);
		}
		if (eol == MiteZa.fsettings.FEndOfLineChar.Space)
		{
			return StringPool.GetString(313760837);
		}
		// Any other end-of-line value has no name.
		return string.Empty;
	}

	/// <summary>
	/// Empties the directory but keeps the directory itself. Subdirectories are removed
	/// recursively, and exceptions reach the caller.
	/// </summary>
	public static void ClearDirectory(string directory)
	{
		DirectoryInfo directoryInfo = new DirectoryInfo(directory);
		FileInfo[] files = directoryInfo.GetFiles();
		foreach (FileInfo fileInfo in files)
		{
			fileInfo.Delete();
		}
		DirectoryInfo[] directories = directoryInfo.GetDirectories();
		foreach (DirectoryInfo subDirectory in directories)
		{
			subDirectory.Delete(true);
		}
	}

	/// <summary>
	/// Returns true when the file is absent or was deleted. Returns false when the user declines or
	/// deletion fails, and in that case the error is shown.
	/// </summary>
	public static bool DeleteFileWithConfirmation(string filepath)
	{
		if (File.Exists(filepath))
		{
			// Any answer other than true counts as a refusal.
			if (AppBootstrap.GetLogger().AskYesNo(filepath + Environment.NewLine +
			                                      Environment.NewLine + ResourceStrings.ResourceString313701940(),
				   ResourceStrings.ResourceString318()) == true)
			{
				try
				{
					File.Delete(filepath);
				} catch (Exception ex)
				{
					AppBootstrap.GetLogger().ShowException(ex, ResourceStrings.GetText327(), filepath);
					return false;
				}
				return true;
			}
			return false;
		}
		return true;
	}

	public static bool DeleteDirectoryWithConfirmation(string path)
	{
		if (Directory.Exists(path))
		{
			// Only top-level files are counted. A directory holding only subdirectories returns
			// true without a prompt and is left as is.
			if (Directory.GetFiles(path).Length == 0)
			{
				return true;
			}
			if (AppBootstrap.GetLogger().AskYesNo(ResourceStrings.ResourceString090(), ResourceStrings.LocalizedString025()) == true)
			{
				try
				{
					ClearDirectory(path);
				} catch (Exception ex)
				{
					AppBootstrap.GetLogger().ShowException(ex,
						ResourceStrings.GetText326() + StringPool.GetString(313761014), path);
					return false;
				}
				return true;
			}
			return false;
		}
		return true;
	}

	public static string FormatTimestamp(DateTime dt)
	{
		return dt.ToString(StringPool.GetString(313769886));
	}
}
