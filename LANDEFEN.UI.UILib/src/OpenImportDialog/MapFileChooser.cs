/*
 * The control stacks a label, a combo box of map files and a preview box in a table layout. The
 * combo box is handed to a MapFileSelectionList, which fills it and owns the current file name and
 * default directory. The control's DefaultDirectory, MapFileName and both events pass straight
 * through to that list. When the list reports a new file name, the preview box is loaded with that
 * file's thumbnail, or cleared. Showing or hiding the preview resizes the control to the table
 * panel, and the Resize handler recomputes widths and heights from the client size.
 */
using System;

using System.Collections.Generic;

using System.Drawing;


using System.Windows.Forms;



using LANDEFEN.UI.CustomControls;



namespace LANDEFEN.UI.UILib.OpenImportDialog

{
	/// <summary>

    /// Map file chooser.

	///

	/// It manages file list, default directory and a preview box for a picture.

	///

	/// The preview box can be hidden

	/// </summary>

	public class MapFileChooser : V12Control

	{	

		#region Constructors and Destructor



		/// <summary>

		/// Initializes a new instance of the MapFileChooser class.

		/// </summary>

		public MapFileChooser()

            : this(true)

		{}



		/// <summary>

		/// Initializes a new instance of the MapFileChooser class.

		/// </summary>

		/// <param name="showPreview">True to show a preview box, otherwise false.</param>

		public MapFileChooser(bool showPreview)

		{

			//

			// The InitializeComponent() call is required for Windows Forms designer support.

			//

			InitializeComponent();



			// Init members

			mMapFileComboBox.Width = this.ClientSize.Width - mMapFileComboBox.Margin.Horizontal;



			// The list takes over the combo box, filling its items and reacting to committed
			// selections, so InitializeComponent must have created the combo box first.
			mMapFileList = new MapFileSelectionList(mMapFileComboBox);

			// No DefaultDirectory is set yet, so this first fill leaves only the None and Browse
			// entries.
			mMapFileList.ReFill();

			// Keeps the preview in step with the list's current file name.
			mMapFileList.MapFileNameChanged += new EventHandler(mMapFileList_MapFileNameChanged);

			

			// The field starts true, so passing true leaves the designed layout as it is, while
			// false removes the preview box through the setter.
			ShowPreview = showPreview;

		}



		#endregion

		

		#region Properties



        [System.ComponentModel.Category("Map file chooser")]

        [System.ComponentModel.Browsable(true)]

        public bool ShowPreview

        {

            get

            {

                return mShowPreview;

            }

            set

            {

                // A repeated value returns early, so the panel is never asked to add or remove the
                // box twice.
                if (mShowPreview == value)

                    return;



                if (!value)

                {

                    // With the box gone the panel can shrink, and the control's client size then
                    // follows the panel's size.
                    mTableLayoutPanel.Controls.Remove(mPreviewBox);

                    this.ClientSize = mTableLayoutPanel.Size;

                }

                else

                {

                    // Row 2 is the slot InitializeComponent gave the box, below the label in row 0
                    // and the combo box in row 1.
                    mTableLayoutPanel.Controls.Add(mPreviewBox, 0, 2 );



                    this.ClientSize = mTableLayoutPanel.Size;

                }



                mShowPreview = value;

            }

        }



        [System.ComponentModel.Browsable(true)]

        [System.ComponentModel.Category("Map file chooser")]

        public bool ShowMapMsg

        {

            get

            {

                return mMapNameLable.Visible;

            }

            set

            {

                // Changing this alone does not resize the control; the new label state is used
                // only at the next Resize.
                mMapNameLable.Visible = value;

            }

        }



		/// <summary>

		/// Gets or sets the message above the picture box and combo box.

		/// </summary>

		[System.ComponentModel.Category("Map file chooser")]

		[System.ComponentModel.Localizable(true)]

		[System.ComponentModel.Browsable(true)]

		public String MapMsg

		{

			get { return mMapNameLable.Text; }

			set { mMapNameLable.Text = value; }

		}



        [System.ComponentModel.Category("Map file chooser")]

        [System.ComponentModel.Browsable(true)]

        public System.Windows.Forms.Padding FileanameComboBoxMargin

        {

            get

            {

                return mMapFileComboBox.Margin;

            }

            set

            {

                mMapFileComboBox.Margin = value;

            }

        }



        [System.ComponentModel.Browsable(true)]

        [System.ComponentModel.Category("Map file chooser")]

        public System.Windows.Forms.Padding TablePanelMargin

        {

            get

            {

                return mTableLayoutPanel.Margin;

            }

            set

            {

                mTableLayoutPanel.Margin = value;

            }

        }

        [System.ComponentModel.Category("Map file chooser")]

        [System.ComponentModel.Browsable(true)]

        public System.Drawing.Point TablePanelLocation

