/*
 * Implements a modal dialog for picking one file, built from a shell folder browser, a places
 * list, a folder-path combo box, back history, an open-library button and OK/Cancel. All
 * navigation goes through the CurrentFolder setter. It checks that the path exists and raises
 * CurrentFolderChanging, whose handler hands a clone to the browser and cancels if that fails. It
 * then raises CurrentFolderChanged, which refreshes the toolbar, the folder combo, the selected
 * place and the history. Browser selection and default-command events resolve shortcuts and set
 * SelectedFilename, which enables or disables the OK and open-library buttons. The start folder is
 * chosen on load, and a modified places list is saved on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using static LANDEFEN.UI.CustomControls.Win32;

namespace LANDEFEN.UI.UILib.FileDialog
{
  /// <summary>
  /// Form that hosts the browser and places controls; ShellIDList values it stores are owned by it,
  /// so callers hand over clones.
  /// </summary>
  internal class OpenLibraryDialogImp : SmartForm
  {
    /// <summary>
    /// Keys into the Component.Events list for the dialog's three custom events, shared by all
    /// instances.
    /// </summary>
    private static readonly object msCurrentFolderChangedObject = new object();
    private static readonly object msCurrentFolderChangingObject = new object();
    private static readonly object msSelectedFileNameChangedObject = new object();

    /// <summary>
    /// Owns the places context menu and the folder tree, places and history components, so
    /// disposing it releases them with the form.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.SplitContainer mSplitter;
    protected PlaceListView mPlacesListView;
    protected Button mCancelButton;
    protected Button mOkButton;
    protected ToolStrip mToolBar;
    protected ToolStripButton mBackButton;
    protected ToolStripButton mUp;
    protected ToolStripButton mDelete;
    protected ToolStripButton mNewFolder;
    protected ToolStripDropDownButton mViewsDropdownMenu;
    protected ToolStripDropDownButton mToolsDropdownMenu;
    protected TreeComboBox mFolderTreeComboBox;
    protected Label mCurrentFolderLabel;
    protected FileInfoContainer mInfoContainer;
    protected FileBrowser mBrowser;
    protected Button mOpenLibraryButton;

    private ToolStripMenuItem mThumbnailsMenuItem;
    private ToolStripMenuItem mListMenuItem;
    private ToolStripMenuItem mDetailsMenuItem;
    private ToolStripMenuItem mAddToPlacesMenuItem;
    private ToolStripMenuItem mAddToFavoritesMenuItem;
    private ContextMenuStrip mPlacesListViewContextMenu;

    private ToolStripMenuItem mRemoveItem;
    private ToolStripMenuItem mAddCurrentFolderItem;
    private ToolStripMenuItem mAddItem;
    private ToolStripMenuItem mPropertiesItem;
    private ToolStripMenuItem mRestoreItem;

    /// <summary>
    /// Supplies the folder chain shown in the combo box and the parent used by the Up button.
    /// </summary>
    private FolderTreeList mFolderTreeList;
    /// <summary>
    /// Data source for mPlacesListView; tracks whether the user edited the places so OnClosing can
    /// save them.
    /// </summary>
    private ShellPlacesList mShellPlacesList;
    /// <summary>
    /// Holds entries for earlier folders; the Back button is enabled while it is not empty.
    /// </summary>
    private BrowseHistory mBrowseHistory;
    private Label mLibraryDisplayNameLabel;
    /// <summary>
    /// Shows the library display name; its width is kept between the open-library button and the OK
    /// button.
    /// </summary>
    private Label mLibaryDisplayNameContentLabel;

    /// <summary>
    /// Read only by InitializeCurrentFolder during OnLoad, so it must be set before the dialog is
    /// shown.
    /// </summary>
    private string mInitialDirectory;
    /// <summary>
    /// Owned by this form; the CurrentFolder setter disposes the replaced list.
    /// </summary>
    private ShellIDList mCurrentFolder;
    /// <summary>
    /// Null means no file is chosen, which keeps OK and the open-library button disabled.
    /// </summary>
    private string mSelectedFilename;

    private string mHelpTopicID;

    /// <summary>
    /// Created lazily by EnsureToolTip only when tooltip text is set, so it is not in components
    /// and is disposed separately.
    /// </summary>
    private System.Windows.Forms.ToolTip mToolTip;

    /// <summary>
    /// The tooltip is released explicitly because EnsureToolTip creates it outside the components
    /// container.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (mToolTip != null))
        mToolTip.Dispose();

      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenLibraryDialogImp));
      this.mOpenLibraryButton = new System.Windows.Forms.Button();
      this.mBrowser = new UILib.FileDialog.FileBrowser();
      this.mInfoContainer = new UILib.FileDialog.FileInfoContainer();
      this.mCancelButton = new System.Windows.Forms.Button();
      this.mOkButton = new System.Windows.Forms.Button();
      this.mToolBar = new System.Windows.Forms.ToolStrip();
      this.mBackButton = new System.Windows.Forms.ToolStripButton();
      this.mUp = new System.Windows.Forms.ToolStripButton();
      this.mDelete = new System.Windows.Forms.ToolStripButton();
      this.mNewFolder = new System.Windows.Forms.ToolStripButton();
      this.mViewsDropdownMenu = new System.Windows.Forms.ToolStripDropDownButton();
      this.mThumbnailsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mDetailsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mToolsDropdownMenu = new System.Windows.Forms.ToolStripDropDownButton();
      this.mAddToPlacesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mAddToFavoritesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mCurrentFolderLabel = new System.Windows.Forms.Label();
      this.mPlacesListViewContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mRemoveItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mAddCurrentFolderItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mAddItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mPropertiesItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mRestoreItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mFolderTreeComboBox = new LANDEFEN.UI.CustomControls.TreeComboBox();
      this.mPlacesListView = new UILib.FileDialog.PlaceListView();
      this.mFolderTreeList = new UILib.FileDialog.FolderTreeList(this.components);
      this.mShellPlacesList = new UILib.FileDialog.ShellPlacesList(this.components);
      this.mBrowseHistory = new UILib.FileDialog.BrowseHistory(this.components);
      this.mLibraryDisplayNameLabel = new System.Windows.Forms.Label();
      this.mLibaryDisplayNameContentLabel = new System.Windows.Forms.Label();
      toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.mSplitter = new System.Windows.Forms.SplitContainer();
      this.mSplitter.Panel1.SuspendLayout();
      this.mSplitter.Panel2.SuspendLayout();
      this.mSplitter.SuspendLayout();
      this.mToolBar.SuspendLayout();
      this.mPlacesListViewContextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStripMenuItem1
      // 
      toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
      // 
      // mSplitter
      // 
      resources.ApplyResources(this.mSplitter, "mSplitter");
      this.mSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.mSplitter.Name = "mSplitter";
      // 
      // mSplitter.Panel1
      // 
      this.mSplitter.Panel1.Controls.Add(this.mOpenLibraryButton);
      this.mSplitter.Panel1.Controls.Add(this.mBrowser);
      // 
      // mSplitter.Panel2
      // 
      this.mSplitter.Panel2.Controls.Add(this.mInfoContainer);
      // 
      // mOpenLibraryButton
      // 
      resources.ApplyResources(this.mOpenLibraryButton, "mOpenLibraryButton");
      this.mOpenLibraryButton.BackColor = System.Drawing.SystemColors.Control;
      this.mOpenLibraryButton.Name = "mOpenLibraryButton";
      this.mOpenLibraryButton.UseVisualStyleBackColor = true;
      // 
      // mBrowser
      // 
      resources.ApplyResources(this.mBrowser, "mBrowser");
      this.mBrowser.Category = "Default";
      this.mBrowser.Filter = null;
      this.mBrowser.Name = "mBrowser";
      this.mBrowser.ShowHiddenFiles = true;
      this.mBrowser.SupportMultiSelection = false;
      this.mBrowser.StateChanged += new System.EventHandler<FileBrowserStateChangedEventArgs>(this.BrowserStateChangedHandler);
      this.mBrowser.DefaultCommand += new System.EventHandler<FileBrowserDefaultCommandEventArgs>(this.DefaultCommandHandler);
      // 
      // mInfoContainer
      // 
      resources.ApplyResources(this.mInfoContainer, "mInfoContainer");
      this.mInfoContainer.InfoPanel = null;
      this.mInfoContainer.Name = "mInfoContainer";
      // 
      // mCancelButton
      // 
      resources.ApplyResources(this.mCancelButton, "mCancelButton");
      this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mCancelButton.Name = "mCancelButton";
      this.mCancelButton.UseVisualStyleBackColor = true;
      // 
      // mOkButton
      // 
      resources.ApplyResources(this.mOkButton, "mOkButton");
      this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.mOkButton.Name = "mOkButton";
      this.mOkButton.UseVisualStyleBackColor = true;
      // 
      // mToolBar
      // 
      resources.ApplyResources(this.mToolBar, "mToolBar");
      this.mToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.mToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mBackButton,
            this.mUp,
            this.mDelete,
            this.mNewFolder,
            this.mViewsDropdownMenu,
            this.mToolsDropdownMenu});
      this.mToolBar.Name = "mToolBar";
      this.mToolBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.mToolBar.TabStop = true;
      // 
      // mBackButton
      // 
      this.mBackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.mBackButton, "mBackButton");
      this.mBackButton.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
      this.mBackButton.Name = "mBackButton";
      this.mBackButton.Click += new System.EventHandler(this.GoBack);
      // 
      // mUp
      // 
      this.mUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.mUp, "mUp");
      this.mUp.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
      this.mUp.Name = "mUp";
      this.mUp.Click += new System.EventHandler(this.GoUp);
      // 
      // mDelete
      // 
      this.mDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.mDelete, "mDelete");
      this.mDelete.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
      this.mDelete.Name = "mDelete";
      this.mDelete.Click += new System.EventHandler(this.Delete);
      // 
      // mNewFolder
      // 
      this.mNewFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.mNewFolder, "mNewFolder");
      this.mNewFolder.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
      this.mNewFolder.Name = "mNewFolder";
      this.mNewFolder.Click += new System.EventHandler(this.NewFolder);
      // 
      // mViewsDropdownMenu
      // 
      this.mViewsDropdownMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mViewsDropdownMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mThumbnailsMenuItem,
            this.mListMenuItem,
            this.mDetailsMenuItem});
      resources.ApplyResources(this.mViewsDropdownMenu, "mViewsDropdownMenu");
      this.mViewsDropdownMenu.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
      this.mViewsDropdownMenu.Name = "mViewsDropdownMenu";
      this.mViewsDropdownMenu.DropDownOpening += new System.EventHandler(this.ViewsDropdownMenu_DropDownOpening);
      // 
      // mThumbnailsMenuItem
      // 
      this.mThumbnailsMenuItem.Name = "mThumbnailsMenuItem";
      resources.ApplyResources(this.mThumbnailsMenuItem, "mThumbnailsMenuItem");
      this.mThumbnailsMenuItem.Click += new System.EventHandler(this.ChangeViewMode);
      // 
      // mListMenuItem
      // 
      this.mListMenuItem.Name = "mListMenuItem";
      resources.ApplyResources(this.mListMenuItem, "mListMenuItem");
      this.mListMenuItem.Click += new System.EventHandler(this.ChangeViewMode);
      // 
      // mDetailsMenuItem
      // 
      this.mDetailsMenuItem.Name = "mDetailsMenuItem";
      resources.ApplyResources(this.mDetailsMenuItem, "mDetailsMenuItem");
      this.mDetailsMenuItem.Click += new System.EventHandler(this.ChangeViewMode);
      // 
      // mToolsDropdownMenu
      // 
      this.mToolsDropdownMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mToolsDropdownMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mAddToPlacesMenuItem,
            this.mAddToFavoritesMenuItem});
      resources.ApplyResources(this.mToolsDropdownMenu, "mToolsDropdownMenu");
      this.mToolsDropdownMenu.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
      this.mToolsDropdownMenu.Name = "mToolsDropdownMenu";
      this.mToolsDropdownMenu.DropDownOpening += new System.EventHandler(this.ToolsDropdownMenu_DropDownOpening);
      // 
      // mAddToPlacesMenuItem
      // 
      this.mAddToPlacesMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mAddToPlacesMenuItem.Name = "mAddToPlacesMenuItem";
      resources.ApplyResources(this.mAddToPlacesMenuItem, "mAddToPlacesMenuItem");
      this.mAddToPlacesMenuItem.Click += new System.EventHandler(this.mAddToPlacesMenuItem_Click);
      // 
      // mAddToFavoritesMenuItem
      // 
      this.mAddToFavoritesMenuItem.Name = "mAddToFavoritesMenuItem";
      resources.ApplyResources(this.mAddToFavoritesMenuItem, "mAddToFavoritesMenuItem");
      this.mAddToFavoritesMenuItem.Click += new System.EventHandler(this.mAddToFavoritesMenuItem_Click);
      // 
      // mCurrentFolderLabel
      // 
      resources.ApplyResources(this.mCurrentFolderLabel, "mCurrentFolderLabel");
      this.mCurrentFolderLabel.Name = "mCurrentFolderLabel";
      // 
      // mPlacesListViewContextMenu
      // 
      this.mPlacesListViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mRemoveItem,
            this.mAddCurrentFolderItem,
            this.mAddItem,
            this.mPropertiesItem,
            toolStripMenuItem1,
            this.mRestoreItem});
      this.mPlacesListViewContextMenu.Name = "mPlacesListContextMenu";
      this.mPlacesListViewContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.mPlacesListViewContextMenu.ShowImageMargin = false;
      this.mPlacesListViewContextMenu.ShowItemToolTips = false;
      resources.ApplyResources(this.mPlacesListViewContextMenu, "mPlacesListViewContextMenu");
      this.mPlacesListViewContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mPlacesListContextMenu_Opening);
      // 
      // mRemoveItem
      // 
      this.mRemoveItem.Name = "mRemoveItem";
      resources.ApplyResources(this.mRemoveItem, "mRemoveItem");
      this.mRemoveItem.Click += new System.EventHandler(this.mRemoveItem_Click);
      // 
      // mAddCurrentFolderItem
      // 
      this.mAddCurrentFolderItem.Name = "mAddCurrentFolderItem";
      resources.ApplyResources(this.mAddCurrentFolderItem, "mAddCurrentFolderItem");
      this.mAddCurrentFolderItem.Click += new System.EventHandler(this.mAddCurrentFolderItem_Click);
      // 
      // mAddItem
      // 
      this.mAddItem.Name = "mAddItem";
      resources.ApplyResources(this.mAddItem, "mAddItem");
      this.mAddItem.Click += new System.EventHandler(this.mAddItem_Click);
      // 
      // mPropertiesItem
      // 
      this.mPropertiesItem.Name = "mPropertiesItem";
      resources.ApplyResources(this.mPropertiesItem, "mPropertiesItem");
      this.mPropertiesItem.Click += new System.EventHandler(this.mPropertiesItem_Click);
      // 
      // mRestoreItem
      // 
      this.mRestoreItem.Name = "mRestoreItem";
      resources.ApplyResources(this.mRestoreItem, "mRestoreItem");
      this.mRestoreItem.Click += new System.EventHandler(this.mRestoreItem_Click);
      // 
      // mFolderTreeComboBox
      // 
      resources.ApplyResources(this.mFolderTreeComboBox, "mFolderTreeComboBox");
      this.mFolderTreeComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.mFolderTreeComboBox.DropDownHeight = 600;
      this.mFolderTreeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.mFolderTreeComboBox.EllipsisCharacter = true;
      this.mFolderTreeComboBox.FormattingEnabled = true;
      this.mFolderTreeComboBox.LocationHint = new System.Drawing.Point(-1, -1);
      this.mFolderTreeComboBox.LocationHintX = -1;
      this.mFolderTreeComboBox.LocationHintY = -1;
      this.mFolderTreeComboBox.MarginBottom = 1;
      this.mFolderTreeComboBox.MarginLeft = 2;
      this.mFolderTreeComboBox.MarginRight = 2;
      this.mFolderTreeComboBox.MarginTop = 2;
      this.mFolderTreeComboBox.Name = "mFolderTreeComboBox";
      this.mFolderTreeComboBox.OwnToolTip = true;
      this.mFolderTreeComboBox.SelectedCommonItem = null;
      this.mFolderTreeComboBox.ShowControl = true;
      this.mFolderTreeComboBox.ShowImage = true;
      this.mFolderTreeComboBox.ShowText = true;
      this.mFolderTreeComboBox.SizeHint = new System.Drawing.Size(0, 0);
      this.mFolderTreeComboBox.SizeHintHeight = 0;
      this.mFolderTreeComboBox.SizeHintWidth = 0;
      this.mFolderTreeComboBox.SelectionChangeCommitted += new System.EventHandler(this.FolderTreeComboBox_SelectionChangeCommitted);
      // 
      // mPlacesListView
      // 
      this.mPlacesListView.AllowDrop = true;
      this.mPlacesListView.AllowWindowSelect = false;
      resources.ApplyResources(this.mPlacesListView, "mPlacesListView");
      this.mPlacesListView.BackColor = System.Drawing.Color.White;
      this.mPlacesListView.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
      this.mPlacesListView.BorderWidth = 1;
      this.mPlacesListView.ContextMenuStrip = this.mPlacesListViewContextMenu;
      this.mPlacesListView.DragDataType = null;
      this.mPlacesListView.DrawBorder = true;
      this.mPlacesListView.IconSize = new System.Drawing.Size(36, 36);
      this.mPlacesListView.IgnoreSelectionChanges = false;
      this.mPlacesListView.ItemBoundMargin = new System.Windows.Forms.Padding(5);
      this.mPlacesListView.ItemMarginX = 1;
      this.mPlacesListView.ItemMarginY = 6;
      this.mPlacesListView.LabelEdit = false;
      this.mPlacesListView.LastSelectedIndex = -1;
      this.mPlacesListView.MultiSelect = false;
      this.mPlacesListView.Name = "mPlacesListView";
      this.mPlacesListView.SelectBoundColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(106)))), ((int)(((byte)(197)))));
      this.mPlacesListView.SelectStartDefine = 0.2F;
      this.mPlacesListView.ShowDragThumbnail = false;
      this.mPlacesListView.ShowItemToolTips = true;
      this.mPlacesListView.SkipCtrlMouseWheel = false;
      this.mPlacesListView.StateImageOffset = new System.Drawing.Point(0, 0);
      this.mPlacesListView.SupportRightButtonItemClick = false;
      this.mPlacesListView.VScrollBarOnRight = true;
      // 
      // mFolderTreeList
      // 
      this.mFolderTreeList.CurrentFolder = null;
      this.mFolderTreeList.SelectedIndex = -1;
      this.mFolderTreeList.BindingListChanged += new LANDEFEN.UI.CustomControls.BindingListChangedEventHandler<ShellComboBoxItem>(this.FolderTreeList_BindingListChanged);
      this.mFolderTreeList.SelectedIndexChanged += new System.EventHandler(this.FolderTreeList_SelectedIndexChanged);
      // 
      // mShellPlacesList
      // 
      this.mShellPlacesList.SelectedIndex = -1;
      this.mShellPlacesList.SelectedItem = null;
      this.mShellPlacesList.SelectedIndexChanged += new System.EventHandler(this.Places_SelectedIndexChanged);
      // 
      // mBrowseHistory
      // 
      this.mBrowseHistory.BrowserHistoryChanged += new System.EventHandler<UILib.FileDialog.BrowserHistoryChangedEventArgs>(this.BrowserHistoryChangedHandler);
      // 
      // mLibraryDisplayNameLabel
      // 
      resources.ApplyResources(this.mLibraryDisplayNameLabel, "mLibraryDisplayNameLabel");
      this.mLibraryDisplayNameLabel.Name = "mLibraryDisplayNameLabel";
      // 
      // mLibaryDisplayNameContentLabel
      // 
      resources.ApplyResources(this.mLibaryDisplayNameContentLabel, "mLibaryDisplayNameContentLabel");
      this.mLibaryDisplayNameContentLabel.AutoEllipsis = true;
      this.mLibaryDisplayNameContentLabel.Name = "mLibaryDisplayNameContentLabel";
      // 
      // OpenLibraryDialogImp
      // 
      this.AcceptButton = this.mOkButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.mCancelButton;
      this.Controls.Add(this.mSplitter);
      this.Controls.Add(this.mLibraryDisplayNameLabel);
      this.Controls.Add(this.mFolderTreeComboBox);
      this.Controls.Add(this.mCurrentFolderLabel);
      this.Controls.Add(this.mCancelButton);
      this.Controls.Add(this.mOkButton);
      this.Controls.Add(this.mPlacesListView);
      this.Controls.Add(this.mLibaryDisplayNameContentLabel);
      this.Controls.Add(this.mToolBar);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OpenLibraryDialogImp";
      this.mSplitter.Panel1.ResumeLayout(false);
      this.mSplitter.Panel1.PerformLayout();
      this.mSplitter.Panel2.ResumeLayout(false);
      this.mSplitter.ResumeLayout(false);
      this.mToolBar.ResumeLayout(false);
      this.mToolBar.PerformLayout();
      this.mPlacesListViewContextMenu.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// The order matters: controls must exist before Initialize wires events and binds the places
    /// list, and the label width depends on the final splitter layout.
    /// </summary>
    public OpenLibraryDialogImp()
    {
      this.InitializeComponent();
      this.Initialize();
      SetupLibraryDisplayNameContentLabel();
    }

    #region Properties
    /// <summary>
    /// Returns null when no filter is set; the setter parses the string through AFileNameFilter and
    /// replaces the browser filter.
    /// </summary>
    public string FilterString
    {
      get { return mBrowser.Filter == null ? null : mBrowser.Filter.FilterString; }
      set { mBrowser.Filter = AFileNameFilter.CreateFilterFromString(value); }
    }

    /// <summary>
    /// Converts the current shell ID list to a file-system path through ShellIDList.GetPath.
    /// </summary>
    public string CurrentDirectory
    {
      get { return ShellIDList.GetPath(this.CurrentFolder); }
    }

    /// <summary>
    /// The container holds at most one panel. Assigning a new one disposes the old one, so a caller
    /// must not reuse a replaced panel; null just clears it.
    /// </summary>
    public Control InfoPanel
    {
      get { return (this.mInfoContainer.Controls.Count == 0) ? null : this.mInfoContainer.Controls[0]; }
      set
      {
        mInfoContainer.SuspendLayout();
        if (this.InfoPanel != null)
          this.InfoPanel.Dispose();
        mInfoContainer.Controls.Clear();
        if (value != null)
        {
          value.Dock = DockStyle.Fill;
          mInfoContainer.Controls.Add(value);
        }
        mInfoContainer.ResumeLayout(false);
        mInfoContainer.PerformLayout();
      }
    }

    public string InitialDirectory
    {
      get { return this.mInitialDirectory; }
      set { this.mInitialDirectory = value; }
    }

    /// <summary>
    /// Raises the change only when the value differs, so assigning the same string twice does not
    /// refresh the button states again.
    /// </summary>
    public string SelectedFilename
    {
      get { return this.mSelectedFilename; }
      set { 
        if (mSelectedFilename != value)
        {
          mSelectedFilename = value;
          OnSelectedFileNameChanged(EventArgs.Empty);
        }
      }
    }

    public string HelpTopicID
    {
      get
      {
        return this.mHelpTopicID;
      }
      set
      {
        this.mHelpTopicID = value;
      }
    }
    #endregion

    #region Event
    /// <summary>
    /// Stored in the Events list under a static key rather than in a field.
    /// </summary>
    public event EventHandler SelectedFilenameChanged
    {
      add { Events.AddHandler(msSelectedFileNameChangedObject, value); }
      remove { Events.RemoveHandler(msSelectedFileNameChangedObject, value); }
    }

    /// <summary>
    /// Forwards subscriptions straight to the button's Click event, so handlers run when the button
    /// is clicked.
    /// </summary>
    public event EventHandler OpenLibraryButtonClicked
    {
      add { this.mOpenLibraryButton.Click += value; }
      remove { this.mOpenLibraryButton.Click -= value; }
    }

    /// <summary>
    /// The getter returns null until text has been set. The setter ignores null or empty text, so
    /// an existing tooltip cannot be cleared this way.
    /// </summary>
    public string OpenLibraryButtonToolTipText
    {
      get
      {
        if (mToolTip != null)
          return mToolTip.GetToolTip(this.mOpenLibraryButton);
        return null;
      }
      set
      {
        if (!string.IsNullOrEmpty(value))
        {
          EnsureToolTip();
          mToolTip.SetToolTip(this.mOpenLibraryButton, value);
        }
      }
    }

    public string LibraryDisplayName
    {
      get
      {
        return this.mLibaryDisplayNameContentLabel.Text;
      }
      set
      {
        this.mLibaryDisplayNameContentLabel.Text = value;
      }
    }

    /// <summary>
    /// The setter takes ownership of the assigned list. A folder whose path does not exist shows an
    /// error and keeps the current folder. Virtual folders with no path skip that check. Assigning
    /// an equal folder raises no events.
    /// </summary>
    protected ShellIDList CurrentFolder
    {
      get { return mCurrentFolder; }
      set
      {
        // The path of the requested folder, not of the current one; an empty result means a
        // non-file-system location.
        string oldPath = ShellIDList.GetPath(value);
        if (!string.IsNullOrEmpty(oldPath))
        {
          DirectoryInfo tempDir = new DirectoryInfo(oldPath);
          if (!tempDir.Exists)
          {
            V12MessageBox.Show(string.Format(StringTable.FolderUnaccessibleWarning, oldPath), null, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return;
          }
        }

        ShellIDList requestedFolder = value;
        // Equal folders are skipped so history and browser are not reset by re-selecting the same
        // place.
        if (mCurrentFolder == null || (mCurrentFolder != null && !mCurrentFolder.Equals(requestedFolder)))
        {
          ShellIDListChangingEventArgs eventArgs = new ShellIDListChangingEventArgs(requestedFolder);
          OnCurrentFolderChanging(eventArgs);
          // When a handler refuses the folder, CancelFolderChange walks the current folder up to
          // one that is accepted.
          if (eventArgs.Cancel)
            requestedFolder = CancelFolderChange(mCurrentFolder);
          // Built before the assignment so the args carry the previous folder for the history step
          // in the Changed handler.
          var changedArgs = new ShellIDListChangedEventArgs(mCurrentFolder, eventArgs.Cancel);
          mCurrentFolder = requestedFolder;
          OnCurrentFolderChanged(changedArgs);
          // CancelFolderChange can return the current list itself, so the old list is disposed
          // only when it is not the same object as the new one.
          if (changedArgs.OldShellIDList != null && (object)changedArgs.OldShellIDList != (object)requestedFolder)
            changedArgs.OldShellIDList.Dispose();
        }
      }
    }

    /// <summary>
    /// Handlers may set Cancel to veto a folder; the setter then rolls back instead of switching.
    /// </summary>
    protected event EventHandler<ShellIDListChangingEventArgs> CurrentFolderChanging
    {
      add { this.Events.AddHandler(msCurrentFolderChangingObject, value); }
      remove { this.Events.RemoveHandler(msCurrentFolderChangingObject, value); }
    }

    protected event EventHandler<ShellIDListChangedEventArgs> CurrentFolderChanged
    {
      add { this.Events.AddHandler(msCurrentFolderChangedObject, value); }
      remove { this.Events.RemoveHandler(msCurrentFolderChangedObject, value); }
    }

    /// <summary>
    /// Raised by the setter and again by CancelFolderChange for each candidate folder during
    /// rollback.
    /// </summary>
    protected virtual void OnCurrentFolderChanging(ShellIDListChangingEventArgs args)
    {
      EventHandler<ShellIDListChangingEventArgs> eventHandler = (EventHandler<ShellIDListChangingEventArgs>)this.Events[msCurrentFolderChangingObject];
      if (eventHandler != null)
        eventHandler(this, args);
    }

    protected virtual void OnCurrentFolderChanged(ShellIDListChangedEventArgs args)
    {
      EventHandler<ShellIDListChangedEventArgs> eventHandler = (EventHandler<ShellIDListChangedEventArgs>)this.Events[msCurrentFolderChangedObject];
      if (eventHandler != null)
        eventHandler(this, args);
    }

    /// <summary>
    /// Button states are updated before subscribers run, so handlers see the dialog already
    /// matching the new file name.
    /// </summary>
    protected virtual void OnSelectedFileNameChanged(EventArgs args)
    {
      mOpenLibraryButton.Enabled = (this.SelectedFilename != null);
      mOkButton.Enabled = (this.SelectedFilename != null);

      EventHandler eventHandler = (EventHandler)Events[msSelectedFileNameChangedObject];
      if (eventHandler != null)
        eventHandler(this, args);
    }

    /// <summary>
    /// The help topic is shown only when a topic ID has been set; otherwise only the base behaviour
    /// applies.
    /// </summary>
    protected override void OnHelpButtonClicked(CancelEventArgs e)
    {
      base.OnHelpButtonClicked(e);
      if (!string.IsNullOrEmpty(mHelpTopicID))
      {
        ShowHelpTopic();
      }
    }

    /// <summary>
    /// Marks the request handled when a topic is shown, before passing it on to the base class.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      if (!string.IsNullOrEmpty(mHelpTopicID))
      {
        ShowHelpTopic();
        hevent.Handled = true;
      }

      base.OnHelpRequested(hevent);
    }

    /// <summary>
    /// F5 refreshes the browser view, and the key still goes on to the base dialog key handling.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (keyData == (Keys.F5) && (mBrowser != null))
        mBrowser.RefreshView();

      return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// The start folder is chosen here rather than in the constructor so that InitialDirectory set
    /// after construction takes effect.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (!this.DesignMode)
      {
        this.Icon = App.TopLevelForm.Icon;

      }
      this.InitializeCurrentFolder();
    }

    /// <summary>
    /// If OK closed the dialog, a modified places list is saved without asking; otherwise the user
    /// is asked, and No discards the edits.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      if (mShellPlacesList.Modified)
      {
        DialogResult result = DialogResult.Yes;
        if (DialogResult != DialogResult.OK)
          result = V12MessageBox.Show(StringTable.SavePlaceListWarning, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        if (result == DialogResult.Yes)
          mShellPlacesList.Save();
      }
    }

    #endregion

    #region PrivateMethods
    /// <summary>
    /// The view-mode Tags set here are read back by ChangeViewMode, so every view menu item needs
    /// one.
    /// </summary>
    private void Initialize()
    {
      this.mToolBar.BackColor = this.BackColor;
      this.mToolBar.Anchor = (AnchorStyles.Top | AnchorStyles.Right);

      this.CurrentFolderChanging += this.OpenLibraryDialog_CurrentFolderChanging;
      this.CurrentFolderChanged += this.OpenLibraryDialog_CurrentFolderChanged;

      this.mPlacesListView.DataBind(mShellPlacesList);
      this.mShellPlacesList.InitShellPlacesList(mPlacesListView);

      this.mThumbnailsMenuItem.Tag = FolderViewMode.Thumbnail;
      this.mListMenuItem.Tag = FolderViewMode.List;
      this.mDetailsMenuItem.Tag = FolderViewMode.Details;
    }

    /// <summary>
    /// Sizes the label once and again whenever the splitter moves.
    /// </summary>
    private void SetupLibraryDisplayNameContentLabel()
    {
      SetLibraryDisplayNameContentLabelRightEdge(Decimal.ToInt32(this.mSplitter.SplitterDistance) + this.mSplitter.Left);
      this.mSplitter.SplitterMoved += SplitterMovedHandler;
    }

    private void SplitterMovedHandler(object sender, SplitterEventArgs e)
    {
      SetLibraryDisplayNameContentLabelRightEdge(Decimal.ToInt32(this.mSplitter.SplitterDistance) + this.mSplitter.Left);
    }

    /// <summary>
    /// Clamps the label's right edge between the open-library button and the OK button. Example:
    /// splitter left 10, button right 100 gives min 110; OK left 400 gives max 400; a requested
    /// right of 500 becomes 400, and with the label left at 80 the width is 319.
    /// </summary>
    private void SetLibraryDisplayNameContentLabelRightEdge(int right)
    {
      int minWidth = this.mSplitter.Left + this.mOpenLibraryButton.Right;
      int maxWidth = this.mOkButton.Left;

      if (right < minWidth)
        right = minWidth;
      if (right > maxWidth)
        right = maxWidth;

      var diff = (right - this.mLibaryDisplayNameContentLabel.Left - 1);
      this.mLibaryDisplayNameContentLabel.Width = diff;
    }


    /// <summary>
    /// Uses shared V12ToolTip timing and style so this tooltip matches others in the application.
    /// </summary>
    private void EnsureToolTip()
    {
      if (mToolTip == null)
      {
        mToolTip = new System.Windows.Forms.ToolTip();
        mToolTip.AutoPopDelay = 4000;
        mToolTip.InitialDelay = V12ToolTip.StandardDelay;
        mToolTip.ReshowDelay = 500;

        V12ToolTip.InitializeToolTipStyle(mToolTip);
      }
    }

    /// <summary>
    /// Runs the named help action through the core action manager with the topic ID as its only
    /// argument.
    /// </summary>
    private void ShowHelpTopic()
    {
      Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { this.mHelpTopicID });
    }

    /// <summary>
    /// Falls back to My Documents when the initial directory is unset, missing, or unreadable. It
    /// also falls back when the CurrentFolder setter refused the folder, which is detected by the
    /// folder and its path both differing afterwards, or by no folder being set.
    /// </summary>
    private void InitializeCurrentFolder()
    {
      ShellIDList currentFolder = null;
      if (currentFolder == null && !String.IsNullOrEmpty(this.InitialDirectory))
      {
        //this.InitialDirectory must not be null, empty, or with wild cards. Parameter name: path
        this.CheckDirPath(this.InitialDirectory);
        try
        {
          DirectoryInfo directory = new DirectoryInfo(this.InitialDirectory);
          if (directory.Exists)
            currentFolder = ShellIDList.FromPath(InitialDirectory);
        }
        catch { } //protecting
      }

      if (currentFolder != null)
      {
        try
        {
          string currentPath = ShellIDList.GetPath(currentFolder);
          DirectoryInfo currentDir = new DirectoryInfo(currentPath);
          if (!currentDir.Exists)
            currentFolder = ShellIDList.MyDocuments;
        }
        catch
        {
          currentFolder = ShellIDList.MyDocuments;
        }

        this.CurrentFolder = currentFolder;
        // A refused assignment leaves CurrentFolder unchanged, so it is not the same object and
        // usually has a different path, which triggers the My Documents fallback.
        if ((object)this.CurrentFolder != (object)currentFolder && (this.CurrentFolder == null || ShellIDList.GetPath(this.CurrentFolder) != ShellIDList.GetPath(currentFolder)))
          this.CurrentFolder = ShellIDList.MyDocuments;
      }
      else
      {
        this.CurrentFolder = ShellIDList.MyDocuments;
      }
    }

    /// <summary>
    /// Re-raises CurrentFolderChanging for the current folder and, while handlers still cancel,
    /// strips the last ID and asks again. For example, a refused C:\A\B becomes C:\A. The list is
    /// shortened in place and returned as the same object.
    /// </summary>
    private ShellIDList CancelFolderChange(ShellIDList currentFolder)
    {
      //rollback to the first non-canceled folder
      if (currentFolder == null)
        return null;
      ShellIDList rolledFolder = currentFolder;
      ShellIDListChangingEventArgs eventArgs = new ShellIDListChangingEventArgs(rolledFolder);
      this.OnCurrentFolderChanging(eventArgs);
      while (eventArgs.Cancel && rolledFolder.RemoveLastID())
      {
        eventArgs.Cancel = false;
        this.OnCurrentFolderChanging(eventArgs);
      }
      return rolledFolder;
    }

    /// <summary>
    /// Throws for null or empty input or for characters in Path.GetInvalidPathChars.
    /// </summary>
    private void CheckDirPath(string dir)
    {
      ThrowHelper.CheckStringNullOrEmpty(dir, "dir");

      if (dir.IndexOfAny(Path.GetInvalidPathChars()) > -1)
      {
        throw new ArgumentException(string.Format("{0}, path is not valid", dir));
      }
    }
    #endregion

    #region EventHandlers
    /// <summary>
    /// The browser receives its own clone. Any exception cancels the change so the setter rolls
    /// back.
    /// </summary>
    private void OpenLibraryDialog_CurrentFolderChanging(object sender, ShellIDListChangingEventArgs e)
    {
      try
      {
        mBrowser.CurrentFolder = (ShellIDList)e.NewShellIDList.Clone();
      }
      catch (Exception)
      {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Disables the buttons first and then re-enables them from the new folder. Up is off at the
    /// root, New Folder is off in the history place, and the old folder is added to history only
    /// when the change was not a rollback.
    /// </summary>
    private void OpenLibraryDialog_CurrentFolderChanged(object sender, ShellIDListChangedEventArgs e)
    {
      this.mUp.Enabled = false;
      this.mDelete.Enabled = false;
      this.mOpenLibraryButton.Enabled = false;
      this.mOkButton.Enabled = false;

      if (this.CurrentFolder != null)
      {
        this.mUp.Enabled = !this.CurrentFolder.IsRoot;

        //If the folder of CurrentFolder supports CanNewFolder and the CurrentFolder isn't history, can create new folder..
        this.mNewFolder.Enabled = mBrowser.CanNewFolder() && !CurrentFolder.Equals(mShellPlacesList.History);

        mFolderTreeList.CurrentFolder = (ShellIDList)this.CurrentFolder.Clone();

        this.mShellPlacesList.SelectPlace(this.CurrentFolder);

        if (!e.Cancelled && e.OldShellIDList != null && !e.OldShellIDList.Equals(CurrentFolder))
          mBrowseHistory.AddHistory(new OpenLibraryDialogImpBrowseHistoryEntry(this, e.OldShellIDList));
      }
    }

    /// <summary>
    /// The browser reports a selection as a parent folder plus a child item, so one chosen item
    /// gives two lists; all returned lists are disposed in the finally block.
    /// </summary>
    private void DefaultCommandHandler(object sender, FileBrowserDefaultCommandEventArgs args)
    {
      ShellIDList[] shellIDs = mBrowser.SelectedItems;
      try
      {
        //There are more than one ShellIDList, because it might be composed of multi ShellIDs by "Combine" method.
        if (shellIDs.Length < 2)
          return;

        if (shellIDs.Length == 2)
          SingleSelectionDefaultCommand(shellIDs[0], shellIDs[1]);
        else
          throw new InvalidOperationException(" this should not happen, because OpenLibrary Dialog doesn't support multi file selection");
      }
      finally
      {
        for (int i = 0; i < shellIDs.Length; i++)
          shellIDs[i].Dispose();
      }
    }

    /// <summary>
    /// Combines parent and child and resolves a shortcut when possible. A folder is navigated to
    /// with a clone, because the setter takes ownership; a file sets SelectedFilename and presses
    /// OK. Items with no matching attributes are ignored.
    /// </summary>
    private void SingleSelectionDefaultCommand(ShellIDList idFolder, ShellIDList idItem)
    {
      const SFGAOF query = SFGAOF.SFGAO_LINK | SFGAOF.SFGAO_FOLDER | SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_FILESYSTEM;
      var id = idFolder.Combine(idItem);
      var attrs = ShellIDList.GetAttributes(id, query);
      if (attrs != SFGAOF.NONE)
      {
        if (ShellIDList.IsLink(attrs))
        {
          ShellIDList linkResolved = ShellIDList.ResolveLink(this, id);
          if (linkResolved != null)
          {
            attrs = ShellIDList.GetAttributes(linkResolved, query);
            id.Dispose();
            id = linkResolved;
          }
        }

        if (ShellIDList.IsFolder(attrs))
        {
          this.CurrentFolder = (ShellIDList)id.Clone();
        }
        else
        {
          this.SelectedFilename = ShellIDList.GetPath(id);
          this.mOkButton.PerformClick();
        }
      }
      id.Dispose();
    }

    /// <summary>
    /// Only rename and selection-change notifications are handled; a rename re-reads the selection
    /// because the selected path may have changed.
    /// </summary>
    private void BrowserStateChangedHandler(object sender, FileBrowserStateChangedEventArgs args)
    {
      switch (args.Changes)
      {
        case CDBOSC.CDBOSC_RENAME:
          OnRename();
          break;
        case CDBOSC.CDBOSC_SELCHANGE:
          this.OnBrowserSelectionChanged();
          break;
      }
    }

    private void OnRename()
    {
      this.OnBrowserSelectionChanged();
    }

    /// <summary>
    /// Delete is enabled only when an item is selected, which is the two-entry parent plus child
    /// form. The file name is set only for file-system files, including shortcut targets, and is
    /// cleared otherwise.
    /// </summary>
    private void OnBrowserSelectionChanged()
    {
      ShellIDList[] selected = mBrowser.SelectedItems;
      mDelete.Enabled = selected != null && selected.Length >= 2;
      if (!mDelete.Enabled)
        SelectedFilename = null;

      if (selected != null && selected.Length == 2)
      {
        using (var parentFolder = new ShellFolder(selected[0]))
        {
          var childID = selected[1];
          const SFGAOF queryFlags = SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_LINK;
          SFGAOF attrs = parentFolder.GetAttributesOf(childID, queryFlags);
          var idList = selected[0].Combine(selected[1]);
          try
          {
            if (ShellIDList.IsLink(attrs))
            {
              ShellIDList temp = idList; //ResolveLink will dispose idList
              idList = ShellIDList.ResolveLink(this, temp);
              attrs = ShellIDList.GetAttributes(idList, queryFlags);
            }
            if (ShellIDList.IsFile(attrs))
            {
              this.SelectedFilename = ShellIDList.GetPath(idList);
            }
            else
            {
              SelectedFilename = null;
            }
          }
          finally
          {
            if (idList != null)
              idList.Dispose();
          }
        }

        // The selected lists are disposed only in the two-entry case.
        for (int i = 0; i < selected.Length; i++)
        {
          ShellIDList id = selected[i];
          id.Dispose();
        }
      }
    }

    /// <summary>
    /// Compares before cloning so choosing the current folder again raises no change events.
    /// </summary>
    private void FolderTreeComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (this.mFolderTreeComboBox.SelectedIndex > -1)
      {
          ShellIDList tempID = ((ShellComboBoxItem)this.mFolderTreeComboBox.SelectedCommonItem).IDList;
        if (!tempID.Equals(this.CurrentFolder))
        {
          this.CurrentFolder = (ShellIDList)tempID.Clone();
        }
      }
    }

    /// <summary>
    /// Keeps the combo box index in step with the folder tree list.
    /// </summary>
    private void FolderTreeList_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.mFolderTreeComboBox.SelectedIndex = this.mFolderTreeList.SelectedIndex;
    }

    /// <summary>
    /// Rebuilds the combo box items from the folder tree list, disposing the old items first. The
    /// drop-down shows at least one row even when the list is empty.
    /// </summary>
    private void FolderTreeList_BindingListChanged(object sender, BindingListChangedEventArgs<ShellComboBoxItem> args)
    {
      foreach (ShellComboBoxItem item in this.mFolderTreeComboBox.CommonItems)
        item.Dispose();
      this.mFolderTreeComboBox.CommonItems.Clear();
      this.mFolderTreeComboBox.MaxDropDownItems = (this.mFolderTreeList.Count == 0) ? 1 : this.mFolderTreeList.Count;
      foreach (ShellComboBoxItem item in this.mFolderTreeList)
      {
        this.mFolderTreeComboBox.CommonItems.Add(item);
      }
    }

    /// <summary>
    /// Checks the item matching the browser's current mode; any other mode leaves none checked.
    /// </summary>
    private void ViewsDropdownMenu_DropDownOpening(object sender, EventArgs e)
    {
      this.mThumbnailsMenuItem.Checked = false;
      this.mListMenuItem.Checked = false;
      this.mDetailsMenuItem.Checked = false;

      FolderViewMode viewMode = this.mBrowser.ViewMode;
      switch (viewMode)
      {
        case FolderViewMode.Thumbnail:
          this.mThumbnailsMenuItem.Checked = true;
          break;
        case FolderViewMode.List:
          this.mListMenuItem.Checked = true;
          break;
        case FolderViewMode.Details:
          this.mDetailsMenuItem.Checked = true;
          break;
      }
    }

    private void ChangeViewMode(object sender, EventArgs e)
    {
      ToolStripMenuItem item = (ToolStripMenuItem)sender;
      FolderViewMode viewMode = (FolderViewMode)item.Tag;
      this.mBrowser.ViewMode = viewMode;
    }
    
    /// <summary>
    /// The history entry navigates by assigning CurrentFolder, which then runs the normal change
    /// events.
    /// </summary>
    private void GoBack(object sender, EventArgs args)
    {
      mBrowseHistory.GoBack();
    }

    private void BrowserHistoryChangedHandler(object sender, BrowserHistoryChangedEventArgs args)
    {
      mBackButton.Enabled = !mBrowseHistory.IsEmpty;
    }

    private void Browser_KeyDown(object sender, KeyEventArgs e)
    {
      this.GoUp(this, EventArgs.Empty);
    }

    /// <summary>
    /// Does nothing when Up is disabled, as it is at the root. The parent comes from the folder
    /// tree list.
    /// </summary>
    private void GoUp(object sender, EventArgs args)
    {
      if (this.mUp.Enabled)
      {
        ShellIDList parent = mFolderTreeList.GetParent(this.CurrentFolder);
        if (parent != null)
          this.CurrentFolder = parent;
      }
    }

    private void Delete(object sender, EventArgs args)
    {
      if (mDelete.Enabled)
        mBrowser.Delete();
    }

    private void NewFolder(object sender, EventArgs args)
    {
      if (mNewFolder.Enabled)
        mBrowser.NewFolder();
    }

    /// <summary>
    /// Hit-tests the cursor to find the place under it and stores it in the menu Tag for the click
    /// handlers; the Tag is null over empty space.
    /// </summary>
    private void mPlacesListContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      Point cursorLocation = this.mPlacesListView.PointToClient(Cursor.Position);
      CustomControls.CommonListView.CommonListViewHitTestInfo info = mPlacesListView.ActiveViewMode.CommonListViewUI.HitTest(cursorLocation);
      PlaceItem item = (PlaceItem)info.Item;
      this.mPlacesListViewContextMenu.Tag = item;

      this.mRemoveItem.Enabled = (item != null);
      this.mPropertiesItem.Enabled = (item != null && !item.IsStandardItem);
      // Adding is offered only when the current folder is not already a place.
      this.mAddCurrentFolderItem.Enabled = (this.mShellPlacesList.FindIndex(this.CurrentFolder) == -1);
    }

    private void Places_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.mShellPlacesList.SelectedIndex >= 0)
      {
        ShellIDList idList = this.mShellPlacesList.SelectedItem.ItemPath;
        this.CurrentFolder = (ShellIDList)idList.Clone();
      }
    }

    private void mRemoveItem_Click(object sender, EventArgs e)
    {
      PlaceItem item = (PlaceItem)mPlacesListViewContextMenu.Tag;
      if (item != null)
      {
        DialogResult confirmDialog = V12MessageBox.Show(string.Format(StringTable.RemovePlacesWarning, item.ItemName), null, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        if (confirmDialog == DialogResult.Yes)
          mShellPlacesList.Remove(item);
      }
    }

    private void mAddCurrentFolderItem_Click(object sender, EventArgs e)
    {
      PlaceItem item = (PlaceItem)mPlacesListViewContextMenu.Tag;
      AddCurrentPlace(item);
    }

    /// <summary>
    /// Inserts the new place before the right-clicked item, or appends it when there is none or it
    /// is no longer in the view.
    /// </summary>
    private void AddCurrentPlace(PlaceItem rightClickItem)
    {
      ShellIDList folder = (ShellIDList)CurrentFolder.Clone();
      PlaceItem item = new PlaceItem(folder, mPlacesListView);

      //Added into the PlaceItemCollection
      if (rightClickItem != null)
      {
        int index = mPlacesListView.Items.IndexOf(rightClickItem);
        if (index > -1)
          mShellPlacesList.Insert(index, item);
        else
          mShellPlacesList.Add(item);
      }
      else
      {
        mShellPlacesList.Add(item);
      }
    }

    /// <summary>
    /// Skips adding when the chosen path is already in the places list, and otherwise places it the
    /// same way as AddCurrentPlace.
    /// </summary>
    private void mAddItem_Click(object sender, EventArgs e)
    {
      AddPlacesItemDialog dialog = new AddPlacesItemDialog();
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        ShellIDList id = ShellIDList.FromPath(dialog.PlacePath);
        PlaceItem item = new PlaceItem(dialog.PlaceName, id, mPlacesListView);

        //Maybe the place list have deleted the item, but the place history haven't remove it.
        if (mShellPlacesList.FindIndex(id) == -1)
        {
          // add into the user created places group
          PlaceItem rightClickItem = (PlaceItem)mPlacesListViewContextMenu.Tag;
          if (rightClickItem != null)
          {
            int index = mPlacesListView.Items.IndexOf(rightClickItem);
            if (index > -1)
              mShellPlacesList.Insert(index, item);
            else
              mShellPlacesList.Add(item);
          }
          else
          {
            mShellPlacesList.Add(item);
          }
        }
      }
    }

    /// <summary>
    /// Edits the name and path in place, then reassigns the list slot and invalidates the view so
    /// the new appearance is drawn.
    /// </summary>
    private void mPropertiesItem_Click(object sender, EventArgs e)
    {
      PlaceItem item = (PlaceItem)mPlacesListViewContextMenu.Tag;
      if (item != null)
      {
        AddPlacesItemDialog dialog = new AddPlacesItemDialog(item.ItemName, ShellIDList.GetFullName(item.ItemPath));
        if (dialog.ShowDialog() == DialogResult.OK)
        {
          // update name and path
          item.ItemName = dialog.PlaceName;
          item.ItemPath = ShellIDList.FromPath(dialog.PlacePath);

          // update the apparence
          int index = mShellPlacesList.IndexOf(item);
          if (index > 0)
            mShellPlacesList[index] = item;
          this.mPlacesListView.Invalidate();
        }
      }
    }

    /// <summary>
    /// Drops all user places and repopulates the list with the standard folders.
    /// </summary>
    private void mRestoreItem_Click(object sender, EventArgs e)
    {
      mShellPlacesList.Clear();
      mShellPlacesList.AddStandardFolders(this.mPlacesListView);
    }

    /// <summary>
    /// Disables the menu item when the current folder is already in the places list.
    /// </summary>
    private void ToolsDropdownMenu_DropDownOpening(object sender, EventArgs e)
    {
      this.mAddToPlacesMenuItem.Enabled = (mShellPlacesList.FindIndex(this.CurrentFolder) == -1);
    }

    private void mAddToPlacesMenuItem_Click(object sender, EventArgs e)
    {
      AddCurrentPlace(null);
    }

    /// <summary>
    /// Creates a shortcut to the current folder in the user's Favorites folder.
    /// </summary>
    private void mAddToFavoritesMenuItem_Click(object sender, EventArgs e)
    {
      string favoritesPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
      ShortcutHelper.CreateLink(this.CurrentFolder, favoritesPath);
    }
    #endregion

    #region Nested Classes

    /// <summary>
    /// Back history entry that keeps its own clone of a folder so it survives the setter disposing
    /// the original. GoBack assigns the stored list itself rather than a copy.
    /// </summary>
    private class OpenLibraryDialogImpBrowseHistoryEntry : AHistoryEntry, IDisposable
    {
      private OpenLibraryDialogImp mDialog;
      private ShellIDList mIdList;

      public OpenLibraryDialogImpBrowseHistoryEntry(OpenLibraryDialogImp dialog, ShellIDList idList)
      {
        ThrowHelper.CheckArgumentNull(dialog, "dialog");
        ThrowHelper.CheckArgumentNull(idList, "idList");

        mDialog = dialog;
        mIdList = (ShellIDList)idList.Clone();
      }

      public override void GoBack()
      {
        mDialog.CurrentFolder = mIdList;
      }

      void IDisposable.Dispose()
      {
        if (mIdList != null)
        {
          mIdList.Dispose();
          mIdList = null;
        }
      }
    }

    #endregion
  }
}
