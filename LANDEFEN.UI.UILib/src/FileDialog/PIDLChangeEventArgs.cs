/*
 * Two event-argument types for a shell ID list change: one carries the proposed new list with a
 * writable Cancel field, and the other carries the old list and whether the change was cancelled.
 */
namespace LANDEFEN.UI.UILib.FileDialog

{

    public class ShellIDListChangingEventArgs : System.EventArgs

    {

        /// <summary>
        /// A plain field, so handlers write it directly; it starts false.
        /// </summary>
        public bool Cancel;

        private ShellIDList mNewPIDL;

        public ShellIDList NewShellIDList

        {

            get { return mNewPIDL; }

        }

        public ShellIDListChangingEventArgs(ShellIDList newPidl)

            : base()

        {

            mNewPIDL = newPidl;

        }

    }



	public class ShellIDListChangedEventArgs : System.EventArgs

	{

		private ShellIDList mOldPIDL;

		private bool mCancelled;

		public ShellIDList OldShellIDList

		{

			get { return mOldPIDL; }

		}

		public ShellIDListChangedEventArgs(ShellIDList pidl, bool cancelled)

			: base()

		{

			mCancelled = cancelled;

			mOldPIDL = pidl;

		}

		public bool Cancelled

		{

			get { return mCancelled; }

		}

	}



}
