/*
 * File-name filters for a file dialog, each holding a description and a list of patterns. The
 * factory methods pick a wildcard filter when a pattern holds '*' or '?', and a suffix filter
 * otherwise. FilterString produces the "description|a;b" form that CreateFilterFromString parses
 * back. IncludeFile decides whether a path passes, and WildcardMatcher does a case-insensitive
 * recursive match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
	public abstract class AFileNameFilter
	{
		#region variables and static methods
		private string mDescription;
		private string[] mFilters;
		private string mFomattedText;

		/// <summary>
		/// For example, {"*.txt"} gives a WildcardFileFilter and {".txt"} gives a
		/// SimpleExtentionFilter.
		/// </summary>
		public static AFileNameFilter CreateFilter(string descrption, string[] filters)
		{
			if (filters == null)
				throw new ArgumentNullException();

			if (filters.Length == 0)
				throw new ArgumentException();

			bool bWildcard = CheckWildcards(filters);
			if (bWildcard)
				return new WildcardFileFilter(descrption, filters);
			else
				return new SimpleExtentionFilter(descrption, filters);
		}

		public static AFileNameFilter CreateFilterFromString(string description, string extensions)
		{
			ThrowHelper.CheckArgumentNull(extensions, "extensions");
			// Empty pieces are dropped, so "*.txt;;*.doc" gives two entries, while ";" gives none
			// and throws.
			var items = extensions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if (items.Length <= 0)
				throw new ArgumentException("Invalid FilterString");

			return CreateFilter(description, items);
		}

		public static AFileNameFilter CreateFilterFromString(string filterString)
		{
			// The string must split into exactly two non-empty pieces: "Text|*.txt" works, but
			// "|*.txt" (one piece) or a description containing '|' (three pieces) throws.
			var elements = filterString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			if (elements.Length != 2)
				throw new ArgumentException("Invalid FilterString");

			return CreateFilterFromString(elements[0], elements[1]);
		}

		private static char[] msWildcards = new[] { '*', '?' };
		private static bool CheckWildcards(string[] filters)
		{
			bool bRet = false;
			foreach (var item in filters)
			{
				if (!String.IsNullOrEmpty(item) && item.IndexOfAny(msWildcards) != -1)
				{
					bRet = true;
					break;
				}
			}
			return bRet;
		}
		#endregion variables and static methods

		protected AFileNameFilter(string description, string[] filters)
		{
			if (filters == null)
				throw new ArgumentNullException();

			if (filters.Length < 1)
				throw new ArgumentException("extensions list can not be empty");

			// The array is kept by reference, so later changes to it show in IncludeFile and
			// FilterString but not in a ToString result that is already cached.
			mDescription = description == null ? String.Empty : description;
			mFilters = filters;
		}

		#region properties
		public string Description
		{
			get { return mDescription; }
		}

		public string[] Filters
		{
			get { return mFilters; }
		}

		public string FilterString
		{
			get { return GetFilterString(); }
		}

		/// <summary>
		/// Description "Text" with {"*.txt", "*.doc"} gives "Text|*.txt;*.doc".
		/// </summary>
		private string GetFilterString()
		{
			if (Filters.Length <= 0)
				return string.Empty;
			//Ex. Description text|*.txt;*.doc;*.xls
			StringBuilder sb = new StringBuilder();
			StringBuilder filters = new StringBuilder();
			filters.Append(Filters[0]);
			for (int i = 1; i < Filters.Length; ++i)
			{
				filters.Append(';');
				filters.Append(Filters[i]);
			}
			sb.AppendFormat(@"{0}|{1}", Description, filters);
			return sb.ToString();
		}

		#endregion properties

		#region methods

		public virtual bool IncludeFile(string filename)
		{
			return true;
		}

		/// <summary>
		/// Built once and cached: the joined patterns are appended in parentheses unless the
		/// description already contains them, so "Drawings (*.dwg)" stays as it is while "Drawings"
		/// becomes "Drawings (*.dwg)".
		/// </summary>
		public override string ToString()
		{
			if (mFomattedText == null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(mFilters[0]);
				for (int i = 1; i < mFilters.Length; ++i)
				{
					sb.Append(";");
					sb.Append(mFilters[i]);
				}
				if (mDescription.Contains(sb.ToString()))
					mFomattedText = string.Format("{0}", mDescription);
				else
					mFomattedText = string.Format("{0} ({1})", mDescription, sb.ToString());
			}
			return mFomattedText;
		}
		#endregion methods

		private class SimpleExtentionFilter : AFileNameFilter
		{
			public SimpleExtentionFilter(string description, string[] extensions)
				: base(description, extensions)
			{
			}

			public override bool IncludeFile(string path)
			{
				if (Filters == null || Filters.Length == 0)
					return true;

				// A rooted path is cut to its file name, while a relative one is tested whole; the
				// suffix test is case-sensitive, so "plan.DWG" fails ".dwg", and an empty name
				// matches nothing.
				string path2 = path;
				if (Path.IsPathRooted(path2))
					path2 = Path.GetFileName(path);

				bool bRet = false;
				if (!string.IsNullOrEmpty(path2))
				{
					foreach (string extension in Filters)
					{
						if (path2.EndsWith(extension))
						{

							bRet = true;
							break;
						}
					}
				}
				return bRet;
			}
		}

		private class WildcardFileFilter : AFileNameFilter
		{
			public WildcardFileFilter(string description, string[] wildcards)
				: base(description, wildcards)
			{
				// Each entry needs a wildcard to pass IsValid, so {"*.txt", "readme"} passes
				// CreateFilter's check yet throws here.
				foreach (var wildcard in wildcards)
				{
					if (!WildcardMatcher.IsValid(wildcard))
					{
						throw new ArgumentException("invalid wildcard format " + wildcard);
					}
				}
			}

			public override bool IncludeFile(string path)
			{
				bool bRet = false;
				string fileName = path;
				if (Path.IsPathRooted(fileName))
					fileName = Path.GetFileName(path);

				foreach (var wildcard in Filters)
				{
					bRet = WildcardMatcher.Match(fileName, wildcard);
					if (bRet)
						break;
				}
				return bRet;
			}

		}
	}

	internal static class WildcardMatcher
	{
		/// <summary>
		/// Matches FileName based on wildcard pattern
		/// </summary>
		/// <param name="filename">Name of the file to check</param>
		/// <param name="pattern">File name pattern with optional wildcard characters
		///  ('?' for matching exactly one arbitrary character; '*' for matching zero or more arbitrary characters).</param> 
		/// <returns> True if file matches the wildcard pattern; false otherwise. </returns>
		public static unsafe bool Match(string filename, string pattern)
		{
			// Both strings are lower-cased, which makes the match case-insensitive; a pinned
			// string ends in '\0', which MatchInternal uses as its end marker.
			string lFileName = filename.ToLower();
			string lpattern = pattern.ToLower();
			fixed (char* lfilenamePtr = lFileName)
			{
				fixed (char* lpatternPtr = lpattern)
				{
					return MatchInternal(lfilenamePtr, lpatternPtr);
				}
			}
		}

		/// <summary>
		/// Mathes FileName based on wildcard pattern
		/// </summary>
		/// <param name="file">Name of the file to check</param>
		/// <param name="pattern">File name pattern with optional wildcard characters (? for matching exactly one arbitrary character; * for matching zero or more arbitrary characters).</param>
		/// <returns> True if file matches the wildcard pattern; false otherwise. </returns>
		private static unsafe bool MatchInternal(char* filename, char* pattern)
		{
			// base case 1: matches if text and pattern are both empty
			if (*filename == 0)
			{
				// Once the name is used up, only trailing '*' characters may remain: "ab" matches
				// "ab**" but fails "ab?".
				if (*pattern != '*')
					return *pattern == '\0';
				else
					return MatchInternal(filename, pattern + 1);
			}

			// base case 2: matches or mismatches on the first character
			switch (*pattern)
			{
				case '\0':
					return false;

				// recursive case
				case '*':
					// First lets '*' match nothing, then lets it take one more character: "a.txt"
					// against "*.txt" fails the empty try and succeeds once '*' takes the "a".
					return MatchInternal(filename, pattern + 1) || MatchInternal(filename + 1, pattern);

				// recursive case
				case '?':
					return MatchInternal(filename + 1, pattern + 1);

				// recursive case
				default:
					return *pattern == *filename && MatchInternal(filename + 1, pattern + 1);
			}

		}

		public static bool IsValid(string pattern)
		{
			bool retVal = true;

			List<char> elementList = new List<char>(System.IO.Path.GetInvalidFileNameChars());
			elementList.Remove('*');
			elementList.Remove('?');
			//Invalid for Windows: <>:"/\|?*

			bool wildcardFound = false;
			foreach (char element in pattern)
			{
				if (elementList.Contains(element))
				{
					retVal = false;
					break;
				}
				if ((element == '*') || (element == '?'))
				{
					wildcardFound = true;
				}
			}
			// Valid characters alone are not enough: "*.txt" passes, while "a.txt" (no wildcard)
			// and "a|b*" (invalid character) fail.
			if (retVal == true)
			{
				return wildcardFound;
			}
			else
			{
				return false;
			}
		}
	}
}