        {

            get

            {

                return mTableLayoutPanel.Location;

            }

            set

            {

                mTableLayoutPanel.Location = value;

            }

        }



        /// <summary>
        /// Add and remove go straight to the selection list, so the list, not this control, is the
        /// sender that handlers receive.
        /// </summary>
        public event System.EventHandler OnDefaultDirectoryChanged

		{

			add

			{

				mMapFileList.DefaultDirectoryChanged += value;

			}

            remove

			{

				mMapFileList.DefaultDirectoryChanged -= value;

			}



		}



		#endregion



		#region Protected/Private Methods



		protected override void Dispose(bool disposing)

		{

			if (disposing && (components != null))

			{

				components.Dispose();

			}

			base.Dispose(disposing);

		}



		#region Used to design this control



        private void InitializeComponent()

        {

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapFileChooser));

            this.mTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();

            this.mMapNameLable = new System.Windows.Forms.Label();

            this.mMapFileComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();

            this.mPreviewBox = new LANDEFEN.UI.UILib.OpenImportDialog.SimplePreviewBox();

            this.mTableLayoutPanel.SuspendLayout();

            this.SuspendLayout();

            // 

            // mTableLayoutPanel

            // 

            resources.ApplyResources(this.mTableLayoutPanel, "mTableLayoutPanel");

