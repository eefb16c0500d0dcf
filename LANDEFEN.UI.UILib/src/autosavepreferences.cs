/*
 * Keeps a periodic backup copy of the open scene as an ".ibak" file, either next to the document
 * or in the temp folder, and exposes the on/off switch and interval as preferences. Scene events
 * drive its state. Loading or creating a document binds a document name and a matching backup path
 * in mItem and starts the timer. Saving stops the timer, and a modification restarts it and may
 * copy the saved .irf file to the backup. Each timer tick saves the modified scene to the backup
 * path, with mIgnoreTriggerSceneEvents set so the handler ignores events from that save. Closing a
 * backup gives it the document's write time, so IsFileCloseProperly can later find a backup that
 * is newer than its document.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib
{
	// this class defines user prefernences for autosave

	public class AutoSavePreferences : LANDEFEN.CoreApi.GlobalPreferences
	{
		/// <summary>
		/// Public preference value; mIsAutoSaveInternal is the copy that actually gates saving, and
		/// it is only updated in Live mode.
		/// </summary>
		private bool mIsAutoSave = false;
		private int mAutoSaveTime = 0;
	    /// <summary>
	    /// A Windows Forms timer, so its ticks are raised on the UI thread's message loop.
	    /// </summary>
	    private Timer mTimer = null;
        private bool mIsAutoSaveInternal = false;
        private AutoSaveRecordItem mItem = null;
        /// <summary>
        /// True only while SaveFile writes the backup; the scene event handler returns at once
        /// while it is set.
        /// </summary>
        private bool mIgnoreTriggerSceneEvents;
        /// <summary>
        /// Set when a SaveDocument event arrives with a file name that differs from the cached one;
        /// the next DocumentModified event rebinds mItem to the new name and clears it.
        /// </summary>
        private bool mIsSaveAs = false;

        public AutoSavePreferences(bool live) : base(live)
		{
			ID = "Preferences.AutoSave";
            CategoryID = "Category.Preferences.AutoSave";
            Description = LANDEFEN.UI.UILib.StringTable.GetString("AutoSaveSetupPrefDesc");
            Public = false;

            // These setters run before mTimer and mItem exist, so their timer blocks are skipped;
            // in Live mode this still turns mIsAutoSaveInternal on.
            IsAutoSave = true;
		    AutoSaveTime = 10;

            mTimer = new Timer();
            // The default of 10 minutes gives 10 * 60 * 1000 = 600000 ms. The timer is not started
            // here; scene events start it.
            mTimer.Interval = mAutoSaveTime * 60 * 1000;//set the timer's interval to ms-level.
            mTimer.Tick += TimerTickHandler;

		    // Both names start null until a scene event binds them.
		    mItem = new AutoSaveRecordItem(null, null);

            // register the event handler.
            Core.Scene.SceneEvent += AutoSaveSceneEventHandler;
            Application.ApplicationExit += ApplicationExitHandler;
        }

        /// <summary>
        /// On exit the current backup goes through CloseCurrentAutoSaveFile, which stamps it with
        /// the document's time and clears its name.
        /// </summary>
        private void ApplicationExitHandler(object sender, EventArgs e)
        {
            // when close the application, delete the autosave file in the program running directory.
            CloseCurrentAutoSaveFile();
        }

        #region private functions

        /// <summary>
        /// save the autosave file name with it's origin one 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void AutoSaveSceneEventHandler(Object source, LANDEFEN.CoreApi.SceneEventArgs e)
	    {
	        // first, check whether it's trigged by our autosave function.
	        if (mIgnoreTriggerSceneEvents)
	        {
	            // Without this check, a SaveDocument event raised by the backup save, if one is
	            // raised, would stop the timer and could take the Save As branch.
	            return;
	        }

	        // We are not handling nested events. These same events are fired again in doc space with NestedEvent = true.
	        if (e.IsNestedEvent) 
	            return;

            // A source that is not a Document makes this cast throw. A null source gives null,
            // which LoadFile checks.
            LANDEFEN.CoreApi.SceneGraph.Document evtDoc = (LANDEFEN.CoreApi.SceneGraph.Document)source;
            switch (e.Type)
            {
                case SceneEventArgs.EventType.NewCommand:
                case SceneEventArgs.EventType.ClearCommand:

                    // The old backup is closed before any new name is taken from the event.
                    CloseCurrentAutoSaveFile();

                    // The first element of Args is treated as a file path.
                    if (e.Args != null && ((object[])e.Args)[0] != null)
                    {
                        // A path that already ends in .ibak is itself taken as the backup to
                        // track.
                        if (((object[]) e.Args)[0].ToString().EndsWith(".ibak"))
                        {
                            mItem.CurrentAutoSaveFileName = ((object[]) e.Args)[0].ToString();
                        }

                        // If a backup for this path exists and is newer than the file, for example
                        // a backup written at 10:05 for a file written at 10:00, its name is bound
                        // so it stays tracked.
                        if (!IsFileCloseProperly(((object[]) e.Args)[0].ToString()))
                        {
                            mItem.CurrentAutoSaveFileName = GetAutoSaveFileName(((object[]) e.Args)[0].ToString());
                        }
                    }



                    // Clearing or starting a new command leaves nothing to back up until the next
                    // document event.
                    if (mTimer.Enabled == true)
		            {
		                mTimer.Stop();
		            }

		            break;

                // deal with case 1 : using file command
                case SceneEventArgs.EventType.LoadFile:
                    if (evtDoc == null)
                        return;

                    string openFilename = evtDoc.DataManager.CurrentFileName;

                    // The name comes from the scene rather than evtDoc, and falls back to an
                    // Untitled name when the scene has none.
                    mItem.CurrentDocumentName = GetCurrentDocumentName();
                    mItem.CurrentAutoSaveFileName = GetAutoSaveFileName(mItem.CurrentDocumentName);

                    if (mTimer.Enabled == false)
                    {
                        mTimer.Start();
                    }

                    break;

                // deal with case 2 : using new command
                case SceneEventArgs.EventType.NewDocument:

                    mItem.CurrentDocumentName = GetCurrentDocumentName();
                    mItem.CurrentAutoSaveFileName = GetAutoSaveFileName(mItem.CurrentDocumentName);

                    if (mTimer.Enabled == false)
                    {
                        mTimer.Start();
                    }
                    break;

                case SceneEventArgs.EventType.SaveDocument:
                    // Events from documents other than the scene's current one are ignored.
                    if (evtDoc != LANDEFEN.CoreApi.Core.Scene.Document)
		                return;

		            // A cached name that differs from the scene's file name is treated as Save As:
		            // the old backup is closed now, and the names are rebound on the next
		            // DocumentModified event.
		            if (mItem.CurrentDocumentName != Core.Scene.CurrentFileName)
		            {
		                mIsSaveAs = true;
		                CloseCurrentAutoSaveFile();
		            }

		            // Right after a save nothing is unsaved, so the timer waits for the next
		            // modification.
		            if(mTimer.Enabled == true)
		            {
		                mTimer.Stop();
		            }

		            break;

                case SceneEventArgs.EventType.DocumentModified: 
                    if (evtDoc != LANDEFEN.CoreApi.Core.Scene.Document)
                        return;
		            if (mIsSaveAs)
		            {
		                mItem.CurrentDocumentName = Core.Scene.CurrentFileName;
		                mItem.CurrentAutoSaveFileName = GetAutoSaveFileName(mItem.CurrentDocumentName);
		                mIsSaveAs = false;
		            }

                    // This copies the saved .irf file on disk, not the in-memory scene; the timer
                    // tick covers unsaved edits.
                    UpdateAutoSaveFile();

                    if (mTimer.Enabled == false)
                    {
                        mTimer.Start();
                    }

                    break;
            }
	    }

        /// <summary>
        /// Does nothing unless autosave is on, and only acts on an existing document whose
        /// extension is .irf, compared case-insensitively.
        /// </summary>
        private void UpdateAutoSaveFile()
        {
            if (mIsAutoSaveInternal == false)
                return;
            try
            {
                string fileExtension = System.IO.Path.GetExtension(mItem.CurrentDocumentName);

                if (!string.IsNullOrEmpty(fileExtension) && fileExtension.Equals(".irf", StringComparison.InvariantCultureIgnoreCase)
                        && File.Exists(mItem.CurrentDocumentName))
                {
                    if (File.Exists(mItem.CurrentAutoSaveFileName))
                    {
                        // Despite its name, autoSaveFileTime holds the document's time and
                        // autoSaveTime holds the backup's. The copy happens only when the backup
                        // is not newer, so a backup written by a later tick is kept.
                        DateTime autoSaveFileTime = System.IO.File.GetLastWriteTimeUtc(mItem.CurrentDocumentName);
                        DateTime autoSaveTime = System.IO.File.GetLastWriteTimeUtc(mItem.CurrentAutoSaveFileName);
                        if (autoSaveTime <= autoSaveFileTime)
                        {
                            File.Copy(mItem.CurrentDocumentName, mItem.CurrentAutoSaveFileName, true);
                        }
                    }
                    else
                    {
                        // No backup exists yet, so the document is copied to start one.
                        File.Copy(mItem.CurrentDocumentName, mItem.CurrentAutoSaveFileName, true);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure only shows a status message; nothing is rethrown.
                if (App.StatusBar != null)
                {
                    App.StatusBar.Status = LANDEFEN.UI.UILib.StringTable.GetString("AutoSaveFailedStatusMessage");
                }
            }
        }

        #endregion

        #region public functions

        // record whether is automatically save the file when modifies.
		[BoolProperty(UIName = "Resource.UI.UILib.IsAutoSave", StoreInDefaults = true)]
		public bool IsAutoSave
		{
			get
			{
				return mIsAutoSave;
			}

			set
			{
				mIsAutoSave = value;

				Invalidate("IsAutoSave");
				
				// GlobalPrefenreces inherits ScriptableObject. We use Live property to help us decide whether
				// we are creating the prefernece object when file application starts or it is launched by the preference menu
				// command.

				// we should live in Live mode.
                if (Live)
				{
				    // Only a Live instance drives the timer; a non-Live instance just stores the
				    // value.
				    mIsAutoSaveInternal = mIsAutoSave;

				    // mTimer is null while the constructor's own assignment runs, and mItem is
				    // null at that point too, so this check keeps that call away from both.
				    if (mTimer != null)
                    {
                        if(!mIsAutoSaveInternal)
                        {
                            // Turning autosave off closes the backup and stops the timer.
                            CloseCurrentAutoSaveFile();

                            if (mTimer.Enabled)
                            {
                                mTimer.Stop();
                            }
                        }
                        else
                        {
                            // Turning it on rebinds the backup path from the cached document name
                            // before the timer restarts.
                            mItem.CurrentAutoSaveFileName = GetAutoSaveFileName(mItem.CurrentDocumentName);

                            // restart the timer.
                            if (!mTimer.Enabled)
                            {
                                mTimer.Start();
                            }
                        }
                    }
				}
			}
		}

		// record the interval from last adjustment to call the save function.
		[IntProperty(UIName = "Resource.UI.UILib.AutoSaveTime", MinValue=1, MaxValue=60, Increment=1,StoreInDefaults = true)]
		public int AutoSaveTime
		{
			get
			{
				return mAutoSaveTime;
			}

			set
			{
				// The attribute bounds the value to 1..60 minutes; for example, 5 gives an
				// interval of 300000 ms.
				mAutoSaveTime = value;
                Invalidate("AutoSaveTime");
                
				// The new interval is applied only in Live mode and only once the timer exists.
				if(Live)
				{
					if (mTimer != null)
                    {
                        // now timer counts in ms, so we should convert minutes to ms
                        this.mTimer.Interval = mAutoSaveTime * 60 * 1000;
                    }
				}
			}
		}

        /// <summary>
        /// Passes through to mItem, which the event handler and the timer save also use.
        /// </summary>
        public string CurrentAutoSaveFileName
        {
            get
            {
                return mItem.CurrentAutoSaveFileName;
            }

            set
            {
                mItem.CurrentAutoSaveFileName = value;
            }
        }

        public string CurrentDocumentName
        {
            get
            {
                return mItem.CurrentDocumentName;
            }

            set
            {
                mItem.CurrentDocumentName = value;
            }
        }

        /// <summary>
	    /// get current document name.
	    /// when command Clear activates, the file value of IDocumentManager will set null,
	    /// thus we could not construct the autosave file name.
	    /// so we must cache the document file name for shorting handling this.
	    /// </summary>
	    private string GetCurrentDocumentName()
	    {
	        // if the filename is null, exchange it with Untitled file name.
	        if (string.IsNullOrEmpty(LANDEFEN.CoreApi.Core.Scene.CurrentFileName))
	        {
	            // For example, a NameCount of 3 gives "Untitled-2".
	            int num = NewFileData.NameCount - 1;

	            return "Untitled-" + num;
	        }

	        return LANDEFEN.CoreApi.Core.Scene.CurrentFileName;
	    }
       
        /// <summary>
	    /// get the autosave file path name.
	    /// </summary>
	    public string GetAutoSaveFileName(string originFileName)
	    {
	        string autoSaveName = string.Empty;

            // for the file exists, we use origin file path can get the save location.
	        if (!string.IsNullOrEmpty(originFileName) && File.Exists(originFileName))
	        {
	            // For example, scene.irf in folder work becomes work\scene.irf.ibak.
	            autoSaveName = Path.Combine(Path.GetDirectoryName(originFileName), Path.GetFileName(originFileName) + ".ibak");
	        }
                // for the new document, we use the current file name to get the save location.
	        else if (File.Exists(this.mItem.CurrentDocumentName))
	        {
	            // The fallbacks ignore originFileName and use the cached document name instead.
	            autoSaveName = Path.Combine(Path.GetDirectoryName(mItem.CurrentDocumentName)
	                , Path.GetFileName(this.mItem.CurrentDocumentName) + ".ibak");
	        }
	        else
	        {
	            // An unsaved document such as Untitled-2 is backed up as Untitled-2.ibak in the
	            // current user's temp folder.
	            autoSaveName = Path.Combine(Path.GetTempPath(), Path.GetFileName(this.mItem.CurrentDocumentName) + ".ibak");
	        }

	        return autoSaveName;
	    }

        public void CloseCurrentAutoSaveFile()
	    {
	        // File.Exists returns false for null, so a null name also returns here before the
	        // second test is reached.
	        if (!File.Exists(mItem.CurrentAutoSaveFileName) || mItem.CurrentAutoSaveFileName == null)
	            return;

	        try
	        {
	            if (!string.IsNullOrEmpty(mItem.CurrentDocumentName) && File.Exists(this.mItem.CurrentDocumentName))
	            {
	                // Giving the backup the document's write time makes IsFileCloseProperly treat
	                // it as not newer, meaning it was closed properly.
	                var modifyTime = File.GetLastWriteTimeUtc(this.mItem.CurrentDocumentName);
	                File.SetLastWriteTimeUtc(mItem.CurrentAutoSaveFileName, modifyTime);
	            }

	            // The name is cleared only on success; if stamping throws, the backup stays bound.
	            this.mItem.CurrentAutoSaveFileName = null;
	        }
	        catch (Exception ex)
	        {
	            if (App.StatusBar != null)
	            {
	                App.StatusBar.Status = LANDEFEN.UI.UILib.StringTable.GetString("AutoSaveFailedStatusMessage");
	            }
	        }
	    }

        /// <summary>
        /// Returns false only when a backup exists and is strictly newer than originFileName; any
        /// exception counts as a proper close.
        /// </summary>
        public bool IsFileCloseProperly(string originFileName)
	    {
	        try
	        {
	            string autosaveFileName = GetAutoSaveFileName(originFileName);
	            var file1 = new FileInfo(autosaveFileName);
	            var file2 = new FileInfo(originFileName);
	            // If the original does not exist, FileInfo reports a fixed early time, so any
	            // existing backup counts as newer.
	            if (file1.Exists && file1.LastWriteTimeUtc.CompareTo(file2.LastWriteTimeUtc) > 0)
	            {
	                return false;
	            }

	            return true;

	        }
	        catch (Exception ex)
	        {
	            return true;
	        }
	    }

	    #endregion

        #region private functions

        private void TimerTickHandler(object sender, EventArgs e)
        {
            // A tick with no unsaved changes does nothing, and the timer keeps running.
            if (mIsAutoSaveInternal && Core.Scene.Document.IsModified )
            {
                SaveFile();
            }
        }
        private void SaveFile()
        {
            // Stopping the timer first keeps ticks from firing while the save runs; the finally
            // block restarts it.
            mTimer.Stop();

            // The scene's file name is captured so the finally block can put it back after the
            // save to the backup path.
            string oldCurrentFileName = Core.Scene.CurrentFileName;
            string oldFormText = App.TopLevelForm.Text;

            try
            {
                // disable the trigger event handler.
                // IMPORTANT!
                mIgnoreTriggerSceneEvents = true;

                // Writes the in-memory scene, including unsaved edits, to the backup path.
                Core.Scene.Document.SaveSceneFile(mItem.CurrentAutoSaveFileName);
            }

            catch (LANDEFEN.Kernel.IO.SaveDataCorruptionException)
            {
                // A corruption error propagates to the tick handler after finally runs; other
                // failures are reported or swallowed.
                throw;
            }
            catch (IOException ex)
            {
                if (App.StatusBar != null)
                {
                    App.StatusBar.Status = LANDEFEN.UI.UILib.StringTable.GetString("AutoSaveIOFailedStatusMessage");
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                if (App.StatusBar != null)
                {
                    App.StatusBar.Status = LANDEFEN.UI.UILib.StringTable.GetString("AutoSaveAccessFailedStatusMessage");
                }
            }
            catch (Exception ex)
            {}
            finally
            {
                // Cleared first so scene events after this point reach the handler again.
                mIgnoreTriggerSceneEvents = false;

                // reset the form file name and the modified flag.
                Core.Scene.Document.DataManager.CurrentFileName = oldCurrentFileName;

                App.UpdateTitleBar();

                // The scene stays marked modified, so the user's file still counts as unsaved and
                // each later tick saves again.
                Core.Scene.Document.ModifiedFlag = true;

                // restart the timer.
                mTimer.Start();
            }
        }

        #endregion

        #region inner class

        // state class
        class AutoSaveRecordItem
        {
            /// <summary>
            /// The last document name bound by a scene event; GetAutoSaveFileName falls back on it.
            /// </summary>
            private string mCurrentDocumentName;
            /// <summary>
            /// Null when no backup is bound, for example after CloseCurrentAutoSaveFile succeeds.
            /// </summary>
            private string mCurrentAutoSaveFileName;

            public AutoSaveRecordItem(string currentDocumentName, string currentAutoSaveFileName)
            {
                this.mCurrentDocumentName = currentDocumentName;
                this.mCurrentAutoSaveFileName = currentAutoSaveFileName;
            }

            public string CurrentDocumentName
            {
                get
                {
                    return mCurrentDocumentName;
                }

                set
                {
                    mCurrentDocumentName = value;
                }
            }

            public string CurrentAutoSaveFileName
            {
                get
                {
                    return mCurrentAutoSaveFileName;
                }

                set
                {
                    mCurrentAutoSaveFileName = value;
                }
            }
        }

        #endregion

    }
}
