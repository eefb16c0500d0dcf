// Stand-in for the application core (LANDEFEN.Components.FileTranslatorAPI); not part of the product.
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.Components.FileTranslatorAPI
{
	/// <summary>
	/// A file translator: opens, imports or saves the file types it names, and reports its
	/// progress through events while it works (start, changes of Progress 0..100, end).
	/// Translators are registered with FileTranslatorManager.
	/// </summary>
	public abstract class AFileTranslator
	{
		private int mProgress;
		private string mProgressTip;
		private bool mCanCancelProgress;
		private bool mCancelRequested;
		private bool mCancelSuccessful;

		public event EventHandler ProgressStartEvent;
		public event EventHandler ProgressEndEvent;
		public event EventHandler ProgressChangedEvent;
		public event EventHandler CanCancelProgressChangedEvent;
		public event EventHandler CancelProgressSuccessfullyEvent;

		/// <summary>The name shown in the file dialogs' type list, e.g. "Drawing".</summary>
		public abstract string Description { get; }

		/// <summary>The file extensions handled, without the dot.</summary>
		public abstract string[] Extensions { get; }

		public abstract FileTranslatorCapabilities Capabilities { get; }

		public virtual object OpenFileOptions
		{
			get { return null; }
		}

		public virtual object ImportFileOptions
		{
			get { return null; }
		}

		public virtual object SaveFileOptions
		{
			get { return null; }
		}

		/// <summary>Opens the file as the scene's document; returns it, or null when cancelled.</summary>
		public virtual Document OpenFile(string fileName, object options, bool interactive, bool showProgress)
		{
			throw new NotSupportedException(GetType().Name + " does not open files.");
		}

		/// <summary>Adds the file's contents to the document; false when nothing was imported.</summary>
		public virtual bool ImportFile(string fileName, Document document, object options, bool interactive, bool showProgress)
		{
			throw new NotSupportedException(GetType().Name + " does not import files.");
		}

		public virtual bool SaveFile(string fileName, Document document, object options)
		{
			throw new NotSupportedException(GetType().Name + " does not save files.");
		}

		/// <summary>Checks the save options before the save dialog closes; false keeps it open with errorMessage (or with nothing more when messageShown).</summary>
		public virtual bool ValidateSaveOptions(ref string errorMessage, ref bool messageShown)
		{
			return true;
		}

		/// <summary>A preview of the file for the open dialog, or null.</summary>
		public virtual Image GetPreview(string fileName)
		{
			return null;
		}

		public virtual Control GetOpenFileOptionsPanel()
		{
			return null;
		}

		public virtual Control GetImportFileOptionsPanel()
		{
			return null;
		}

		public virtual Control GetSaveFileOptionsPanel()
		{
			return null;
		}

		#region Progress

		public int Progress
		{
			get { return mProgress; }
		}

		/// <summary>Text (plain or RTF) shown in the progress dialog, or null.</summary>
		public string ProgressTip
		{
			get { return mProgressTip; }
			protected set { mProgressTip = value; }
		}

		public bool CanCancelProgress
		{
			get { return mCanCancelProgress; }
			protected set
			{
				if (mCanCancelProgress != value)
				{
					mCanCancelProgress = value;
					Raise(CanCancelProgressChangedEvent);
				}
			}
		}

		/// <summary>True when the last operation stopped because it was cancelled.</summary>
		public bool CancelSuccessful
		{
			get { return mCancelSuccessful; }
		}

		/// <summary>Asks the running operation to stop; it checks CancelRequested and calls OnCancelSuccessful.</summary>
		public virtual void CancelProgress()
		{
			if (mCanCancelProgress)
			{
				mCancelRequested = true;
			}
		}

		protected bool CancelRequested
		{
			get { return mCancelRequested; }
		}

		protected void OnProgressStart()
		{
			mProgress = 0;
			mCancelRequested = false;
			mCancelSuccessful = false;
			Raise(ProgressStartEvent);
		}

		protected void SetProgress(int progress)
		{
			if (mProgress != progress)
			{
				mProgress = progress;
				Raise(ProgressChangedEvent);
			}
		}

		protected void OnProgressEnd()
		{
			Raise(ProgressEndEvent);
		}

		protected void OnCancelSuccessful()
		{
			mCancelSuccessful = true;
			Raise(CancelProgressSuccessfullyEvent);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
