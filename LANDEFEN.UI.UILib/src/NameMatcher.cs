using System;



namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Utility to check wether the given string fits the regular expression pattern.
	/// </summary>
	/// <remarks>
	/// Expression literals supported :
	/// 1 - '*' matches any number of characters. Null strings fit too.
	/// 2- '?' matches any character.
	/// 3- '#' matches any numeral character.
	/// 4- '~' negates the whole grop of pattern characters.
	/// 5- '[' and ']' define a set of characters that can match the input . Example "[aeiou]". If the set is preceded with '~' , this is a mismatch and vice versa.
	/// 6- '-' denotes an ascending range. Example "[a-e]" means any of "a"=="e". Note that it is not reverse as "e-a" and neither "b-a", but equal as "f-f".
	/// </remarks>
	public class NameMatcher
	{
		 /// <summary>
		/// The 'ß' charactor.
		/// </summary>
		private const char kSharps			= (char)223;		// 'ß' charactor
		/// <summary>
		/// The 'S' charactor.
		/// </summary>
		private const char kChar_oc_s       = (char)83;			// 'S' charactor
		/// <summary>
		/// The 's' charactor.
		/// </summary>
		private const char kChar_lc_s		= (char)115;		// 's' charactor 
		/// <summary>
		/// The '~' charactor.
		/// </summary>                                      
		private const char kNegate			= (char)126;        // '~' charactor
		/// <summary>
		/// The null charactor.
		/// </summary>
		private const char kEOS				= (char)0;          // null charactor
		/// <summary>
		/// The '*' charactor.
		/// </summary>                                      
		private const char kAsterisk		= '*';        // '*' charactor
		/// <summary>
		/// The '?' charactor.
		/// </summary>
		private const char kQuestionMark	= '?';        // '?' charactor
		/// <summary>
		/// The '@' charactor.
		/// </summary>
		private const char kAtMark			= '@';        // '@' charactor
		/// <summary>
		/// The '#' charactor.
		/// </summary>                                      
		private const char kPoundMark		= '#';        // '#' charactor
		/// <summary>
		/// The '.' charactor.
		/// </summary>
		private const char kPeriodMark		= '.';        // '.' charactor
		/// <summary>
		/// The ' ' charactor.
		/// </summary>                                      
		private const char kSpace			= ' ';        // ' ' charactor
		/// <summary>
		/// The '[' charactor.
		/// </summary>
		private const char kLeftBracket		= '[';        // '[' charactor
		/// <summary>
		/// The ']' charactor.
		/// </summary>                                      
		private const char kRightBracket	= ']';        // ']' charactor
		/// <summary>
		/// The '-' charactor.
		/// </summary>
		private const char kHyphen			= '-';        // '-' charactor 
		/// <summary>
		/// The '`' charactor.
		/// </summary>                                      
		private const char kEscape			= '`';        // '`' charactor
		/// <summary>
		/// The ',' charactor.
		/// </summary>
		private const char kCommas			= ',';        // ',' charactor of Pattern
		/// <summary>
		/// Checks whether the pattern is valid, i.e. not null or empty.
		/// </summary>
		/// <param name="pattern">The pattern to be tested</param>
		/// <returns><b>true</b> if the Pattern is valid, <b>false</b> otherwise.</returns>
		public static bool IsValid(string pattern)
		{
			return !String.IsNullOrEmpty(pattern) && !String.IsNullOrEmpty(pattern.Trim());
		}
		/// <summary>
		/// Matches the given <paramref name="inputString"/> against the <paramref name="pattern"/> using the given <paramref name="ignoreCase"/> and <paramref name="ignoreCommas"/> arguments
		/// and returns <b>true</b> if the match succeeds. <b>false</b> otherwise.
		/// </summary>
		/// <param name="inputString">The input to be tested.</param>
		/// <param name="pattern">The pattern to be matched.</param>
		/// <param name="ignoreCase">Set this argument to <b>true</b> if the match should be case insensitive, <b>false</b> otherwise.</param>
		/// <param name="ignoreCommas">Set this argumnet to <b>true</b> if the match function should not consider commas in the pattern as an OR delimiter, <b>false</b> otherwise.</param>
		/// <returns><b>true</b>, if the <paramref name="pattern"/> matches the <paramref name="inputString"/> using the given combination of arguments, <b>false</b> otherwise.</returns>
		public static bool IsMatch(string inputString, string pattern,bool ignoreCase,bool ignoreCommas)
		{
			if( (string.IsNullOrEmpty(inputString) == true) || (string.IsNullOrEmpty(pattern) == true) )
				return false;
			int temp1 = -1;
			int temp2 = -1;
			return NameMatcher.IsMatch(inputString,pattern,ref temp1,ref temp2,ignoreCase,ignoreCommas);
		}
		/// <summary>
		/// Matches the given <paramref name="inputString"/> against the <paramref name="pattern"/> and returns <b>true</b> if the match succeeds. <b>false</b> otherwise.
		/// </summary>
		/// <param name="inputString">The input to be tested.</param>
		/// <param name="pattern">The pattern to be matched.</param>
		/// <returns><b>true</b>, if the <paramref name="pattern"/> matches the <paramref name="inputString"/>, <b>false</b> otherwise.</returns>
		public static bool IsMatch(string inputString, string pattern)
		{
			if( (string.IsNullOrEmpty(inputString) == true) || (string.IsNullOrEmpty(pattern) == true) )
				return false;
			int temp1 = -1;
			int temp2 = -1;
			return NameMatcher.IsMatch(inputString,pattern,ref temp1,ref temp2,true,false);
		}
		/// <summary>
		/// Matches the given <paramref name="inputString"/> against the <paramref name="pattern"/> using the given <paramref name="ignoreCase"/> and <paramref name="ignoreCommas"/> flags.
		/// </summary>
		/// <remarks>Returns <b>true</b> if the match succeeds and assigns <paramref name="startPos"/> and <paramref name="endPos"/> with the first and last character indecies of the input string that produced
		/// a successful match.</remarks>
		/// <param name="inputString">The input string to be matched.</param>
		/// <param name="pattern">The pattern to match the input string with.</param>
		/// <param name="startPos">The start position of the input string where the match started.</param>
		/// <param name="endPos">The end position of the input string where the match ended.</param>
		/// <param name="ignoreCase">If <b>true</b>, the match will be case-insensitive, case-sensitive otherwise.</param>
		/// <param name="ignoreCommas">If <b>true</b>, the commas in the Pattern are matched as ordinary characters. Otherwise, as the OR separators.</param>
		/// <returns>Returns <b>true</b> if the match succeeds. <b>false</b> otherwise.</returns>
		public static unsafe bool IsMatch(string inputString, string pattern,ref int startPos,ref int endPos,bool ignoreCase,bool ignoreCommas)
		{
            // Null or empty input never matches, even against a lone "*" pattern.
            if (string.IsNullOrEmpty(inputString) || string.IsNullOrEmpty(pattern))
				return false;

            // Pinned strings are read as NUL-terminated; a .NET string's buffer ends in a NUL
            // char, so scanning stops at the string's end.
            fixed (char* pString1 = inputString)
            {
                fixed (char* pString2 = pattern)
                {
                    char* pInputString = pString1;
                    char* pPattern = pString2;
                    char* pPatternEnd;

                    // Each pass tries one comma-separated alternative; the first that matches
                    // wins. Example: "*.dwg,*.dxf" tries "*.dwg", then "*.dxf".
                    while (true)
                    {
                        pPatternEnd = null;

                        if (ignoreCommas == false)
                        {
                            char* pTem = pPattern;
                            // Counts consecutive escape characters so that an odd count before a
                            // comma makes it literal: "a`,b" is one alternative, "a``,b" is two.
                            int escCnt = 0;

                            while (true)
                            {
                                if (*pTem == kEOS)
                                    break;

                                if ((*pTem == kCommas) && ((escCnt & 1) == 0))
                                {
                                    pPatternEnd = pTem;
                                    break;
                                }

                                if (*pTem == kEscape)
                                    escCnt++;
                                else
                                    escCnt = 0;

                                pTem++;
                            }
                        }

                        // No unescaped comma was found, so this is the last alternative; setting
                        // ignoreCommas ends the loop after this try.
                        if (pPatternEnd == null)
                        {
                            pPatternEnd = pPattern + NameMatcher.GetStringLength(pPattern);
                            ignoreCommas = true;
                        }
                        if (MatchMaker(pInputString, pPattern, pPatternEnd, ignoreCase, true, ref startPos, ref endPos))
                            return true;

                        if (ignoreCommas)
                            break;

                        // Skip past the comma to the start of the next alternative.
                        pPattern = pPatternEnd + 1;
                    }
                }
            }

			return false;
		}

		/// <summary>
		/// Checks if the given bytes are equal enforemcing the case-insensitive flag if required.
		/// </summary>
		/// <param name="thisByte">The byte to be checked.</param>
		/// <param name="otherByte">The reference byte.</param>
		/// <param name="ignoreCase">If <b>true</b> , he function will be case-insensitive. Case-sensitive otherwise.</param>
		/// <returns>Returns <b>true</b> if the two given bytes are equal, <b>false</b> otherwise.</returns>
		private static bool IsEqualWorker(char thisByte, char otherByte, bool ignoreCase)
		{
			// Only letter pairs are folded to upper case, so digits and symbols always compare
			// exactly.
			if (ignoreCase && 
                char.IsLetter(thisByte) &&
				char.IsLetter(otherByte))
			{
				return char.ToUpper(thisByte) == char.ToUpper(otherByte);
			}

			return(thisByte == otherByte);
		}

        /// <summary>
        /// Tests the given bytes for the special sharp-s charactor.
        /// </summary>
        /// <param name="inputString">The input string.</param>
        /// <param name="pattern">The regular expression.</param>
        /// <param name="ignoreCase">If <b>true</b> , he function will be case-insensitive. Case-sensitive otherwise.</param>
        /// <param name="rchar">The variable to put the character to.</param>
        /// <returns>Returns <b>true</b> if any of the pointer characters are the sharp-s letter. <b>false</b> otherwise.</returns>
        /// <remarks>If ignoreCase is false, both should be the aforementioned letter to return true. If it is true, any sufficient combination of them will suffice.</remarks>
        private unsafe static bool SharpSChk(char* inputString, char* pattern, bool ignoreCase, ref char rchar)
        {
            // Lets a single sharp-s on one side stand for a doubled "s" on the other side ("ss"
            // or, ignoring case, "SS", "Ss", "sS").
            char* pCheck;
            if (*inputString == kSharps)
                pCheck = pattern;
            else if (*pattern == kSharps)
                pCheck = inputString;
            else
                return false;

            // A doubled s needs two characters; a lone s before the terminator does not count.
            if (*(pCheck + 1) != kEOS)
            {
                if (ignoreCase)
                {
                    if (char.ToUpper(*pCheck) == kChar_oc_s && char.ToUpper(*(pCheck + 1)) == kChar_oc_s)
                    {
                        rchar = *(pCheck);
                        return true;
                    }
                }
                else
                {
                    // Without ignoreCase the two characters must be identical and both 's' or both
                    // 'S'.
                    if (*pCheck != *(pCheck + 1))
                        return false;
                    else if (*pCheck == kChar_lc_s || *pCheck == kChar_oc_s)
                    {
                        rchar = *(pCheck);
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
		/// Matches the given input string with the given pattern.
		/// </summary>
		/// <param name="inputString">A pointer to the input string.</param>
		/// <param name="pattern">A pointer to the pattern string.</param>
		/// <param name="endPat">A pointer to the delimiter charactor ','.</param>
		/// <param name="ignoreCase">If <b>true</b> , he function will be case-insensitive. Case-sensitive otherwise.</param>
		/// <param name="firstCall">Identifies that the current match is the first its kind during the whole process.</param>
		/// <param name="startPos">Assigned by the match starting index.</param>
		/// <param name="endPos">Assigned by the match ending index.</param>
		/// <returns>Returns <b>true</b> if the match operation succeeds, <b>false</b> otherwise.</returns>
		private unsafe static bool MatchMaker(
			char* inputString,
			char* pattern,
			char* endPat,
			bool ignoreCase,
			bool firstCall,
			ref int startPos,
			ref int endPos)
		{
			// A leading '~' is honoured only on the outermost call; every later success or failure
			// returns the inverted value of match.
			bool match = true;

			if (pattern < endPat && *pattern == kNegate)
			{
				if (firstCall)
				{
					match = false;
					pattern++;
				}
			}

			// Callers pass -1 for both positions when they do not want them; any other values ask
			// for the match span.
			bool returnPositions = firstCall ? (startPos != -1 && endPos != -1) : (startPos != -1 || endPos != -1);

			if (firstCall && returnPositions)
			{
				int patternLength = NameMatcher.GetStringLength(pattern);

				//a pattern starting with a star is always matched at the beggining
				if (match && *pattern == kAsterisk && *(pattern + patternLength - 1) == kAsterisk)
				{
					startPos = 0;
					endPos = -1;
				}
				else
				{
					returnPositions = false;
					startPos		= 0;
					endPos			= NameMatcher.GetStringLength(inputString)-1;
				}
			}

            while (pattern < endPat && *inputString!=kEOS)
            {
                bool isPatternValid = false;

                switch ((*pattern))
                {
                case kAsterisk:
                    // Consecutive stars collapse into one. A trailing star matches the rest of the
                    // input.
                    do
                    {
                        pattern++;
                        if (pattern >= endPat)
                        {
                            if (firstCall)
                            {
                                if (returnPositions)
                                    endPos = NameMatcher.GetStringLength(inputString) - 1;
                            }
                            return match;
                        }
                    } while (*pattern == kAsterisk);

                    // Tries the rest of the pattern at each later input position, from the
                    // shortest to the longest text taken by the star.
                    while (*inputString != kEOS)
                    {
                        // Positions are kept only when they are wanted; otherwise -1 is passed
                        // down so the recursive call skips position tracking.
                        startPos = returnPositions ? startPos : -1;
                        endPos   = returnPositions ? endPos   : -1;

                        if (MatchMaker(inputString, pattern, endPat, ignoreCase,false,ref startPos,ref endPos))
                            return match;

                        inputString++;

                        if (returnPositions)
                        {
                            if (firstCall)
                            {
                                startPos = startPos + 1;
                                endPos = startPos - 1;  // only the match starting position will change
                            }
                            else
                                endPos = endPos + 1;    // match starting position was set in a prior recursive call 
                        }
                    }

                    // No start position let the rest of the pattern match.
                    return !match;

                case kQuestionMark:
                    isPatternValid = true;
                    break;

                // '@' matches one letter.
                case kAtMark:
                    if (!char.IsLetter(*inputString))
                        return !match;
                    isPatternValid = true;
                    break;

                case kPoundMark:
                    if (!char.IsDigit(*inputString))
                        return !match;
                    isPatternValid = true;
                    break;

                // '.' matches one character that is neither a letter nor a digit.
                case kPeriodMark:
                    if (char.IsLetterOrDigit(*inputString))
                        return !match;
                    isPatternValid = true;
                    break;

                // A space matches a run of one or more spaces in the input. Extra pattern spaces
                // are consumed only while the input has matching spaces.
                case kSpace:

                    if (*inputString != kSpace)
                        return !match;

                    while (pattern + 1 < endPat && *(pattern + 1) == kSpace && *(inputString + 1) == kSpace)
                    {
                        pattern++;
                        inputString++;

                        if (!firstCall)
                        {
                            if (returnPositions)
                                endPos = endPos + 1;
                        }
                    }

                    // Any remaining input spaces are absorbed, so "a b" matches "a    b".
                    while (*(inputString + 1) == kSpace)
                    {
                        inputString++;

                        if (!firstCall)
                        {
                            if (returnPositions)
                                endPos = endPos + 1;
                        }
                    }

                    isPatternValid = true;

                    break;


                case kLeftBracket:
                    // A '[' with nothing after it inside this alternative fails.
                    if (pattern + 1 >= endPat)
                        return !match;
                    bool isNegated;

                    pattern++;
                    isNegated = *pattern == kNegate;
                    if (isNegated)
                        pattern++;

                    int brackLength = 0;
                    bool isRightBracketFound = false;

                    while (true)
                    {
                        if (pattern >= endPat)
                            return !match;
                        // A ']' right after '[' or "[~" is treated as a member of the set, not as
                        // its end.
                        if (*pattern == kRightBracket && brackLength > 0)
                        {
                            isRightBracketFound = true;
                            break;
                        }

                        char tchar = kEOS;

                        // A '-' between two members forms an inclusive range on raw character
                        // codes, with no case folding. "[a-e]" accepts 'c'; "[e-a]" accepts
                        // nothing.
                        if (*pattern == kHyphen && brackLength > 0 &&
                            pattern + 1 < endPat && *(pattern + 1) != kRightBracket)
                        {
                            if (*(pattern - 1) <= *inputString &&
                                *(pattern + 1) >= *inputString)
                            {
                                isPatternValid = true;
                                break;
                            }
                        }

                        else if (SharpSChk(inputString, pattern, ignoreCase, ref tchar))
                        {
                            if (tchar == *(pattern))
                            {
                                pattern++;
                                isPatternValid = true;
                            }
                            else if (tchar == *inputString)
                            {
                                inputString++;
                                isPatternValid = true;
                            }

                            break;
                        }
                        else if (IsEqualWorker(*pattern, *inputString, ignoreCase))
                        {
                            isPatternValid = true;
                            break;
                        }

                        brackLength++;
                        pattern++;
                    }
                    // The set was scanned to ']' without a hit, so it fails unless it was negated.
                    if (isRightBracketFound)
                    {
                        if (!isNegated)
                            return !match;
                        isPatternValid = true;
                    }

                    else
                    {
                        // A member hit: skip to the closing ']' so the loop step below moves past
                        // it. A negated set with a hit fails.
                        do
                        {
                            pattern++;
                            if (pattern >= endPat)
                                return !match;
                        } while (*pattern != kRightBracket);

                        if (!isNegated)
                            break;
                        return !match;
                    }

                    break;


                // The escape makes the next pattern character match literally; the shared step
                // below consumes both. A trailing escape stays literal.
                case kEscape:

                    if (pattern + 1 >= endPat)
                        break;

                    pattern++;

                    if (!IsEqualWorker(*pattern, *inputString, ignoreCase))
                        return !match;
                    isPatternValid = true;

                    break;

                default:

                    char otherByte = kEOS;

                    // When a sharp-s pairs with "ss", the extra step here and the shared step
                    // below together consume the two-character side.
                    if (SharpSChk(inputString, pattern, ignoreCase, ref otherByte))
                    {
                        if (otherByte == *(pattern))
                        {
                            pattern++;
                            isPatternValid = true;
                        }
                        else if (otherByte == *inputString)
                        {
                            inputString++;
                            isPatternValid = true;
                        }
                    }
                    else
                    {
                        if (IsEqualWorker(*pattern, *inputString, ignoreCase))
                            isPatternValid = true;
                        else
                            return !match;
                    }

                    break;
                }

                // Every case that reaches here consumes one pattern and one input character.
                pattern++;
                inputString++;

                if (isPatternValid)
                {
                    if (!firstCall)
                    {
                        if (returnPositions)
                            endPos = endPos + 1;
                    }
                }
            }

			// Input ran out first; trailing stars may still match nothing.
			if (pattern < endPat)
			{
				while (*pattern == kAsterisk && pattern < endPat)
					pattern++;
			}

			// A match needs the input and this alternative to be used up together.
			if (*inputString == kEOS && pattern >= endPat)
				return match;

			return !match;
		}

		/// <summary>
		/// Gets the string length taking into account that each character is two bytes with the last two bytes being 0x00.
		/// </summary>
		/// <param name="inputString">The NULL terminated input string.</param>
		/// <returns>Return the length of the given input string.</returns>
		private unsafe static int GetStringLength(char* inputString)
		{
			int stringLength = 0;
			
			// A null pointer gives 0 instead of a fault.
			for (; inputString != null && (*inputString) != kEOS; inputString++)
			{
				stringLength++;
			}

			return stringLength;
		}
	}
}