            this.mTableLayoutPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));

            this.mTableLayoutPanel.Controls.Add(this.mMapNameLable, 0, 0);

            this.mTableLayoutPanel.Controls.Add(this.mPreviewBox, 0, 2);

            this.mTableLayoutPanel.Controls.Add(this.mMapFileComboBox, 0, 1);

            this.mTableLayoutPanel.Name = "mTableLayoutPanel";

            // 

            // mMapNameLable

            // 

            resources.ApplyResources(this.mMapNameLable, "mMapNameLable");

            this.mMapNameLable.Name = "mMapNameLable";

            // 

            // mMapFileComboBox

            // 

            this.mMapFileComboBox.BackColor = System.Drawing.SystemColors.Window;

            this.mMapFileComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;

            this.mMapFileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;

            this.mMapFileComboBox.EllipsisCharacter = true;

            this.mMapFileComboBox.FormattingEnabled = true;

            resources.ApplyResources(this.mMapFileComboBox, "mMapFileComboBox");

            this.mMapFileComboBox.LocationHint = new System.Drawing.Point(-1, -1);

            this.mMapFileComboBox.LocationHintX = -1;

            this.mMapFileComboBox.LocationHintY = -1;

            this.mMapFileComboBox.MarginBottom = 1;

            this.mMapFileComboBox.MarginLeft = 2;

            this.mMapFileComboBox.MarginRight = 2;

            this.mMapFileComboBox.MarginTop = 2;

            this.mMapFileComboBox.Name = "mMapFileComboBox";

            this.mMapFileComboBox.OwnToolTip = true;

            this.mMapFileComboBox.SelectedCommonItem = null;

            this.mMapFileComboBox.ShowControl = true;

            this.mMapFileComboBox.ShowImage = true;

            this.mMapFileComboBox.ShowText = true;

            this.mMapFileComboBox.SizeHint = new System.Drawing.Size(0, 0);

            this.mMapFileComboBox.SizeHintHeight = 0;

            this.mMapFileComboBox.SizeHintWidth = 0;

            // 

            // mPreviewBox

            // 

            resources.ApplyResources(this.mPreviewBox, "mPreviewBox");

            this.mPreviewBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));

            this.mPreviewBox.GradientBackground = false;

            this.mPreviewBox.LocationHint = new System.Drawing.Point(-1, -1);

            this.mPreviewBox.LocationHintX = -1;

            this.mPreviewBox.LocationHintY = -1;

            this.mPreviewBox.MarginBottom = 1;

            this.mPreviewBox.MarginLeft = 2;

            this.mPreviewBox.MarginRight = 2;

            this.mPreviewBox.MarginTop = 2;

            this.mPreviewBox.Name = "mPreviewBox";

            this.mPreviewBox.Preview = null;

            this.mPreviewBox.ShowControl = true;

            this.mPreviewBox.SizeHint = new System.Drawing.Size(0, 0);

            this.mPreviewBox.SizeHintHeight = 0;

            this.mPreviewBox.SizeHintWidth = 0;

            // 

            // $this

            // 

            resources.ApplyResources(this, "$this");

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));

            this.Controls.Add(this.mTableLayoutPanel);

            this.Name = "MapFileChooser";

            this.Resize += new System.EventHandler(this.MapFileChooser_Resize);

            this.mTableLayoutPanel.ResumeLayout(false);

            this.mTableLayoutPanel.PerformLayout();

            this.ResumeLayout(false);

            this.PerformLayout();



        }



		#endregion



        private void MapFileChooser_Resize(object sender, EventArgs e)

        {

            // Layout is suspended on both the control and the panel, so the size changes below are
            // laid out once when layout resumes.
            this.SuspendLayout();

            mTableLayoutPanel.SuspendLayout();





            // The combo box fills the width less its own horizontal margin, the same rule the
            // constructor applies before any resize.
            mMapFileComboBox.Width = this.ClientSize.Width - mMapFileComboBox.Margin.Horizontal;

            if( mShowPreview )

            {

                // The preview shares the combo box's width so the two line up.
                mPreviewBox.Width = mMapFileComboBox.Width;

                if (mMapNameLable.Visible)

                {

                    // The preview takes whatever height the other rows leave. For example, with a
                    // client height of 200, a preview margin of 4, a 15-pixel label with a 6-pixel
                    // margin and a 21-pixel combo box with a 4-pixel margin, the result is 200 - 4
                    // - 15 - 6 - 21 - 4 = 150.
                    mPreviewBox.Height = this.ClientSize.Height 

                                       - mPreviewBox.Margin.Vertical

                                       - mMapNameLable.Height

                                       - mMapNameLable.Margin.Vertical

                                       - mMapFileComboBox.Height

                                       - mMapFileComboBox.Margin.Vertical;

                }

                else

                {

                    mPreviewBox.Height = this.ClientSize.Height 

                                       - mPreviewBox.Margin.Vertical

                                       - mMapFileComboBox.Height

                                       - mMapFileComboBox.Margin.Vertical;

                }

            }

            else if (mMapNameLable.Visible)

            {

                // Without a preview the control shrinks to just the label and combo box rows.
                // Setting ClientSize here raises Resize again, which computes the same height and
                // stops there.
                this.ClientSize = new Size(this.ClientSize.Width,

                                           mMapNameLable.Height

                                           + mMapNameLable.Margin.Vertical

                                           + mMapFileComboBox.Height

                                           + mMapFileComboBox.Margin.Vertical);



            }

            else

            {

                // With the label also hidden, only the combo box row remains.
                this.ClientSize = new Size(this.ClientSize.Width,

                                           mMapFileComboBox.Height

                                           + mMapFileComboBox.Margin.Vertical);

            }

 

            // The inner panel is resumed first, then the control, both with layout performed now,
            // so the new sizes take effect immediately.
            mTableLayoutPanel.ResumeLayout(true);

            this.ResumeLayout(true);

        }



		/// <summary>
		/// Runs after every MapFileName assignment on the list, including null from the None entry.
		/// </summary>
		private void mMapFileList_MapFileNameChanged(object sender, EventArgs e)

		{

            // While the preview is hidden no thumbnail is loaded, and the box keeps what it last
            // showed.
            if (!mShowPreview)

                return;

			// Load failures are not passed on; any exception leaves an empty preview instead.
			try

			{

				// A null or empty name, as set by None, clears the preview without trying to load
				// anything.
				if (String.IsNullOrEmpty(mMapFileList.MapFileName))

				{

					mPreviewBox.Preview = null;

				}

				else

				{

					mPreviewBox.Preview = LANDEFEN.CoreApi.Core.Scene.Document.LoadThumbnail(mMapFileList.MapFileName);

				}

			}

			catch

			{

				mPreviewBox.Preview = null;

			}



		}



		#endregion	



		#region Public Methods



		/// <summary>

		/// Gets or sets a default directory containing the map files.

		/// </summary>

		public String DefaultDirectory

		{

			get { return mMapFileList.DefaultDirectory; }

			set 

			{ 

				// On every set the list refills the combo box and raises DefaultDirectoryChanged,
				// even when the value is the same.
				mMapFileList.DefaultDirectory = value; 

			}

		}



		/// <summary>

		/// Gets or sets a map file name.

		/// </summary>

		public String MapFileName

		{

			get { return mMapFileList.MapFileName; }

			// Setting a name selects the matching combo item only if its file-name part is listed.
			// It raises MapFileNameChanged either way, which reloads the preview.
			set { mMapFileList.MapFileName = value; }

		}



		/// <summary>

		/// Event when the value of MapFileName is changed.

		/// </summary>

		public event EventHandler MapFileNameChanged

		{

			add

			{

				mMapFileList.MapFileNameChanged += value;

			}

			remove

			{

				mMapFileList.MapFileNameChanged -= value;

			}

		}


		#endregion



        #region Members
		/// <summary>
		/// Created in the constructor; the forwarding events and properties rely on it being set.
		/// </summary>
		private MapFileSelectionList mMapFileList = null;

        private System.Windows.Forms.TableLayoutPanel mTableLayoutPanel;

        private System.Windows.Forms.Label mMapNameLable;

        private SimplePreviewBox mPreviewBox;

        private CommonComboBox mMapFileComboBox;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Starts true to match InitializeComponent, which places the preview box in the table.
        /// </summary>
        private bool mShowPreview = true;

        #endregion

    }



}
