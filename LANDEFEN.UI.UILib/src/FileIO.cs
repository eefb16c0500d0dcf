/*
 * Drives the application's file commands: open, import, merge, save, save as, save a copy, save
 * selection, backup copies and crash recovery, most of them exposed as actions through ActionDesc
 * attributes. Dialog entry points collect a file name and hand it to internal routines. Those
 * routines pick a file translator by extension, run it under a progress dialog and report failures
 * through a small family of error-report classes. The scene's current file name is shared state:
 * several paths set it before translator work and then restore or replace it, while the auto-save
 * preferences record which document and auto-save file belong together. When an open, import or
 * save should be retried, the internal routine returns a flag, and its caller queues a background
 * task that calls back onto the main form to show the dialog again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.Display;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.FileDialog;
using SaveFileDialog = LANDEFEN.UI.UILib.FileDialog.SaveFileDialog;
using OpenFileDialog = LANDEFEN.UI.UILib.FileDialog.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.Forms.MessageBox;

namespace LANDEFEN.UI.UILib
{
	public class FileIO
	{
		/// <summary>
		/// Identifier passed with the load and merge timing comments written to the status manager;
		/// other status writes here pass Guid.Empty.
		/// </summary>
		private static readonly Guid msGuid = new Guid("{2244b4b1-d01f-4b9f-bc86-b49e135ca862}");

		/// <summary>
		/// Win32 shell helper used only to report whether an opened file sits on a network path; it
		/// returns nonzero for a network path.
		/// </summary>
		[DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPathW", CharSet = CharSet.Unicode)]
		public static extern Int32 PathIsNetworkPath(string str);

		/// <summary>
		/// Gate used before replacing the current scene. It returns true when the caller may go on,
		/// and false when the user cancelled, a save failed, or block editing could not be left.
		/// Answering No at the prompt returns true without saving.
		/// </summary>
		public static bool CheckForSave()
		{
			// Block editing is left first so the prompt and save act on the whole document; if the
			// editor is still in block mode afterwards, the exit did not happen and the caller
			// must stop.
			if (Core.ActiveUIContext.EditorType == UIContextEditorType.BlockEditor)
				BlockEditorManager.ExitBlockEditing();

			if (Core.ActiveUIContext.EditorType == UIContextEditorType.BlockEditor)
				return false;

			if (Core.Scene.Document.IsModified)
			{
				string filename = "untitled document";
				string path = "";
				// With a current file name, the prompt shows that file's base name plus ".irf",
				// because GenerateUntitledName returns the current name without its extension; for
				// "C:\a\plan.irf" this gives "plan.irf". The read-only check then looks for it in
				// the data manager's current folder.
				if (!string.IsNullOrEmpty(Core.Scene.CurrentFileName))
				{
					filename = GenerateDefaultName(DefaultNameType.Untitled) + ".irf";
					path = Core.Scene.Document.DataManager.CurrentFolder;
				}
				DialogResult result = V12MessageBox.Show(
					string.Format(StringTable.GetString("CheckForSaveMessage"), filename),
					null,
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
				if (result == DialogResult.Cancel)
					return false;
				else if (result == DialogResult.Yes)
				{
					try
					{
						// A read-only target sends the user to Save As instead of overwriting;
						// with no folder known, plain Save runs and picks its own name.
						if (!string.IsNullOrEmpty(path))
						{
							FileInfo fileInfo = new FileInfo(Path.Combine(path, filename));
							if (fileInfo.IsReadOnly)
								Core.ActionManager["Action.PlugIns.SaveAsFileForm"].Invoke();
							else
								Core.ActionManager["Action.PlugIns.SaveFile"].Invoke();
						}
						else
							Core.ActionManager["Action.PlugIns.SaveFile"].Invoke();
					}
					catch
					{
						// Any exception from the save action counts as a failed save, so the
						// caller does not discard the document.
						return false;
					}
					// Make sure the document has actually been saved.
					if (Core.Scene.Document.IsModified)
						return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Writes the active document next to its file under a recovery name with an ".ibak"
        /// extension and returns that path, or an empty string when nothing was written. An unsaved
        /// document goes to the user's Personal folder under the untitled name, for example
        /// "plan.irf" in "C:\docs" becomes "C:\docs\plan" + RecoverFilenameString + ".ibak".
        /// </summary>
        public static string SaveCrashBackupFile()
        {
            string fileName = "";
            // Thumbnail writing is switched off only for the backup; the finally block puts the
            // old setting back on every path, including failures.
            bool oldWriteThumbnail = Core.Scene.Document.WriteThumbnail;
            try
            {
                fileName = Core.Scene.CurrentFileName;
                string currentPath = Path.GetDirectoryName(fileName);
                // An unnamed document, or a bare name with no folder, falls back to the Personal
                // folder so the backup has a directory to go into.
                if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(currentPath))
                    fileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + UntitledDocumentName;

                currentPath = Path.GetDirectoryName(fileName);
                string extName = ".ibak";
                string onlyName = Path.GetFileNameWithoutExtension(fileName);
                fileName = Path.Combine(currentPath, onlyName + StringTable.GetString("RecoverFilenameString") + extName);
                
                Core.Scene.Document.WriteThumbnail = false;
                try
                {
                    Core.Scene.Document.SaveSceneFile(fileName);
                }
                catch
                {
                    // A failed write deletes the half-written backup, and the empty return tells
                    // the caller that no recovery file exists.
                    File.Delete(fileName);
                    fileName = string.Empty;
                }
            }
            catch
            {
                fileName = string.Empty;
            }
            finally
            {
                Core.Scene.Document.WriteThumbnail = oldWriteThumbnail;
            }

            return fileName;
        }

		public static string UntitledDocumentName
		{
            get
            {
                return StringTable.GetString("UntitledDocName");
            }
        }

		#region Scene.SaveWithDialog

		/// <summary>
		/// Plain Save As dialog limited to ".irf" and all files; on OK it saves straight through
		/// Action.Scene.Save's method, without translators.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.SaveWithDialog", UIName = "Save As ...", Description = "Saves the current scene file", CategoryID = "Category.Actions.Programming", Public = false)]
		public static void SaveSceneFile()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.AddFilter("*.irf", StringTable.GetString("ImpressionFileFilterDesc"));
			saveFileDialog.AddFilter("*.*", StringTable.GetString("AllFilesFilterDesc"));
			saveFileDialog.FilterIndex = 0;
			if (saveFileDialog.ShowDialog() != DialogResult.OK)
				return;
			SaveSceneFile(saveFileDialog.FileName);
		}

		/// <summary>
		/// Builds, but does not show, the same two-filter open dialog for LoadSceneFile and
		/// MergeSceneFile.
		/// </summary>
		internal static OpenFileDialog FileOpenDialog()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.AddFilter("*.irf", StringTable.GetString("ImpressionFileFilterDesc"));
			openFileDialog.AddFilter("*.*", StringTable.GetString("AllFilesFilterDesc"));
			openFileDialog.FilterIndex = 0;
			return openFileDialog;
		}

		#endregion

		#region LoadFile

		[ActionDesc(ID = "Action.Scene.OpenWithDialog", Description = "Opens a scene file", UIName = "Open", CategoryID = "Category.Actions.Scene", Public = false)]
		public static void LoadSceneFile()
		{
			// The current document is checked for unsaved changes before the dialog, so a
			// cancelled prompt leaves the scene untouched.
			if (!CheckForSave())
				return;

			OpenFileDialog openFileDialog = FileOpenDialog();

			if (openFileDialog.ShowDialog() != DialogResult.OK)
				return;

			// caption
			Core.StatusManager.WriteCaption("Loading " + openFileDialog.FileName, Guid.Empty);

			// open file
			LoadFile(openFileDialog.FileName);
			// A full redraw follows the load because LoadFile itself only suspends and resumes
			// updates.
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Full);
		}

        #region Load StyleMap

        [ActionDesc(ID = "Action.Document.LoadStyleMap", UIName = "Resource.UI.UILib.ImportStyleMapAction", MenuItemName="Resource.UI.UILib.ImportStyleMapMenuString", CategoryID = "Category.Actions.Scene", SupportedEditorModes = SupportedEditorModes.EmptyView, Description = "Resource.Kernel.CoreImp.LoadStyleMap")]
        public static void LoadStyleMap()
        {
            LoadStyleMapInternal(string.Empty);
        }

        /// <summary>
        /// Shows the style-map import dialog, prefilled with the given name. When the import
        /// reports an I/O failure it calls itself with the same name, so the user can pick again
        /// until they cancel or the import works.
        /// </summary>
        private static void LoadStyleMapInternal(string filename)
        {
            using (ImportFileDialog ofd = new ImportFileDialog())
            {
                ofd.Title = StringTable.GetString("ImportStyleMapTitle");
                ofd.AddFilter("*.irf", StringTable.GetString("ImpressionFileFilterDesc"));
                ofd.FileName = filename;
                bool doImport = false;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    doImport = LoadStyleMapImp(ofd.FileName);
   
                    // if we want to import again, call the Dialog
                    if (doImport)
                    {
                        LoadStyleMapInternal(ofd.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Imports a style map into the active document inside one undo step and returns true when
        /// the dialog should reopen. Only IOException is caught and answered with a message; other
        /// exceptions propagate after the finally block.
        /// </summary>
        private static bool LoadStyleMapImp(string filename)
        {
            bool doImportAgain = false;

            // caption
            Core.StatusManager.WriteCaption("Loading " + filename, Guid.Empty);

            try
            {
                Core.UndoManager.Begin();
                Core.Scene.Document.LoadStyleMap(filename, true);
            }
            catch (IOException)
            {
                V12MessageBox.Show(App.TopLevelForm, StringTable.GetString("ImportStyleMapErrorMessage"),
                                   StringTable.GetString("OpenFileErrorMessageTitle"), MessageBoxButtons.OK,
                                   MessageBoxIcon.Stop);
                doImportAgain = true;
            }
            finally
            {
                // Accept runs in finally, so the undo step opened by Begin is closed even when the
                // load threw.
                Core.UndoManager.Accept("Import Style Map");
            }

            App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Full);
            return doImportAgain;
        }

        #endregion

        /// <summary>
        /// Loads style elements from a chosen ".irf" file into the active document. An IOException
        /// shows a message, and no retry dialog is offered.
        /// </summary>
        [ActionDesc(ID = "Action.Document.ImportStyleElements", UIName = "Resource.UI.UILib.ImportStyleElementsAction", CategoryID = "Category.Actions.Scene", Description = "Resource.UI.UILib.ImportStyleElementsActionDesc")]
        public static void ImportStyleElements()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.AddFilter("*.irf", StringTable.GetString("ImpressionFileFilterDesc"));

            if(ofd.ShowDialog() != DialogResult.OK)
                return;

            // caption
            Core.StatusManager.WriteCaption("Loading " + ofd.FileName, Guid.Empty);

            try
            {
                Core.Scene.Document.LoadStyleElements(ofd.FileName);
            }
            catch (IOException)
            {
                V12MessageBox.Show(App.TopLevelForm, StringTable.GetString("ImportStyleElementsErrorMessage"),
                       StringTable.GetString("OpenFileErrorMessageTitle"), MessageBoxButtons.OK,
                       MessageBoxIcon.Stop);
            }
        }

		/// <summary>
		/// Merges the chosen file into the current scene, without any save check; MergeFile reports
		/// its own errors and a full redraw follows.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.MergeWithDialog", UIName = "Merge", Description = "Merges scene file", CategoryID = "Category.Actions.Scene", Public = false)]
		public static void MergeSceneFile()
		{
			OpenFileDialog openFileDialog = FileOpenDialog();
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				MergeFile(openFileDialog.FileName);

				App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Full);
			}
		}

		#endregion

		#region Save

		/// <summary>
		/// Saves under the current name through Action.Scene.Save, or falls back to the Save As
		/// dialog action when the scene has never been named.
		/// </summary>
		[ActionDesc(ID = "Action.Application.SaveFile", UIName = "Save", Description = "Save the file.", CategoryID = "Category.Actions.Scene", Public = false)]
		public static void SaveFile()
		{
			if (Core.Scene.CurrentFileName != null)
				Core.ActionManager["Action.Scene.Save"].Invoke(null, Core.Scene.CurrentFileName);
			else
				Core.ActionManager["Action.Scene.SaveWithDialog"].Invoke();
		}

		[ActionDesc(ID = "Action.Scene.Save", Description = "Saves the current scene file", CategoryID = "Category.Actions.Programming")]
		public static void SaveSceneFile(string fileName)
		{
			SaveSceneFile(Core.Scene.Document, fileName);
		}

		/// <summary>
		/// Saves a document with its own SaveSceneFile, adds the name to the recent-file list and
		/// returns false only when an IOException was caught and reported. A null document means
		/// the active scene's document.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.SaveWithDocumentName", Description = "Saves the specified document", CategoryID = "Category.Actions.Programming")]
		public static bool SaveSceneFile(Document document, string fileName)
		{
			AFileErrorReport errorReport = new SaveErrorReport();
			IProgressTracker tracker;
			// The tracker is looked up by this action's ID; the child tracker created below gives
			// the document save the whole weight of 1.
			tracker = Core.ProgressManager.GetTracker ("Action.Scene.SaveWithDocumentName");
			tracker.StartTrack();
			bool ret = true;
			Cursor currentCursor = App.TopLevelForm.Cursor;
			App.TopLevelForm.Cursor = Cursors.WaitCursor;

			// caption
			Core.StatusManager.WriteCaption("Saving " + fileName, Guid.Empty);
			DateTime startTime = DateTime.Now;
			if (document == null)
				document = Core.Scene.Document;
			
			tracker.CreateChildTracker ("Document.SaveSceneFile", 1f);

			// Save the scene file
			try
			{
				document.SaveSceneFile(fileName);
				App.MRUFileList.AddFile(fileName);
			}
			catch (LANDEFEN.Kernel.IO.SaveDataCorruptionException)
			{
				throw;
			}
			catch (IOException e)
			{
				errorReport.ReportError(e);
				ret = false;
			}

			App.TopLevelForm.Cursor = currentCursor;
			tracker.EndTrack();
			return ret;
		}

		#region Save Backup

		/// <summary>
		/// Copies the current file to the next free numbered name and then saves over the original.
		/// Copy is told not to overwrite, and GetNextFileName only returns a name that does not
		/// exist yet; an unnamed scene does nothing.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.SaveBackup", Description = "Backups and saves the current scene", UIName = "Save Backup", CategoryID = "Category.Actions.Scene", Public = false)]
		public static void SaveBackupSceneFile()
		{
			string currentFileName = Core.Scene.CurrentFileName;
			if (currentFileName != null)
			{
				File.Copy(currentFileName, GetNextFileName(currentFileName), false);
				SaveSceneFile(currentFileName);
			}
		}

		/// <summary>
		/// Finds the first unused numbered sibling, counting from 0 and padded to four digits. For
		/// "C:\d\plan.irf" it tries "C:\d\plan0000.irf", then "plan0001.irf", and so on; past 9999
		/// the number grows to five digits.
		/// </summary>
		public static string GetNextFileName(string fileName)
		{
			string path = Path.GetDirectoryName(fileName);
			string file = Path.GetFileNameWithoutExtension(fileName);
			string ext = Path.GetExtension(fileName);

			int i = 0;
			while (true)
			{
				string bakName = path + Path.DirectorySeparatorChar + file + i.ToString("D4") + ext;
				if (!File.Exists(bakName))
					return bakName;
				i++;
			}
		}

		#endregion

		/// <summary>
		/// Loads a scene file into the active document, with scene updates suspended so the scene
		/// is not refreshed part by part. Exceptions from the load are not caught here; the finally
		/// block still resumes updates, restores the cursor and ends the tracker.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.Open", Description = "Opens a scene file", CategoryID = "Category.Actions.Programming")]
		public static void LoadFile(string fileName)
		{
			IProgressTracker tracker;

			tracker = Core.ProgressManager.GetTracker ("Action.Scene.Open");
			tracker.StartTrack();
			Cursor currentCursor = App.TopLevelForm.Cursor;
			App.TopLevelForm.Cursor = Cursors.WaitCursor;
			DateTime startTime = DateTime.Now;

			// Load the scene file
			Core.SuspendUpdate ();
			
			try
			{
				tracker.CreateChildTracker ("Document.LoadSceneFile", 1f);
				Core.Scene.Document.LoadSceneFile(fileName);
			}
			finally
			{
				App.UpdateTitleBar();
				Core.ResumeUpdate ();
				// Load time is rounded by Seconds to hundredths of a second before it is written.
				Core.StatusManager.WriteComment("Full load time: " + Seconds(DateTime.Now - startTime) +
							   " sec.", msGuid);
				App.TopLevelForm.Cursor = currentCursor;
				tracker.EndTrack();
			}
		}
		#endregion

		#region LoadWithSave
		/// <summary>
		/// Opens a file, offering its auto-save copy when the preferences say the file was not
		/// closed properly and it is not already the tracked document. Yes loads the auto-save
		/// file, No loads the original, Cancel loads nothing.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.OpenWithAutoSaveCheck", Description = "Opens a scene file", CategoryID = "Category.Actions.Programming")]
		public static void LoadFileWithAutoSaveCheck(string fileName)
		{
			string orgFileName = fileName;
			AutoSavePreferences p = (AutoSavePreferences)Core.PreferencesManager["Preferences.AutoSave"];
			if ((fileName != p.CurrentDocumentName) && !p.IsFileCloseProperly(fileName))
			{
				DialogResult result = V12MessageBox.Show(
				  StringTable.GetString("OpenAutoSavedFileMessage"), null,
				  MessageBoxButtons.YesNoCancel);
				switch (result)
				{
					case DialogResult.Yes:
						fileName = p.GetAutoSaveFileName(orgFileName);
						break;
					case DialogResult.No:
						break;
					case DialogResult.Cancel:
						return;
				}					
			}
			LoadFile(fileName);
			// Whichever file was loaded, the document is renamed to the original so later saves go
			// there and not over the auto-save file; the preferences then track that original and
			// its auto-save name.
			Core.Scene.Document.DataManager.CurrentFileName = orgFileName;
			p.CurrentDocumentName = orgFileName;
			p.CurrentAutoSaveFileName = p.GetAutoSaveFileName(orgFileName);
		}
		#endregion

		#region Merge

		/// <summary>
		/// Merges a file into the current scene and returns false when any exception was caught;
		/// the error is reported with the import messages. Updates are suspended around the merge
		/// and resumed on both the success and the failure path.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.Merge", Description = "Merges scene file", CategoryID = "Category.Actions.Scene")]
		public static bool MergeFile(string fileName)
		{
			AFileErrorReport errorReport = new ImportErrorReport();
			IProgressTracker tracker;
			tracker = Core.ProgressManager.GetTracker ("Action.Scene.Merge");
			tracker.StartTrack();
			Cursor currentCursor = App.TopLevelForm.Cursor;
			App.TopLevelForm.Cursor = Cursors.WaitCursor;

			// caption
			Core.StatusManager.WriteCaption("Merging " + fileName, Guid.Empty);

			// Merge the scene file
			DateTime startTime = DateTime.Now;
			bool ret = true;

			Core.SuspendUpdate ();

			try
			{
				tracker.CreateChildTracker ("Document.MergeSceneFile", 1f);
				Document.BlockSubstutitionConflict conflictManager = null;
				// The conflict manager is optional: with no factory service registered, null is
				// passed and the document's merge runs without the conflict dialog.
				IBlockSubstitutionConflictManagerFactory factory = Core.GetService (typeof (IBlockSubstitutionConflictManagerFactory)) as IBlockSubstitutionConflictManagerFactory;
				if (factory != null)
				{
					conflictManager = factory.CreateBlockSubstitutionConflictDialog();
				}
				Core.Scene.Document.MergeSceneFile(fileName, conflictManager);
			}
			catch (Exception e)
			{
				errorReport.ReportError(e);
				ret = false;
			}

			Core.ResumeUpdate ();

			Core.StatusManager.WriteComment("Merge time: " + Seconds(DateTime.Now - startTime) +
						   " sec.", msGuid);

			App.TopLevelForm.Cursor = currentCursor;
			tracker.EndTrack();
			return ret;
		}

		/// <summary>
		/// Rounds a duration to two decimals: 1.234 s gives floor(123.4 + 0.5) / 100 = 1.23, and
		/// 1.235 s gives 1.24.
		/// </summary>
		static string Seconds(TimeSpan span)
		{
			return (Math.Floor(span.TotalSeconds*100.0 + 0.5)/100.0).ToString();
		}

		/// <summary>
		/// Writes an exception's type name and message to the status manager as an error.
		/// </summary>
		static void ReportException(Exception e)
		{
			Core.StatusManager.WriteError(e.GetType().ToString() + ": " + e.Message, Guid.Empty);
		}

		#endregion

		#region OPEN

		/// <summary>
		/// Open dialog action that accepts a starting file name. It checks for unsaved changes
		/// first and, on OK, opens once through OpenFileInternal, without the retry loop that
		/// Open() uses.
		/// </summary>
		[ActionDesc(ID = "Action.PlugIns.OpenFileFormWithFile", CategoryID = "Category.Actions.Programming")]
		public static void Open(string filename)
		{
			if (!CheckForSave())
				return;

			// allow the user to specify a file to load
			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				// Filters come from the translators that can open files, so the dialog offers
				// every format OpenFileInternal can handle.
				InitializeLoadFilters(ofd);
				ofd.Category = "File.Open";
				if (!string.IsNullOrEmpty(filename))
				{
					ofd.FileName = filename;
				}

				if (ofd.ShowDialog() == DialogResult.OK)
				{
					OpenFileInternal(ofd.FileName);
				}
			}
		}

        [ActionDesc(ID = "Action.PlugIns.OpenFileForm", UIName = "Resource.UI.UILib.OpenAction", MenuItemName = "Resource.UI.UILib.OpenMenuString", Description = "Resource.UI.UILib.OpenActionDesc", CategoryID = "Category.Actions.Scene")]
		public static void Open()
		{
			if (!CheckForSave())
				return;

			OpenFileImp(string.Empty);
		}

		/// <summary>
		/// Shows the open dialog with the given name and opens the chosen file. When
		/// OpenFileInternal asks for another try, the dialog is queued to reopen with the same
		/// name.
		/// </summary>
		private static void OpenFileImp(string filename)
		{
			using(OpenFileDialog ofd = new OpenFileDialog())
			{
				bool doImportAgain = false;
				InitializeLoadFilters(ofd);
				ofd.Category = "File.Open";
				ofd.FileName = filename;
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					doImportAgain = OpenFileInternal(ofd.FileName);
                    // if we want to import again, call the Dialog
                    if (doImportAgain)
                    {
						// The reopen is routed through a background task and then BeginInvoke on
						// the main form, so it runs on the UI thread after this call, and its
						// using block, have unwound.
						Core.ThreadManager.QueueBackgroundTask(delegate(object data)
						{
							App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
							{
								OpenFileImp(ofd.FileName);
							}));
						}, null, false, 100f);
                    }
				}
			}
        }

		/// <summary>
		/// Opens a recent-file entry directly, without a dialog or save check here. If the open
		/// asks to retry, the regular open dialog is queued, prefilled with that entry.
		/// </summary>
		[ActionDesc(ID = "Action.PlugIns.OpenRecentFiles", Description = "Open recent files", CategoryID = "Category.Actions.Scene")]
		public static void OpenRecentFiles(string filename)
		{
			bool doImportAgain = OpenFileInternal(filename);

			// if we want to import again, call the Dialog
			if (doImportAgain)
			{
				Core.ThreadManager.QueueBackgroundTask(delegate(object data)
				{
					App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
					{
						OpenFileImp(filename);
					}));
				}, null, false, 100f);
			}

		}
		/// <summary>
		/// Opens a file through the translator for its extension and returns true when the caller
		/// should show the open dialog again. That is the case when no translator fits, when the
		/// open failed and was not cancelled by the user, or when an exception occurs before the
		/// success branch finishes. Cancel at the auto-save prompt returns false.
		/// </summary>
		[ActionDesc(ID = "Action.PlugIns.OpenFileInternal", Description = "Open a file", CategoryID = "Category.Actions.Scene")]
		public static bool OpenFileInternal(string filename)
			{
			AFileErrorReport errorReport = new OpenErrorReport();
			string orgFileName = filename;
			AFileTranslator translator = null;

			bool doImportAgain = true;

			AutoSavePreferences p = (AutoSavePreferences)Core.PreferencesManager["Preferences.AutoSave"];
			// The auto-save prompt appears only for a file other than the tracked document that
			// the preferences flag as not closed properly.
			if ((filename != p.CurrentDocumentName) && !p.IsFileCloseProperly(filename))
			{	
				DialogResult result = V12MessageBox.Show(
				  StringTable.GetString("OpenAutoSavedFileMessage"), null,
				  MessageBoxButtons.YesNoCancel);
				switch (result)
				{
					case DialogResult.Yes:
						filename = p.GetAutoSaveFileName(filename);

						// The translator is chosen as if the auto-save file had an ".irf"
						// extension, while the auto-save file itself is the one opened below.
						string autoSaveFile = System.IO.Path.ChangeExtension(filename, "irf");
						translator = GetTranslator(autoSaveFile, FileTranslatorCapabilities.Open);
						break;
					case DialogResult.No:
						translator = GetTranslator(filename, FileTranslatorCapabilities.Open);
						break;
					case DialogResult.Cancel:
						// We Don't want import again, return immediately.
						return false;
				}					
			}
			else
			{
				translator = GetTranslator(filename, FileTranslatorCapabilities.Open);
			}
			if (translator == null)
				return doImportAgain;

			// The binder ties the translator's progress to a dialog; it is disposed later through
			// a queued task, not in this method.
			ProgressDialogBinder pdb = new ProgressDialogBinder(StringTable.GetString("OpenProgressTitle"), translator, false);
			string oldCurrentFileName = Core.Scene.CurrentFileName;
			try
			{
				Core.CER.AddCDATA("About to open " + filename);
				// A null result from the translator means nothing was opened.
				if(translator.OpenFile(filename, translator.OpenFileOptions, true, true) != null)
				{
					// setting the modified flag.
					if (translator.GetType().FullName != "LANDEFEN.PlugIns.FileTranslators.IRFTranslator")
						if (!Core.Scene.Document.IsModified)
							Core.Scene.Document.ModifiedFlag = true;
					
					// The document, the auto-save preferences and the recent-file list all record
					// the name the user chose, even when the auto-save copy was the file actually
					// read.
					Core.Scene.Document.DataManager.CurrentFileName = orgFileName;
					p.CurrentDocumentName = orgFileName;
					p.CurrentAutoSaveFileName = p.GetAutoSaveFileName(orgFileName);
					Core.CER.AddCDATA("Done opening " + orgFileName);
					App.MRUFileList.AddFile(orgFileName);
					doImportAgain = false;
					if (Core.CIPManager.CIPActive)
					{
						RecordOpenFileType(filename);
					}
				}
				else
				{
					// A failed open asks for a retry unless the translator reports a successful
					// user cancel; the document gets a fresh new-file name either way.
					doImportAgain = !translator.CancelSuccessful;
					Core.Scene.Document.DataManager.CurrentFileName = NewFileData.GetNextNewFileName(true);
				}
			}
			catch (Exception e)
			{
				// On an exception the previous file name is restored and the error is reported.
				// The retry flag keeps its current value, which is still true unless the success
				// branch had already cleared it.
				Core.Scene.Document.DataManager.CurrentFileName = oldCurrentFileName;
				errorReport.ReportError(e);
			}
			finally
			{
				// Disposal is queued instead of done inline, and DisposeProgressDialog also
				// flushes display changes and zooms to extents after the open.
				Core.ThreadManager.QueueBackgroundTask(DisposeProgressDialog, pdb, false, 90f);
			}
			App.UpdateTitleBar();
			return doImportAgain;
		}

		/// <summary>
		/// Reports a successful open to the usage-tracking manager with the file's extension in
		/// upper case without its dot, its size in bytes and the network-path result. For
		/// "plan.dxf" the type is "DXF"; DWG files are skipped, and nothing is sent for a path that
		/// does not exist.
		/// </summary>
		private static void RecordOpenFileType(string filename)
        {
            FileInfo fileInfo = new FileInfo(filename);
            if (fileInfo.Exists)
            {
                string extension = fileInfo.Extension;
                if (extension.StartsWith("."))
                {
                    extension = extension.Remove(0, 1);
                }
                extension = extension.ToUpper();
                // Don't collect dwg info, the DWG translator will do this
                if (extension != "DWG")
                {
                    Int32 isNetwork = FileIO.PathIsNetworkPath(filename);

                    object[] values = { extension, fileInfo.Length, isNetwork };
                    string[] names = { "COMMON.FILE_INPUT.FILE_TYPE", "COMMON.FILE_INPUT.FILE_SIZE", "COMMON.FILE_INPUT.IS_NETWORK_PATH" };
                    Core.CIPManager.RegisterWaypoint("COMMON.FILE_INPUT", // waypoint name
                                           "COMMON.FILE_INPUT.STATE", // state
                                           names, // data names
                                        values); // data values
                }
            }
        }

		/// <summary>
		/// Runs as a queued task after open, import and save: it flushes pending display changes,
		/// zooms every view to extents and then disposes the progress binder passed as the task
		/// argument.
		/// </summary>
		private static void DisposeProgressDialog(object args)
		{
			ProgressDialogBinder pdb = (ProgressDialogBinder) args;
			// flush the graphics as a result of opening the file.
			App.DisplayManager.FlushChanges(true);
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.ZoomExtents);

            pdb.Dispose();
        }

		/// <summary>
		/// Looks up a translator by extension without its leading dot and the needed capability,
		/// for example "dxf" with Open. It throws on an empty name and shows an invalid-type
		/// message when nothing matches. Callers treat null as a retry case for open and import and
		/// as a failure for save.
		/// </summary>
		private static AFileTranslator GetTranslator(string filename, FileTranslatorCapabilities caps)
		{
			if (string.IsNullOrEmpty(filename))
				throw new ArgumentNullException("filename can not be null or empty");

			AFileTranslator translator = null;
			translator = FileTranslatorManager.GetFileTranslator(Path.GetExtension(filename).TrimStart('.'), caps);

			if (translator == null)
				V12MessageBox.Show(StringTable.GetString("InvalidFileTypeMessage"), null, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

			return translator;
		}

		internal static void InitializeLoadFilters(FileDialog.FileDialog dialog)
		{
			string filter = FileTranslatorManager.FilterForFileDialog(FileTranslatorCapabilities.Open);
			dialog.Filter = filter;
		}
		#endregion

		#region IMPORT

        /// <summary>
        /// Import dialog action; its dialog uses the same translator-based filters as open. Like
        /// OpenFileImp, it reopens when the import asks for a retry.
        /// </summary>
        [ActionDesc(ID = "Action.PlugIns.ImportFileForm", UIName = "Resource.UI.UILib.ImportAction", MenuItemName = "Resource.UI.UILib.ImportMenuString", Description = "Resource.UI.UILib.ImportActionDesc", SupportedEditorModes = SupportedEditorModes.EmptyView, CategoryID = "Category.Actions.Scene")]
		public static void Import()
		{
            ImportFileImp(string.Empty);
		}

        private static void ImportFileImp(string filename)
        {
            using (ImportFileDialog ifd = new ImportFileDialog())
            {
                bool doImportAgain = false;
                InitializeLoadFilters(ifd);
                ifd.Category = "File.Import";
                ifd.FileName = filename;
                if (ifd.ShowDialog() == DialogResult.OK)
                {
                    doImportAgain = ImportFileInternal(ifd.FileName);
                    // If we want to import again, invoke an action to call the Dialog
                    if (doImportAgain)
                    {
						Core.ThreadManager.QueueBackgroundTask(delegate(object data)
						{
							App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
							{
								ImportFileImp(ifd.FileName);
							}));
						}, null, false, 100f);
                    }
                }
            }
        }

		/// <summary>
		/// Imports a file into the active UI context's document as one undo step and returns true
		/// when the import dialog should reopen. That happens when no translator fits, when the
		/// translator's ImportFile returns false, or when an exception was caught.
		/// </summary>
		public static bool ImportFileInternal(string filename)
		{
			AFileErrorReport errorReport = new ImportErrorReport();
			AFileTranslator translator = GetTranslator(filename, FileTranslatorCapabilities.Import);
			bool doImportAgain = true;

			if (translator == null)
				return doImportAgain;
			ProgressDialogBinder pdb = new ProgressDialogBinder(StringTable.GetString("ImportProgressTitle"), translator, false);

			string oldCurrentFileName = Core.Scene.CurrentFileName;
			try
			{
				Core.UndoManager.Begin();
				Core.CER.AddCDATA("About to import " + filename);

				doImportAgain = !translator.ImportFile(filename, Core.ActiveUIContext.Document, translator.ImportFileOptions, true, true);
				Core.CER.AddCDATA("Done importing " + filename);
				App.MRUFileList.AddFile(filename);

				Core.UndoManager.Accept("Import " + filename);
			}
			catch (Exception e)
			{
				// A failed import cancels the undo step, so nothing it partly added stays in the
				// document.
				Core.UndoManager.Cancel();
				errorReport.ReportError(e);
				doImportAgain = true;
			}
			finally
			{
				Core.ThreadManager.QueueBackgroundTask(DisposeProgressDialog, pdb, false, 90f);
			}
			// Importing must not rename the document, so the file name seen before the import is
			// put back.
			Core.Scene.Document.DataManager.CurrentFileName = oldCurrentFileName;
			App.UpdateTitleBar();
			return doImportAgain;
		}

		#endregion

		#region SaveFile

        /// <summary>
        /// Saves under the current name when it ends in "irf". Otherwise, including for a new
        /// document, it asks for a name first, prefilled with the current base name or a numbered
        /// untitled name. A cancelled dialog stops the save; a failed save queues the Save As
        /// dialog with the chosen name.
        /// </summary>
        [ActionDesc(ID = "Action.PlugIns.SaveFile", UIName = "Resource.UI.UILib.SaveAction", MenuItemName = "Resource.UI.UILib.SaveMenuString", Description = "Resource.UI.UILib.SaveActionDesc", CategoryID = "Category.Actions.Scene")]
		public static void Save()
		{
			string filename = Core.Scene.CurrentFileName;
			Document doc = Core.Scene.Document;

			//check if there is no current file name
			if (string.IsNullOrEmpty(Core.Scene.CurrentFileName))
				filename = GenerateDefaultName(DefaultNameType.Untitled);

			//check if the current file name has no extension or no irf extension
			if (string.IsNullOrEmpty(filename) || !filename.EndsWith("irf"))
				filename = GetSaveFileName(Core.Scene.Document, StringTable.GetString("SaveTitle"), filename);

			if (filename == null)
				return;

			// Only names ending in "irf" update the document's current file name, so saving to
			// another format leaves the document tied to its previous name.
			bool isIRFType = filename.EndsWith("irf");
			if (!SaveFileInternal(doc, filename, isIRFType ))
			{
				Core.ThreadManager.QueueBackgroundTask(delegate (object data) { LANDEFEN.AppApi.App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() { SaveAsImp(filename); })); }, null, false, 100f);
			}
		}

        [ActionDesc(ID = "Action.PlugIns.SaveAsFileForm", UIName = "Resource.UI.UILib.SaveAsAction", MenuItemName = "Resource.UI.UILib.SaveAsMenuString", Description = "Resource.UI.UILib.SaveAsActionDesc", CategoryID = "Category.Actions.Scene")]
		public static void SaveAs()
		{
			string currentFilename = Core.Scene.CurrentFileName;

			if (string.IsNullOrEmpty(Core.Scene.CurrentFileName))
				currentFilename = GenerateDefaultName(DefaultNameType.Untitled);
			SaveAsImp(currentFilename);
		}

		/// <summary>
		/// Shows the Save As dialog prefilled with the given name and saves to the choice. On
		/// failure it queues itself again with the chosen name, so the user can correct it.
		/// </summary>
		private static void SaveAsImp(string currentFilename)
		{
			Document doc = Core.Scene.Document;
			string filename = GetSaveFileName(doc, StringTable.GetString("SaveAsTitle"), currentFilename);
			if (filename == null)
				return;

			bool isIRFType = filename.EndsWith("irf");
			if (!SaveFileInternal(doc, filename, isIRFType))
			{
				Core.ThreadManager.QueueBackgroundTask(delegate (object data) { LANDEFEN.AppApi.App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() { SaveAsImp(filename); })); }, null, false, 100f);
			}
		}

		/// <summary>
		/// Saves the whole document under a name the user picks, starting from "copy of" plus the
		/// current name, and keeps the document's current file name unchanged.
		/// </summary>
		[ActionDesc(ID = "Action.Scene.SaveAsCopy", UIName = "Resource.UI.UILib.SaveACopyAction", MenuItemName = "Resource.UI.UILib.SaveACopyMenuString", Description = "Resource.UI.UILib.SaveACopyActionDesc", CategoryID = "Category.Actions.Scene")]
		public static void SaveAsCopy()
		{
			string currentFilename = GenerateCopyName();
			SaveAsCopyImp(currentFilename);
		}

		private static void SaveAsCopyImp(string currentFile)
		{
			Document doc = Core.Scene.Document;
			string filename = GetSaveFileName(doc, StringTable.GetString("SaveACopyTitle"), currentFile);
			if (filename == null)
				return;

			// save it, but don't update the current scene file.
			if (!SaveFileInternal(doc, filename, false))
			{
				Core.ThreadManager.QueueBackgroundTask(delegate (object data) { LANDEFEN.AppApi.App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() { SaveAsCopyImp(filename); })); }, null, false, 100f);
			}
		}

		[ActionDesc(ID = "Action.Scene.SaveSelectionAs", 
					UIName = "Resource.UI.UILib.SaveSelectionAsAction", MenuItemName = "Resource.UI.UILib.SaveSelectionAsMenuString", InitEnabled = false,
					Description = "Resource.UI.UILib.SaveSelectionAsActionDesc", CategoryID = "Category.Actions.Scene")]
		[ActionEvent(EventName = "NodeSelectionChanged", CallbackMethod = "SelectionChanged")]
		public static void SaveSelection()
		{
			string currentFilename = GenerateDefaultName(DefaultNameType.Selection);
			SaveSelectionImp(currentFilename);
		}

		/// <summary>
		/// Asks for a file name for the selected objects and saves them to a new document. The
		/// dialog preview uses the selection's world bounds, with aspect equal to height over
		/// width, so a 200 by 100 selection gives 0.5. A failed save reopens the dialog with the
		/// chosen name.
		/// </summary>
		private static void SaveSelectionImp(string currentFilename)
		{
			Box3 box = Core.ActiveUIContext.SelectionSet.GetWorldBoundingBox(null);
			float aspect = box.Width.Y / box.Width.X;
			string filename = null;
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				SetSaveFilters(saveFileDialog);
				FileDialogSettings.LoadSettings(saveFileDialog);

				saveFileDialog.Title = StringTable.GetString("SaveSelectionAsTitle");
				saveFileDialog.PreviewDocument = Core.ActiveUIContext.Document;
				saveFileDialog.SetPreviewNodes(Core.ActiveUIContext.SelectionSet);
				saveFileDialog.PreviewAspect = aspect;
				saveFileDialog.FileName = currentFilename;

				if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
					filename = saveFileDialog.FileName;
					FileDialogSettings.SaveSettings(saveFileDialog);
				}
				else
					filename = null;
			}
			if (filename == null)
				return;

			if (!SaveSelectionInternal(filename))
			{
				Core.ThreadManager.QueueBackgroundTask(delegate(object data) { LANDEFEN.AppApi.App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() { SaveSelectionImp(filename); })); }, null, false, 100f);
			}
		}

		/// <summary>
		/// Copies the selection into a new document and sizes that document's page to fit the
		/// selection. It then scales and recenters each figure's view, so the content fills about
		/// 90% of the page, and saves it without changing the current file name.
		/// </summary>
		private static bool SaveSelectionInternal(string filename)
		{
			Document newDoc = Core.Scene.Document.CopySelectionToNewDocument();
			
			FigureBoxVisitor figureBoxes = new FigureBoxVisitor();

			ForwardTraverser.Traverse(newDoc, figureBoxes);

			Box3 pagebox = new Box3();

			// Each figure's collected box is mapped from figure to page space, and the results are
			// merged into one page-space box for the whole selection.
			foreach (Figure fig in figureBoxes.FigureBoxes.Keys)
            {
				pagebox += figureBoxes.FigureBoxes[fig] * fig.ViewTransform.FigureToPage;
            }

			SizeF paperSize = FindNearestDefaultCanvasSize(
				new SizeF(pagebox.Width.X, pagebox.Width.Y));

			newDoc.PageSize = paperSize;
			newDoc.CanvasName = CanvasDefaults.SearchName(paperSize);

			// Calculate the zoom that sets the figure box to the paper size

			float minZoom =
			 Math.Min(newDoc.PageSize.Width / pagebox.Width.X,
				   newDoc.PageSize.Height / pagebox.Width.Y)*0.9f;

			foreach (Figure fig in figureBoxes.FigureBoxes.Keys)
			{
				// The viewport scale is divided by the zoom, and the position is moved so the
				// selection's center lands at the page origin before it is scaled by the same
				// factor.
				fig.ViewTransform.ViewportScale /= minZoom;

				fig.ViewTransform.Position = (fig.ViewTransform.Position - pagebox.Center.AsVector3) * minZoom;
			}

			// Save the new document

			return SaveFileInternal(newDoc, filename, false);
		}

		// From all the standard document sizes, find the one that most
		// closely matches the desired size.  If the requested size doesn't
		// match any standard size well, then just return the original
		// papersize.
		private static SizeF FindNearestDefaultCanvasSize(SizeF originalSize)
		{
			// A standard size is adopted only when it is strictly larger than the requested size
			// in both width and height. Otherwise the requested size comes back unchanged.
			SizeF paperSize = new SizeF(originalSize.Width, originalSize.Height);
			bool isLandscape = (originalSize.Width >= originalSize.Height);

			List<SizeF> wantedSizes = new List<SizeF>();

			foreach (CanvasSize cs in CanvasDefaults.AvailableCanvasSizes)
			{
				wantedSizes.Add(new SizeF(cs.Width, cs.Height));
			}
			BestFitPaper bfp = new BestFitPaper();

			SizeF bestSize = bfp.BestFitPaperSize(paperSize, wantedSizes);

			// For example, a 100 by 150 portrait request with a best fit of 297 by 210 is adopted
			// and then swapped to 210 by 297, so it keeps the portrait orientation.
			if ((bestSize.Width > paperSize.Width) &&
				(bestSize.Height > paperSize.Height))
			{
				// Return the updated data size
				paperSize = bestSize;

				// And fix it's orientation to match the original
				if ((paperSize.Width >= paperSize.Height) != isLandscape)
				{
					float temp = paperSize.Height;
					paperSize.Height = paperSize.Width;
					paperSize.Width = temp;
				}
			}

			return paperSize;
		}

		/// <summary>
		/// Callback named in the ActionEvent on SaveSelection; it enables that action only while
		/// the active selection is not empty.
		/// </summary>
		public static void SelectionChanged(AActionItem item)
		{
			item.Enabled = (Core.ActiveUIContext.SelectionSet.Count > 0);
		}

		/// <summary>
		/// Shows a save dialog with the save-capable translator filters and the saved dialog
		/// settings, previewing the given document. It returns the chosen name, or null on cancel;
		/// settings are stored back only when the user confirms.
		/// </summary>
		private static string GetSaveFileName(Document doc, string title, string initialFilename)
		{
			string filename = null;
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				SetSaveFilters(saveFileDialog);
				FileDialogSettings.LoadSettings(saveFileDialog);
				saveFileDialog.Title = title;
				saveFileDialog.PreviewDocument = doc;

				saveFileDialog.FileName = initialFilename;
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					filename = saveFileDialog.FileName;
					FileDialogSettings.SaveSettings(saveFileDialog);
				}
				else
					filename = null;
			}
			return filename;
		}
		/// <summary>
		/// Checks that the target can be written, then saves through the translator for the file's
		/// extension. It returns the translator's result, or false when any check or step fails.
		/// The current file name ends as the new name only when updateCurrentFileName is set, and
		/// otherwise goes back to the name seen on entry.
		/// </summary>
		private static bool SaveFileInternal(Document doc, string filename, bool updateCurrentFileName)
		{
			if (!CheckForWrite(filename))
			{
				return false;
			}

			AFileTranslator translator = GetTranslator(filename, FileTranslatorCapabilities.Save);
			if (translator == null)
				return false;

			bool ret = true;
			ProgressDialogBinder pdb = new ProgressDialogBinder(StringTable.GetString("SaveProgressTitle"), translator);

			string oldCurrentFileName = Core.Scene.CurrentFileName;
			try
			{
				// The current file name is set to the target before the translator runs, and the
				// lines below then keep or undo it.
				Core.Scene.Document.DataManager.CurrentFileName = filename;
				ret = translator.SaveFile(filename, doc, translator.SaveFileOptions);
				App.MRUFileList.AddFile(filename);
				if (Core.CIPManager.CIPActive)
				{
					RecordSaveFileType(filename);
				}

				if (updateCurrentFileName)
				{
					Core.Scene.Document.DataManager.CurrentFileName = filename;
				}
				else
				{
					Core.Scene.Document.DataManager.CurrentFileName = oldCurrentFileName;
				}
				App.UpdateTitleBar();
			}
			catch (LANDEFEN.Kernel.IO.SaveDataCorruptionException)
			{
				throw;
			}
			catch (Exception e)
			{
				if (e == null)
					return false;
				Core.Scene.Document.DataManager.CurrentFileName = oldCurrentFileName;
				V12MessageBox.Show(StringTable.GetString("CannotSaveFileMessage"), StringTable.GetString("SaveFileFailedTitle"), 
						MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				ret = false;
			}
			finally
			{
				// Progress dialog disposal and the zoom-to-extents redraw are queued on every
				// path, including failures.
				Core.ThreadManager.QueueBackgroundTask(DisposeProgressDialog, pdb, false, 90f);
			}
			return ret;
		}

		/// <summary>
		/// Reports a successful save to the usage-tracking manager with the file's extension in
		/// upper case without its dot; nothing is sent when the file does not exist afterwards.
		/// </summary>
		private static void RecordSaveFileType(string filename)
		{
			FileInfo fileInfo = new FileInfo(filename);
			if (fileInfo.Exists)
			{
				string extension = fileInfo.Extension;
				if (extension.StartsWith("."))
				{
					extension = extension.Remove(0, 1);
				}
				extension = extension.ToUpper();
				Core.CIPManager.RegisterWaypoint("COMMON.FILE_CREATE", // waypoint name
										   "COMMON.FILE_CREATE.STATE", // state
										   "COMMON.FILE_CREATE.FILE_TYPE", // data name
										   extension); // data value
			}
		}

		/// <summary>
		/// Tests the target before any translator work. An existing file must open for writing
		/// while others may share it; a missing file is created empty and deleted again. Any
		/// exception shows a permission message for access denial or a generic one otherwise, and
		/// returns false.
		/// </summary>
		private static bool CheckForWrite(string fileName)
		{
			try
			{
				if (File.Exists(fileName))
				{
					//Check if the file is already opened
					using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
					{
					}
					return true;
				}
				else
				{
					//Check if we have the permisions to save the file just verify if could create a new one,
					//and then delete the new one.
					using(FileStream fileStream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
					{}
					File.Delete(fileName);
					return true;
				}
			}
			catch (Exception e)
			{
				if (e is System.UnauthorizedAccessException)
				    V12MessageBox.Show(StringTable.GetString("SaveFileWithoutPermissionMessage"),
					StringTable.GetString("CannotSaveFileTitle"), MessageBoxButtons.OK, true);
				else
					V12MessageBox.Show(StringTable.GetString("CannotSaveFileMessage"), StringTable.GetString("CannotSaveFileTitle"));
			}

			return false;
		}

		private static void SetSaveFilters(FileDialog.FileDialog dialog)
		{
			string filter = FileTranslatorManager.FilterForFileDialog(FileTranslatorCapabilities.Save);
			dialog.Filter = filter;
		}

		/// <summary>
		/// Kinds of suggested names offered in save dialogs; GenerateDefaultName maps each to its
		/// builder.
		/// </summary>
		private enum DefaultNameType
		{
			CopyOf,
			Untitled,
			Selection
		}

		private static string GenerateDefaultName(DefaultNameType type)
		{
			string name = string.Empty;
			switch (type)
			{
				case DefaultNameType.CopyOf:
					name = GenerateCopyName();
					break;
				case DefaultNameType.Untitled:
					name = GenerateUntitledName();
					break;
				case DefaultNameType.Selection:
					name = GenerateSelectionName();
					break;
			}
			return name;
		}
		/// <summary>
		/// Builds the selection prefix from the string table plus the current file's base name, or
		/// the untitled name when the scene is unnamed; no extension is added.
		/// </summary>
		private static string GenerateSelectionName() 
		{
			string name;
			string selectionString = StringTable.GetString("SelectionOfDocName");

			if (string.IsNullOrEmpty(Core.Scene.CurrentFileName))
			{
				string untitled = StringTable.GetString("UntitledDocName");
				name = selectionString+untitled;
			}
			else
			{								
				name = Path.GetFileNameWithoutExtension(Core.Scene.CurrentFileName);
				name = selectionString+name;
			}
			return name;
		}
		/// <summary>
		/// Same scheme as GenerateSelectionName, using the copy prefix.
		/// </summary>
		private static string GenerateCopyName()
		{
			string name;
			string copyString = StringTable.GetString("CopyOfDocName");

			if (string.IsNullOrEmpty(Core.Scene.CurrentFileName))
			{
				string untitled = StringTable.GetString("UntitledDocName");
				name = copyString + untitled;
			}
			else
			{								
				name = Path.GetFileNameWithoutExtension(Core.Scene.CurrentFileName);
				name = copyString + name;
			}
			return name;
		}

		/// <summary>
		/// For an unnamed scene it counts up from 1 until no file named UntitledDocName + "-" +
		/// number exists, for example "-1" taken gives "-2". The check is made without an extension
		/// and relative to the process's working directory. A named scene yields its base name.
		/// </summary>
		private static string GenerateUntitledName()
		{
			string name;

			if (string.IsNullOrEmpty(Core.Scene.CurrentFileName))
			{
				int i = 0;
				string untitled = StringTable.GetString("UntitledDocName") + "-";
				do
				{
					i++;
				} while (File.Exists(untitled + i));

				name = untitled + i;
			}
			else
			{
				name = Path.GetFileNameWithoutExtension(Core.Scene.CurrentFileName);
			}
			return name;
		}

		#endregion

		#region Error Reporting

		/// <summary>
		/// Shared error dialog logic: subclasses supply the title string ID, a default message ID
		/// and an optional status-to-message table. All IDs are resolved through the string table
		/// when the message is shown.
		/// </summary>
		private abstract class AFileErrorReport
		{
			protected AFileErrorReport() { }

			public virtual void ReportError(Exception e)
			{ 
				ReportErrorMessage(e, GetErrorMessagesTable(), DefaultErrorMessageID, TitleID);
			}

			protected abstract string TitleID { get; }
			protected abstract string DefaultErrorMessageID { get; }
			protected abstract IDictionary<IOStatus, string> GetErrorMessagesTable();
			/// <summary>
			/// A TargetInvocationException is unwrapped once. A FileIOException whose status
			/// appears in the table picks that message, and every other case uses the default. A
			/// null table, as in SaveErrorReport, always gives the default.
			/// </summary>
			protected void ReportErrorMessage(Exception e, IDictionary<IOStatus, string> errorMessages, string defaultErrorMessageID, string titleID)
			{
				string messageID = defaultErrorMessageID;
				if (e is TargetInvocationException)
				{
					// unwrap the inner exception.
					e = e.InnerException;
				}
				
				FileIOException ioException = e as FileIOException;
				if (ioException != null)
				{
					if (errorMessages != null)
					{
						if (!errorMessages.TryGetValue(ioException.Status, out messageID))
							messageID = defaultErrorMessageID;
					}
				}
				V12MessageBox.Show(StringTable.GetString(messageID), StringTable.GetString(titleID));
			}
		}

		/// <summary>
		/// Open failures get a dedicated message for files from a version that is too old or too
		/// new.
		/// </summary>
		private class OpenErrorReport : AFileErrorReport
		{
			protected override string TitleID { get { return "OpenFileFailedTitle"; } }
			protected override string DefaultErrorMessageID { get { return "CannotOpenFileMessage"; } }

			protected override IDictionary<IOStatus, string> GetErrorMessagesTable()
			{
				return new Dictionary<IOStatus, string>
						{
							{ IOStatus.FileVersionTooOld, "OpenObsoleteVersionFileMessage" },
							{ IOStatus.FileVersionTooNew, "OpenFutureVersionFileMessage" }
						};
			}
		}

		/// <summary>
		/// Import failures use the same two version statuses, with import wording; MergeFile also
		/// reports through this class.
		/// </summary>
		private class ImportErrorReport : AFileErrorReport
		{
			protected override string TitleID { get { return "ImportFileFailedTitle"; } }
			protected override string DefaultErrorMessageID { get { return "CannotImportFileMessage"; } }

			protected override IDictionary<IOStatus, string> GetErrorMessagesTable()
			{
				return new Dictionary<IOStatus, string> 
						{
							{ IOStatus.FileVersionTooOld, "ImportObsoleteVersionFileMessage" },
							{ IOStatus.FileVersionTooNew, "ImportFutureVersionFileMessage" }
						};
			}
		}

		/// <summary>
		/// Save errors have no status table, so every failure shows the default save I/O message.
		/// </summary>
		private class SaveErrorReport : AFileErrorReport
		{
			protected override string TitleID { get { return "FileSaveErrorMessageTitle"; } }
			protected override string DefaultErrorMessageID { get { return "FileSaveIOErrorMessage"; } }

			protected override IDictionary<IOStatus, string> GetErrorMessagesTable() { return null; }
		}

		/// <summary>
		/// Scene graph visitor that collects one bounding box per figure from the entities it
		/// visits. Each entity's box is transformed by its own transform before it is added.
		/// </summary>
		private class FigureBoxVisitor : SceneGraphVisitor
		{
			Dictionary<Figure, Box3> mFigureBoxes = new Dictionary<Figure, Box3>();
			public Dictionary<Figure, Box3> FigureBoxes { get { return mFigureBoxes; } }

			// Add up the bounding boxes for all of the entities in the figures
			// that we visit, transformed by their individual transforms
			public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
			{
				AddEntityBox(blockRef);
				// A block reference is counted as a single box, and its contents are pruned so
				// they are not visited and counted a second time.
				return TraversalAction.Prune;
			}

			public override TraversalAction VisitEntity(Entity entity)
			{
				AddEntityBox(entity);
				return TraversalAction.Continue;
			}

			/// <summary>
			/// Groups boxes by the figure that owns the node, creating an empty box the first time
			/// a figure is seen and growing it with each entity's transformed bounds.
			/// </summary>
			void AddEntityBox(AEntityNode entNode)
			{
				Figure fig = Document.FindFigure(entNode);
				if (!mFigureBoxes.ContainsKey(fig))
					mFigureBoxes[fig] = new Box3();
				mFigureBoxes[fig].Add(entNode.GetBoundingBox() * entNode.Transform);
			}
		}

		#endregion
	}
}
