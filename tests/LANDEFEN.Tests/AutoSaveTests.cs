using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.UILib;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;
using OpenFileDialog = LANDEFEN.UI.UILib.FileDialog.OpenFileDialog;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class AutoSaveTests : IDisposable
	{
		/// <summary>
		/// A fresh folder per test instance, removed with its contents in Dispose.
		/// </summary>
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "AutoSaveTests-" + Guid.NewGuid().ToString("N"));
		readonly AutoSavePreferences mPrefs = (AutoSavePreferences)Core.PreferencesManager["Preferences.AutoSave"];
		readonly string mDocumentName, mBackupName;
		readonly KeptDocument mKept = new KeptDocument();

		public AutoSaveTests(ProgramFixture program)
		{
			Directory.CreateDirectory(mFolder);
			// The preferences' names are kept so Dispose can put them back.
			mDocumentName = mPrefs.CurrentDocumentName;
			mBackupName = mPrefs.CurrentAutoSaveFileName;
		}

		public void Dispose()
		{
			mKept.Dispose();
			mPrefs.IsAutoSave = true;
			// Reassigned to itself after TickSoon set the timer to 200 ms, so the timer is set
			// from the preference again.
			mPrefs.AutoSaveTime = mPrefs.AutoSaveTime;
			mPrefs.CurrentDocumentName = mDocumentName;
			mPrefs.CurrentAutoSaveFileName = mBackupName;
			Directory.Delete(mFolder, true);
		}

		/// <summary>Lets the auto-save timer tick once, soon.</summary>
		void TickSoon(string backup)
		{
			Timer timer = (Timer)typeof(AutoSavePreferences).GetField("mTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mPrefs);
			// With no backup yet, any write counts as a tick.
			DateTime written = File.Exists(backup) ? File.GetLastWriteTimeUtc(backup) : DateTime.MinValue;
			timer.Interval = 200;
			// Waits up to 50 × 50 ms = 2.5 s for the backup to appear or change. DoEvents lets the
			// Forms timer fire on this thread.
			for (int i = 0; i < 50 && (!File.Exists(backup) || File.GetLastWriteTimeUtc(backup) == written); i++)
			{
				System.Threading.Thread.Sleep(50);
				Application.DoEvents();
			}
			mPrefs.AutoSaveTime = mPrefs.AutoSaveTime;
		}

		/// <summary>Opens the file as the program does, then lets the queued work (the progress
		/// dialog's closing) run.</summary>
		static void Open(string file)
		{
			FileIO.OpenFileInternal(file);
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		[Fact]
		public void AutoSaveBacksTheDrawingUpAndOpeningItAfterACrashOffersTheBackup()
		{
			string plan = Path.Combine(mFolder, "plan.irf"), backup = plan + ".ibak";
			Document doc = Core.Scene.Document;
			doc.SaveSceneFile(plan);
			Open(plan);
			Assert.Equal(backup, mPrefs.CurrentAutoSaveFileName);

			doc.PageSize = new SizeF(0.42f, 0.297f);
			Assert.True(File.Exists(backup));
			// Over a second passes so the timed write gets a later timestamp than the write made
			// on the change.
			System.Threading.Thread.Sleep(1100);
			TickSoon(backup);
			Assert.Equal(plan, Core.Scene.CurrentFileName);
			Assert.True(doc.IsModified);
			// A modified drawing with a backup counts as not closed properly.
			Assert.False(mPrefs.IsFileCloseProperly(plan));

			// As after a crash: the program starts again on another document.
			mPrefs.CurrentDocumentName = null;
			mPrefs.CurrentAutoSaveFileName = null;
			doc.PageSize = new SizeF(0.2794f, 0.2159f);
			doc.ModifiedFlag = false;
			List<string> messages = new List<string>();
			// Yes loads the backup, so the 0.42 page width comes back.
			Run(() => FileIO.Open(), On<OpenFileDialog>(d => TypeFile(d, plan)), Answer("Yes", messages));
			Assert.Contains("not closed properly", messages[0]);
			Assert.Equal(0.42f, doc.PageSize.Width, 3);
			Assert.Equal(plan, Core.Scene.CurrentFileName);
			Assert.Equal(backup, mPrefs.CurrentAutoSaveFileName);
		}
			[Fact]
		public void UntitledDrawingsBackUpToTheTempFolderAndACleanCloseEndsTheRecovery()
		{
			new NewFileData().NewDocument();
			// An untitled drawing backs up to the temp folder under its current file name plus
			// ".ibak".
			string untitled = Path.Combine(Path.GetTempPath(), Core.Scene.CurrentFileName + ".ibak");
			Assert.Equal(untitled, mPrefs.CurrentAutoSaveFileName);
			Core.Scene.Document.ModifiedFlag = true;
			TickSoon(untitled);
			Assert.True(File.Exists(untitled));
			File.Delete(untitled);

			string plan = Path.Combine(mFolder, "plan.irf"), backup = plan + ".ibak";
			Core.Scene.Document.SaveSceneFile(plan);
			Open(plan);
			Core.Scene.Document.ModifiedFlag = true;
			// Dated a minute ahead so the backup is newer than the drawing.
			File.SetLastWriteTimeUtc(backup, DateTime.UtcNow.AddMinutes(1));
			Assert.False(mPrefs.IsFileCloseProperly(plan));
			// Reset counts as a proper close.
			Core.Scene.Reset();
			Assert.True(mPrefs.IsFileCloseProperly(plan));

			// With auto-save off, a change makes no backup.
			File.Delete(backup);
			Open(plan);
			mPrefs.IsAutoSave = false;
			Core.Scene.Document.ModifiedFlag = true;
			Assert.False(File.Exists(backup));
		}

		[Fact]
		public void RecoveryPromptNoOpensTheDrawingItselfAndCancelOpensNothing()
		{
			string plan = Path.Combine(mFolder, "plan.irf"), other = Path.Combine(mFolder, "other.irf");
			Document doc = Core.Scene.Document;
			doc.PageSize = new SizeF(0.2794f, 0.2159f);
			doc.SaveSceneFile(other);
			File.Copy(other, plan);
			// The backup differs only in page width, 0.42 against 0.2794, which shows which file
			// was opened.
			File.WriteAllText(plan + ".ibak", File.ReadAllText(plan).Replace(">0.2794<", ">0.42<"));
			File.SetLastWriteTimeUtc(plan + ".ibak", DateTime.UtcNow.AddMinutes(1));
			Open(other);

			Run(() => Assert.False(FileIO.OpenFileInternal(plan)), Answer("Cancel"));
			Assert.Equal(other, Core.Scene.CurrentFileName);
			// No opens the drawing itself, yet the call still returns false.
			Run(() => Assert.False(FileIO.OpenFileInternal(plan)), Answer("No"));
			Assert.Equal(plan, Core.Scene.CurrentFileName);
			Assert.Equal(0.2794f, doc.PageSize.Width, 4);
		}

		[Fact]
		public void CrashBackupGoesBesideTheDrawingOrToDocumentsAndFailsQuietly()
		{
			Document doc = Core.Scene.Document;
			doc.DataManager.CurrentFileName = Path.Combine(mFolder, "plan.irf");
			// The crash backup sits beside the drawing as "<name>_recovered.ibak".
			Assert.Equal(Path.Combine(mFolder, "plan_recovered.ibak"), FileIO.SaveCrashBackupFile());
			Assert.True(File.Exists(Path.Combine(mFolder, "plan_recovered.ibak")));
			Assert.True(doc.WriteThumbnail);

			doc.DataManager.CurrentFileName = null;
			string personal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Untitled_recovered.ibak");
			Assert.Equal(personal, FileIO.SaveCrashBackupFile());
			File.Delete(personal);

			doc.DataManager.CurrentFileName = Path.Combine(mFolder, "missing", "plan.irf");
			// A folder that does not exist gives an empty name, not an exception.
			Assert.Equal("", FileIO.SaveCrashBackupFile());
			Assert.True(doc.WriteThumbnail);
		}
	}
}
