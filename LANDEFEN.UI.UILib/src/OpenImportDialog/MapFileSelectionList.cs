using System;

using System.Collections.Generic;

using System.IO;

using System.Windows.Forms;



using LANDEFEN.UI.CustomControls;



namespace LANDEFEN.UI.UILib.OpenImportDialog

{

    /// <summary>
    /// Keeps a combo box filled with None, each .irf file in DefaultDirectory, then Browse, and
    /// tracks the chosen full path.
    /// </summary>
    public class MapFileSelectionList
	{

		public event EventHandler DefaultDirectoryChanged;



		public event EventHandler MapFileNameChanged;

		#region Strings for the comboBox

		private static readonly String msNoneSelection = StringTable.NoneSelection;

		private static readonly String msBrowseSelection = StringTable.BrowseSelection;

		#endregion
	

		/// <summary>

		/// Gets or sets the default directory containing the map files.

		/// </summary>

		/// <value>

		/// A valid directory, or null.

		/// </value>

		public String DefaultDirectory

		{

			get

			{

				return mDefaultDirectory;

			}

			set

			{

				// Setting the directory rebuilds the list, which selects None, but leaves
				// mMapFileName unchanged.
				mDefaultDirectory = value;

				ReFill();

				OnDefaultDirectoryChanged(EventArgs.Empty);

			}

		}


		/// <summary>

		/// Gets or sets a map file name.

		/// </summary>

		public String MapFileName
		{

			get { return mMapFileName; }

			set

			{

				mMapFileName = value;



				// Update the selection

				int curSelection = GetComboBoxItemIndex(Path.GetFileName(value));

				// When the name is not listed, the combo keeps its current selection; the change
				// event is raised either way.
				if (curSelection >= 0)

				{

                    mComboBox.SelectedIndex = curSelection;

				}



				OnMapFileNameChanged(EventArgs.Empty);

			}

		}





		/// <summary>

		/// Initializes a new instance of the MapFileSelectionList class.

		/// </summary>

		/// <param name="combobox">A comboBox.</param>

		public MapFileSelectionList(CommonComboBox combobox)

		{

			// Initial inputs

			CustomControls.ThrowHelper.CheckArgumentNull(combobox, "combobox");



			// Initial Member

			mComboBox = combobox;

			mComboBox.SelectionChangeCommitted += new EventHandler(mComboBox_SelectionChangeCommitted);



			// Initial member variables

			mList = new List<string>();

		}



		#region Public Methods



		public void ProcessSelectionCommand(string selectedItem)

		{	

		}



		/// <summary>

		/// Refreshes the list of map files.

		/// </summary>

		public void ReFill()

		{

			mList.Clear();

			mComboBox.Items.Clear();



			// Add choice 'None'

			mComboBox.CommonItems.Add(new CommonComboBoxItem(msNoneSelection));

			// mList holds None plus full paths and is only used to skip duplicates; the combo
			// shows bare file names.
			mList.Add(msNoneSelection);



			// Add the IRF found in the current directory

			AddFiles();



			// Add choice 'Browse...'

			mComboBox.CommonItems.Add(new CommonComboBoxItem(msBrowseSelection));



			// Select the first item.

			mComboBox.SelectedIndex = 0;

		}



		/// <summary>

		/// Adds all files in the current directory, matching the specified filters.

		/// </summary>

		public void AddFiles()

		{

			// Check whether current directory exists.

			if (String.IsNullOrEmpty(DefaultDirectory))

				return;



			// A missing or unreadable directory is ignored and leaves only None and Browse in the
			// list.
			try

			{

				// Get all existing files in the current directory

				String[] files = Directory.GetFiles(DefaultDirectory);



				foreach (String file in files)

				{

					// Check whether that file is a IRF

                    if (IsIRFFile( file ) && !mList.Contains(file) )

					{

						mList.Add(file);

						mComboBox.CommonItems.Add( new CommonComboBoxItem(Path.GetFileName( file )));

                    }

				}

			}

			catch (Exception)

			{

			}

		}





        /// <summary>

        /// Shows a dialog box.

        /// </summary>

        public void SelectDefaultDirectory()

