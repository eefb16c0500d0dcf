/*
 * Turns a typed name into a shell item ID list plus the leftover text that was not parsed.
 * ParseDisplayName checks its inputs and hands the name to one shared static FSPathParser. It then
 * builds a ParseResult from the ID list produced (or the caller's folder when nothing was parsed),
 * the unparsed tail, and the drive flags the parser left behind. FSPathParser chooses a case by
 * the name's prefix (UNC, rooted, drive, relative) and walks the segments with a
 * ShellIDListBuilder, which owns cloned copies of the current folder and its path and moves one
 * name at a time. The parser and its builder are reset at the start of each Parse, and the drive
 * flags are read right after it.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using static LANDEFEN.UI.CustomControls.Win32;


namespace LANDEFEN.UI.UILib.FileDialog
{
    internal abstract class DisplayNameParser
    {
        #region Static members...
        /// <summary>
        /// One instance serves every call, so IsLetterDrive and IsExistDrive always describe the
        /// most recent Parse.
        /// </summary>
        static FSPathParser msPathParser;
        static DisplayNameParser()
        {
            msPathParser = new FSPathParser();
        }
        #endregion // Static members...

        /// <summary>
        /// When nothing is parsed, idList is currentFolderIdList itself rather than a copy;
        /// otherwise it is the parser's clone. Example: "sub\f.txt" with sub in the current folder
        /// parses 4 characters, giving the sub folder and remaining text "f.txt".
        /// </summary>
        public static ParseResult ParseDisplayName(Form owner, ShellIDList currentFolderIdList, string displayName,
                                             out ShellIDList idList, ref SFGAOF attributes)
        {
            ThrowHelper.CheckArgumentNull(owner, "owner");
            ThrowHelper.CheckArgumentNull(currentFolderIdList, "currentFolderIdList");
            ThrowHelper.CheckStringNullOrEmpty(displayName, "displayName");

            int parsedLength = 0;
            idList = null;

            parsedLength = msPathParser.Parse(owner, currentFolderIdList, displayName, out idList, ref attributes);
            if (parsedLength == 0)
            {
                // If can not parse, just use current location and filename.
                idList = currentFolderIdList;
            }

            // A parsedLength of 0 leaves the whole name as the remaining text.
            string remainText = displayName.Substring(parsedLength);

            return new ParseResult(idList, remainText)
            {
                IsLetterDrive = msPathParser.IsLetterDrive,
                IsExistDrive = msPathParser.IsExistDrive
            };
        }

        /// <summary>
        /// Derived classes override this method to parse the name; returns the number of parsed chars.
        /// </summary>
        protected virtual int Parse(Form owner, ShellIDList currentFolderIdList, string name,
                                    out ShellIDList idListRelative, ref SFGAOF attributes)
        {
            // A return of 0 means nothing was consumed, which makes ParseDisplayName fall back to
            // the current folder.
            idListRelative = null;
            return 0;
        }

    }

    /// <summary>
    /// Parse the filesystem path to ShellIDList.
    /// </summary>
    class FSPathParser : DisplayNameParser
    {
        /// <summary>
        /// Keeps Path as the absolute ID list of CurrentFolder and owns clones of both, so callers
        /// may dispose what they pass in; each navigation replaces both values.
        /// </summary>
        class ShellIDListBuilder : IDisposable
        {
            ShellFolder mCurrentFolder;
            ShellIDList mPath;
            SFGAOF mInAttributes;
            Form mOwner;

            public ShellIDListBuilder()
            {
                Reset();
            }

            #region IDisposable Members
            /// <summary>
            /// Releases the owned folder and path; Reset calls it before pointing the builder back
            /// at the desktop.
            /// </summary>
            public void Dispose()
            {
                if (mPath != null)
                    mPath.Dispose();

                if (mCurrentFolder != null)
                    mCurrentFolder.Dispose();
            }
            #endregion // IDisposable Members

            public Form Owner
            {
                get { return mOwner; }
                set
                {
                    // NavigateTo passes this form's handle as the parent window to
                    // ParseDisplayName, so Owner must be set before any navigation.
                    ThrowHelper.CheckArgumentNull(value, "Owner");
                    mOwner = value;
                }
            }

            public ShellFolder CurrentFolder
            {
                get
                {
                    ThrowHelper.CheckArgumentNull(mCurrentFolder, "CurrentFolder");
                    return mCurrentFolder;
                }
                private set
                {
                    ThrowHelper.CheckArgumentNull(value, "CurrentFolder");

                    if (mCurrentFolder != null)
                        mCurrentFolder.Dispose();

                    // The previous folder is disposed and a clone is stored, so the caller keeps
                    // ownership of the object it passed.
                    mCurrentFolder = (ShellFolder)value.Clone();
                }
            }

            /// <summary>
            /// The allocated memory will be release before navigating.
            /// </summary>
            public ShellIDList Path
            {
                get
                {
                    ThrowHelper.CheckArgumentNull(mCurrentFolder, "Path");
                    return mPath;
                }
                set
                {
                    ThrowHelper.CheckArgumentNull(value, "Path");

                    // Assigning the same reference does nothing; otherwise the new value is
                    // cloned, and the old path is disposed only after the clone succeeds. If
                    // cloning throws, the old path is kept and the error is swallowed.
                    if (mPath != value)
                    {
                        ShellIDList oldPath = mPath;

                        try
                        {
                            mPath = (ShellIDList)value.Clone();

                            if (oldPath != null)
                                oldPath.Dispose();
                        }
                        catch
                        {
                            mPath = oldPath;
                        }
                    }
                }
            }

            /// <summary>
            /// Points the builder at the desktop root; the result of SetCurrentFolder is ignored
            /// here.
            /// </summary>
            public void Reset()
            {
                Dispose();
                SetCurrentFolder(ShellIDList.Desktop);
            }

            // Set new location to the builder
            public bool SetCurrentFolder(ShellIDList currentFolderIdList)
            {
                ThrowHelper.CheckArgumentNull(currentFolderIdList, "currentFolderIdList");

                try
                {
                    CurrentFolder = new ShellFolder(currentFolderIdList);
                    Path = (ShellIDList)currentFolderIdList.Clone();
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Always should provide IDList[attributes]In
            /// </summary>
            public SFGAOF Attributes
            {
                get
                { 
                    // Queries the current Path using the stored request flags, so the result
                    // follows whatever folder navigation last reached.
                    return ShellIDList.GetAttributes(Path, mInAttributes);
                }
                set
                {
                    mInAttributes = value;

                    // These two flags are always added to the request, whatever the caller passes;
                    // 0 becomes exactly these two.
                    mInAttributes |= SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR;
                }
            }

            /// <summary>
            /// "." succeeds without moving. ".." always reports success, even if GoUp could not
            /// shorten the path. Any other name is parsed against the current folder. The call
            /// succeeds only when the shell accepts the name and the item is not a file, and then
            /// Path and CurrentFolder are both extended. Exceptions from the shell call propagate.
            /// </summary>
            public bool NavigateTo(string name)
            {
                if (string.IsNullOrEmpty(name))
                    return false;

                if (".".Equals(name))
                    return true;

                if (@"..".Equals(name))
                {
                    GoUp();
                    return true;
                }
                                
                int parsedChars = 0;
                ShellIDList newIdList = null;
                // A copy is used because ParseDisplayName overwrites its attributes argument;
                // mInAttributes must stay the request mask for later calls.
                SFGAOF attributes = mInAttributes;

                try
                {
                    int hr = CurrentFolder.ParseDisplayName(mOwner.Handle, IntPtr.Zero, name, ref parsedChars, out newIdList, ref attributes);
                    if (HRESULT.SUCCEEDED(hr))
                    {
                        // A file stops navigation, so ParseRelative leaves its name in the
                        // remaining text.
                        if (ShellIDList.IsFile(attributes))
                            return false;

                        Path = Path.Combine(newIdList);
                        CurrentFolder = new ShellFolder(Path);
                        return true;
                    }
                }
                finally
                {
                    // The relative list from the shell is freed whether or not navigation
                    // succeeded; Path stores its own clone of the combined list.
                    if (newIdList != null)
                        newIdList.Dispose();
                }

                return false;
            }

            /// <summary>
            /// The folder is rebuilt only when RemoveLastID reports success; otherwise the builder
            /// is left unchanged.
            /// </summary>
            void GoUp()
            {
                if (Path.RemoveLastID())
                {
                    CurrentFolder = new ShellFolder(Path);
                }
            }
        }

        ShellIDListBuilder mBuilder;

        public FSPathParser()
        {
            mBuilder = new ShellIDListBuilder();
        }

        /// <summary>
        /// The order of the tests matters, because "\\" must be tested before "\" since both begin
        /// with a backslash. Examples: "\\srv\x" is UNC, "\x" is rooted, "C:\x" is a drive path
        /// (':' at index 1), and "x\y" is relative.
        /// </summary>
        protected override int Parse(Form owner, ShellIDList currentFolderIdList, string name,
                                     out ShellIDList idListRelative, ref SFGAOF attributes)
        {
            ThrowHelper.CheckArgumentNull(name, "name");
            ThrowHelper.CheckArgumentNull(owner, "owner");

            idListRelative = null;
            int parsedChars = 0;

            // Resetting clears the folder left by the previous call; the UNC case navigates from
            // the desktop this leaves.
            mBuilder.Reset();
            mBuilder.Owner = owner;
            mBuilder.Attributes = attributes;

            // The flags are cleared on every call so a previous name's drive state does not carry
            // over.
            mIsLetterDrive = false;
            mIsExistDrive = false;

            // Case 1: UNC form
            if (name.StartsWith(@"\\"))
            {
                parsedChars = ParseUNC(name);
            }

            // Case 2: Path form with a root
            else if (name.StartsWith(@"\"))
            {
                parsedChars = ParseRoot(name);
            }

            // Case 3: Path form with a drive
            else if (name.IndexOf(':') == 1)
            {
                parsedChars = ParseDrive(name);
            }

            // Case 4: Relative path form
            else
            {
                // Only the relative case starts from the caller's folder; the other cases pick
                // their own starting root.
                mBuilder.SetCurrentFolder(currentFolderIdList);
                parsedChars = ParseRelative(name);
            }

            if (parsedChars > 0)
            {
                // The caller gets its own clone, and attributes is written back only when at least
                // one character was consumed.
                idListRelative = (ShellIDList)mBuilder.Path.Clone();
                attributes = mBuilder.Attributes;
            }

            return parsedChars;
        }

        bool  mIsLetterDrive;
        bool  mIsExistDrive;

        public bool IsLetterDrive { get { return mIsLetterDrive; } }
        public bool IsExistDrive { get { return mIsExistDrive; } }
        #region Drive parsing...

        /// <summary>
        /// Example: "C:\Dir\f.txt" counts 3 for "C:\" and then parses "Dir\f.txt". "C:" counts 2.
        /// "C:foo" goes whole to ParseRelative, which throws because it contains ':'. A non-letter
        /// drive character, or a missing root directory, returns 0; the flags tell which of the two
        /// happened.
        /// </summary>
        private int ParseDrive(string name)
        {
            ThrowHelper.CheckStringNullOrEmpty(name, "name");

            int parsedChars = 0;
            char driveChar = name[0];

            string remainName = string.Empty;
            int startIndex = 1; // for ':'
            if (name.Length > startIndex + 1) // at least have drive char and next char
            {
                if (name[startIndex + 1] == '\\')
                {
                    remainName = name.Substring(startIndex + 2);
                    parsedChars += startIndex + 2;
                }
                else
                {
                    return ParseRelative(name);
                }
            }
            else if (name.Length == startIndex + 1)
            {
                remainName = string.Empty;
                parsedChars += startIndex + 1;
            }

            string driveRoot = $"{driveChar}:\\";
            bool bOK = false;

            mIsLetterDrive = true;
            if (!char.IsLetter(driveChar))
            {
                mIsLetterDrive = false;
            }

            if (mIsLetterDrive)
            {
                // DirectoryInfo.Exists decides whether the drive root is present before the shell
                // is asked for its ID list.
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(driveRoot);
                
                if (di.Exists)
                {
                    using (ShellIDList driveIDList = ShellIDList.FromPath(driveRoot))
                    {
                        bOK = mBuilder.SetCurrentFolder(driveIDList);
                    }

                    mIsExistDrive = bOK;
                }
            }

            if (!bOK)
                return 0;

            // A doubled separator is absorbed here, so "C:\\Dir" counts 4 before "Dir".
            if (remainName.StartsWith(@"\"))
            {
                remainName = remainName.Substring(1);
                parsedChars++;
            }

            if (!string.IsNullOrEmpty(remainName))
            {
                // With Dir present and f.txt a file, "C:\Dir\f.txt" gives 3 + 4 = 7, leaving
                // "f.txt".
                parsedChars += ParseRelative(remainName);
            }

  
            return parsedChars;
        }

        /// <summary>
        /// The root comes from the process's current directory, not from the dialog's folder.
        /// "\Dir\x" with Dir present gives 1 + 4 = 5. A root that cannot be opened throws instead
        /// of returning 0.
        /// </summary>
        private int ParseRoot(string name)
        { 
            ThrowHelper.CheckStringNullOrEmpty(name, "name");

            int parsedChars = 1; // for root's '\\'
            bool bOK = false;
            string remainName = name.Substring(1);
            // Go to root
            using (ShellIDList rootIDList = ShellIDList.FromPath(System.IO.Path.GetPathRoot(Environment.CurrentDirectory)))
            {
                bOK = mBuilder.SetCurrentFolder(rootIDList);
            }

            if (!bOK)
                throw new InvalidOperationException("Change to root folder failed");

            // Following is based on the IIDList of root folder
            if (!string.IsNullOrEmpty(remainName))
            {
                parsedChars += ParseRelative(remainName);
            }

            // OK
            return parsedChars;
        }
        #endregion // Drive parsing...

        #region Relative and UNC parsing...
        private int ParseRelative(string name)
        {
            int parsedChars = 0;

            if (string.IsNullOrEmpty(name))
                return parsedChars;

            // invalid characters
            if (name.IndexOf(':') != -1)
            {
                throw new InvalidNameException(string.Format(StringTable.InvalidFileNameWarning, name));
            }

            // a root is not allowed in a relative path
            if (name.StartsWith(@"\"))
            {
                throw new InvalidNameException(string.Format(StringTable.InvalidFileNameWarning, name));
            }


            string tempName = name;
            // Each folder entered adds its length and that of the separator after it;
            // "a\b\x.dwg" with a and b present yields 4, leaving "x.dwg".
            while (!string.IsNullOrEmpty(tempName))
            {
                string pureName;

                int tempPathEnd = tempName.IndexOf('\\');
                if (tempPathEnd != -1)
                {
                    // A "path" to be parsed.
                    pureName = tempName.Substring(0, tempPathEnd);
                    tempName = tempName.Substring(tempPathEnd + 1);
                }
                else
                {
                    // The last "path" waiting to be parsed.
                    pureName = tempName;
                    tempName = string.Empty;
                }

                // Navigating
                if (string.IsNullOrEmpty(pureName))
                {
                    // An empty segment, as in "a\\b", sets the whole count to 0. ParseDisplayName
                    // then keeps the current folder and the full text, even though the builder has
                    // already moved.
                    parsedChars = 0;
                    break;
                }
                else if (WildcardMatcher.IsValid(pureName))
                {
                    // A wildcard segment stops the walk, so "a\*.txt" counts 2 and leaves "*.txt"
                    // for the result's IsWildcard.
                    break;
                }
                else if (mBuilder.NavigateTo(pureName))
                {
                    // The separator is counted only when one followed the segment, so a final
                    // folder name such as "a" in "x\a" is consumed without an extra character.
                    parsedChars += pureName.Length + (tempPathEnd != -1 ? 1 : 0);
                }
                else // Include the folder not exists case
                {
                    if (pureName.IndexOf(@"\") != -1)
                    {
                        parsedChars = 0;
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return parsedChars;
        }

        /// <summary>
        /// Example: "\\srv\share\f.txt" counts 2 + 3 = 5 for the server, 6 after its separator,
        /// then adds what ParseUNCRelative consumes. An empty server, or one that cannot be opened
        /// from the desktop, throws InvalidNameException.
        /// </summary>
        private int ParseUNC(string name)
        {
            string text = name.Substring(2);
            int parsedChars = 0;
            int prefixChars = 0;
            parsedChars += 2;

            // First get server name
            int serverEnd = text.IndexOf(@"\");
            string server;
            if (serverEnd == -1)
                server = text;
            else
                server = text.Substring(0, serverEnd);

            parsedChars += server.Length;

            // The UNC root folder : "\\server"
            string uncRoot = $@"\\{server}";

            // Go to the UNC root folder first
            if (!string.IsNullOrEmpty(server) && mBuilder.NavigateTo(uncRoot))
            {
                text = text.Substring(server.Length);
                if (text.IndexOf('\\') == 0)
                {
                    text = text.Substring(1);
                    parsedChars++;
                }

                if (!string.IsNullOrEmpty(text))
                {
                    // With share present and f.txt a file, this returns 6 ("share\"), so the total
                    // is 12 and the remaining text is "f.txt". A result of 0 makes the whole UNC
                    // parse count as 0.
                    prefixChars = ParseUNCRelative(uncRoot, text);
                    if (prefixChars > 0)
                        parsedChars += prefixChars;
                    else
                        parsedChars = 0;
                }
            }
            else
            {
                parsedChars = 0;
                throw new InvalidNameException(string.Format(StringTable.InvalidFileNameWarning, uncRoot));
            }

            return parsedChars;
        }

        /// <summary>
        /// Each segment is added to the accumulated UNC path and navigated as one full path from a
        /// freshly reset builder. On the first segment that is empty or fails, Path is set back to
        /// the clone saved before the reset, so it still names the last share or folder reached.
        /// </summary>
        private int ParseUNCRelative(string uncRoot, string name)
        {
            int parsedChars = 0;

            if (string.IsNullOrEmpty(name))
                return 0;

            string temp = name;
            string pureName;
            string text = uncRoot;
            while (!string.IsNullOrEmpty(temp))
            {
                int tempChar = temp.IndexOf('\\');
                if (tempChar != -1)
                {
                    pureName = temp.Substring(0, tempChar);
                    temp = temp.Substring(tempChar + 1);
                }
                else
                {
                    pureName = temp;
                    temp = string.Empty;
                }

                ShellIDList idlistSave = (ShellIDList)mBuilder.Path.Clone();
                mBuilder.Reset();

                // Path.Combine inserts the separator, so "\\srv" plus "share" becomes
                // "\\srv\share".
                text = System.IO.Path.Combine(text, pureName);

                if (!string.IsNullOrEmpty(pureName) && mBuilder.NavigateTo(text))
                {
                    parsedChars += pureName.Length + (tempChar != -1 ? 1 : 0);
                }
                else
                {
                    mBuilder.Path = idlistSave;
                    break;
                }
            }

            return parsedChars;
        }

        #endregion // Relative and UNC parsing...

    }
}
