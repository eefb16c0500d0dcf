/*
 * Validates a dialog's typed text and current folder, then delegates to DisplayNameParser and
 * returns its ParseResult. FilePathChecker supplies the character checks used before parsing on
 * the whole path, and afterwards on the leftover text through ParseResult.IsFilename. ParseResult
 * pairs the target folder with the leftover text, and works out its wildcard and file name answers
 * from that text on every read.
 */
using System;
using System.IO;
using System.Windows.Forms;

using static LANDEFEN.UI.CustomControls.Win32;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// The result of FilenameParser.Parse()
    /// </summary>
    class ParseResult
    {
        #region Members...
        string mRemainText;
        ShellIDList mTargetFolder;
        bool  mIsLetterDrive;
        bool  mIsExistDrive;
        #endregion // Members...

        #region Public properties...
        /// <summary>
        /// If the remain text is contain wildcard chars
        /// </summary>
        public bool IsWildcard
        {
            get
            {
                if (string.IsNullOrEmpty(mRemainText))
                    return false;

                return WildcardMatcher.IsValid(mRemainText);
            }
        }

        /// <summary>
        /// If the remain text is a filename string
        /// </summary>
        public bool IsFilename
        {
            get
            {
                if (string.IsNullOrEmpty(mRemainText))
                    return false;

                // GetFileName keeps only the part after the last separator, so "a\b.txt" checks
                // "b.txt", while a trailing separator yields an empty name and false.
                string filename = Path.GetFileName(mRemainText);
                return (!string.IsNullOrEmpty(filename)) && FilePathChecker.IsFilenameValid(filename);
            }
        }

        /// <summary>
        /// If the drive is valid Letter drive.<para>
        /// "C:\\","Z:\\"
        /// </para>
        /// </summary>
        public bool IsLetterDrive
        {
            get { return mIsLetterDrive; }
            internal set { mIsLetterDrive = value; }
        }

        /// <summary>
        /// If the drive is exist. Only valid when <see cref="IsLetterDrive"/> is true.
        /// </summary>
        public bool IsExistDrive
        {
            get { return mIsExistDrive; }
            internal set { mIsExistDrive = value; }
        }

        /// <summary>
        /// After parsing, the abslote path idlist
        /// </summary>
        public ShellIDList TargetFolder { get { return mTargetFolder; } }

        public string RemainText { get { return mRemainText; } }
        #endregion // Public properties...

        #region Constructor...
        /// <summary>
        /// Both references are stored without cloning, so TargetFolder may be the very ID list the
        /// caller passed as its current folder.
        /// </summary>
        public ParseResult(ShellIDList targetFolder, string remainText)
        {
            ThrowHelper.CheckArgumentNull(targetFolder, "targetFolder");
            ThrowHelper.CheckArgumentNull(remainText, "remainText");

            mTargetFolder = targetFolder;
            mRemainText = remainText;
        }
        #endregion // Constructor...
    }

    internal class FilenameParser
    {
        /// <summary>
        /// The checks run in order: form disposed, list disposed, relative list, file list, then
        /// path characters; the first failure throws. Attributes start at 0, so the builder asks
        /// only for the two file-system flags it always adds. The out target folder is not used
        /// further because the result carries the same list.
        /// </summary>
        public static ParseResult Parse(Form owner, string text, ShellIDList currentFolder)
        {
            ThrowHelper.CheckArgumentNull(owner, "owner");
            ThrowHelper.CheckArgumentNull(text, "text");
            ThrowHelper.CheckArgumentNull(currentFolder, "currentFolder");

            CheckFormDisposed(owner, "owner");
            CheckShellIDListDisposed(currentFolder, "currentFolder");
            CheckRelativeShellIDList(currentFolder, "currentFolder");
            CheckIsFileShellIDList(currentFolder, "currentFolder");
            ValidatePath(text);

            ShellIDList targetFolder = null;
            SFGAOF attributes = 0;
            ParseResult result = DisplayNameParser.ParseDisplayName(owner, currentFolder, text, out targetFolder, ref attributes);

            return result;
        }

        #region Check "currentFolder" parameter...
        /// <summary>
        /// Requests the folder and file-system flags so IsFile can tell whether the current
        /// location is a file; a file is rejected.
        /// </summary>
        private static void CheckIsFileShellIDList(ShellIDList idList, string name)
        {
            const SFGAOF FILE_ATTRS = SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_FOLDER
                                    | SFGAOF.SFGAO_FILESYSTEM;

            SFGAOF attributes = ShellIDList.GetAttributes(idList, FILE_ATTRS);
            if (ShellIDList.IsFile(attributes))
                throw new ArgumentException(string.Format("{0} could not be a file shell id list", name));
        }
        private static void CheckRelativeShellIDList(ShellIDList idList, string name)
        {
            // Rejects the list when FindChild with the desktop list returns null, the case the
            // message calls a relative list.
            if (idList.FindChild(ShellIDList.Desktop) == null)
                throw new ArgumentException(string.Format("{0} could not be a relative shell id list.", name));
        }
        private static void CheckShellIDListDisposed(ShellIDList idList, string name)
        {
            if (idList.Disposed)
                throw new ObjectDisposedException(name);
        }
        private static void CheckFormDisposed(Form owner, string name)
        {
            if (owner.IsDisposed)
                throw new ObjectDisposedException(name);
        }
        #endregion // Check "currentFolder" parameter...


        private static void ValidatePath(string text)
        {
            if (!FilePathChecker.IsPathValid(text))
                throw new InvalidNameException(string.Format(StringTable.InvalidFileNameWarning, text));
        }
    }

    internal class FilePathChecker
    {
        /// <summary>
        /// If the specified path is valid.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool IsPathValid(string text)
        {
            ThrowHelper.CheckStringNullOrEmpty(text, "text");

            // The path fails if it holds any character from GetInvalidPathChars.
            char[] invalidChars = Path.GetInvalidPathChars();
            return (text.IndexOfAny(invalidChars) <= -1);
        }
        /// <summary>
        /// Besides invalid file name characters, this rejects names made only of dots: "..." trims
        /// to an empty string and fails, while ".txt" trims to "txt" and passes.
        /// </summary>
        public static bool IsFilenameValid(string text)
        {
            ThrowHelper.CheckStringNullOrEmpty(text, "text");

            char[] invalidChars = Path.GetInvalidFileNameChars();
            bool result = !string.IsNullOrEmpty(text);
            result = result && (text.IndexOfAny(invalidChars) < 0);
            result = result && (text.TrimStart('.').Length > 0);

            return result;
        }
    }
}