        {

            String selectedFileName;

            if (ShowSelectDefaultDirectoryDialog(out selectedFileName) == DialogResult.OK)

            {

                // Setting DefaultDirectory refills the list first, so the picked file's name is
                // found in the combo afterward.
                DefaultDirectory = Path.GetDirectoryName(selectedFileName);

                // The field is set directly, so no change event is raised here; the caller sets
                // MapFileName afterward.
                mMapFileName = selectedFileName;

                // The file exists already in the collection of files, 

                // therefore simply update the selection to reflect this file.

                String name = Path.GetFileName(selectedFileName);

                int curSelection = GetComboBoxItemIndex(name);

                // A -1 from the lookup deselects the combo box.
                mComboBox.SelectedIndex = curSelection;

            }

            else

            {

                if (mMapFileName != null)

                {

                    // Restore the last valid selection, as no valid file has been selected,

                    // either the Directory or the File.

                    String name = Path.GetFileName(mMapFileName);

                    int curSelection = GetComboBoxItemIndex(name);

                    mComboBox.SelectedIndex = curSelection >= 0 ? curSelection : 0;

                }

                else

                {

                    // This else case should only happen if the user selects cancel in

                    // the dialog that pops up after he has just selected the 'browse' option.

                    // The actual result is the same as clicking none, but the combobox

                    // needs to reflect this also.

                    mComboBox.SelectedIndex = 0;

                }

            }

        }



		protected void OnMapFileNameChanged(EventArgs eventArgs)

		{

			if (MapFileNameChanged != null)

			{

				MapFileNameChanged(this, eventArgs);

			}

		}



		protected void OnDefaultDirectoryChanged(EventArgs eventArgs)

		{

			if (DefaultDirectoryChanged != null)

			{

				DefaultDirectoryChanged(this, eventArgs);

			}

		}



        #endregion





		#region Private/Protected Methods



        /// <summary>

        /// Show a dialog box for choosing a default location for maps.

        /// </summary>

        /// <param name="filename">The filename of the IRF that was selected (if any).</param>

        /// <returns>A DialogResult indicating whether a valid file was selected.</returns>

        private DialogResult ShowSelectDefaultDirectoryDialog(out String filename)

        {

            DialogResult result;



            filename = String.Empty;



            using (UI.UILib.FileDialog.OpenFileDialog fileDlg = new UI.UILib.FileDialog.OpenFileDialog())

            {

                fileDlg.AddFilter(new string[] { "*.irf" }, StringTable.ImpressionFileFilter);



                result = fileDlg.ShowDialog();



                if (result == DialogResult.OK)

                {

                    filename = fileDlg.FileName;

                }

            }



            return result;

        }





		private void mComboBox_SelectionChangeCommitted(object sender, EventArgs e)

		{

			// SelectedCommonItem is dereferenced without a null check.
			String selectedItem = mComboBox.SelectedCommonItem.Text;

			if (selectedItem == msNoneSelection)

			{

				MapFileName = null;

			}

			else if (selectedItem == msBrowseSelection)

			{

				SelectDefaultDirectory();

				// Reads the selection again because the dialog changed it, to None, to the chosen
				// file or back to the earlier file.
				selectedItem = mComboBox.SelectedCommonItem.Text;

				if (selectedItem == msNoneSelection)

					MapFileName = null;

				else

					MapFileName = Path.Combine(DefaultDirectory, selectedItem);

			}

			else

			{

				// Path.Combine throws if DefaultDirectory is null.
				MapFileName = Path.Combine(DefaultDirectory, selectedItem);

			}

		}



        /// <summary>

        /// Test whether a file is a irf file (all tested characters are lower-cased).

        /// </summary>

        /// <param name="file">Name of file to test.</param>

        private bool IsIRFFile(String file)

        {

            // Takes the text after the last dot; a name with no dot is compared whole, so a file
            // named "irf" also matches.
            return file.Substring(file.LastIndexOf(".") + 1).ToLower() == "irf";

        }



		/// <summary>

		/// Returns the index in the list where the ListControl.DisplayMember is equal to the specified name.  If not found, -1 is returned.

		/// </summary>

		private int GetComboBoxItemIndex(String name)

		{

            // look through the list of files to see if this file is already part of the list

            for (int index = mComboBox.CommonItems.Count - 1; index >= 0; --index)

            {

                // Compares by exact, case-sensitive text against each item's ToString, scanning
                // from the end.
                if (mComboBox.Items[index].ToString() == name)

                {

                    return index;

                }

            }



            return -1;

		}



		#endregion

		




		#region Members
		private String mMapFileName = null;

        private CommonComboBox mComboBox = null;

        private List<String> mList = null;

        private String mDefaultDirectory = null;

		#endregion

	}

}
