/*
 * Lets the user pick a plot style table file and a default stroke style for the imported document,
 * and keeps both choices in step with the shared wizard context. On Init the page fills two combo
 * boxes: table files from a remembered directory or one found in the registry, and simple stroke
 * styles from the context's document. Each commit handler works out the chosen value, refreshes
 * the summary panel and writes the value into the context. ContextValueChanged pulls outside
 * changes back into the page, and a flag stops the page from reacting to its own writes. Two
 * dictionaries map table file paths to combo positions and back, and they must stay aligned with
 * the combo's items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using static LANDEFEN.CoreApi.Core;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.UILib.FileDialog;
using LANDEFEN.UI.UILib.OpenImportDialog;
using Microsoft.Win32;
using TraversalAction = LANDEFEN.CoreApi.SceneGraph.TraversalAction;
using OpenFileDialog = LANDEFEN.UI.UILib.FileDialog.OpenFileDialog;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
    /// <summary>
    /// This page contains plot style assignments for the imported document.
    /// </summary>
    public class StyleAssignmentsPage : APanelWizardStep
    {
        /// <summary>
        /// Key under which DefaultsManager stores the directory of the last browsed table file.
        /// GetDefaultCTBDirectory reads it and it is written after each confirmed browse.
        /// </summary>
        private const string kCTBDefaultDirectory = "DefaultCTBFileDirectory";
        private DWGImportWizardContext mContext;
        /// <summary>
        /// Maps a full table file path, or a "name (missing)" label, to its position in the plot
        /// style combo.
        /// </summary>
        private Dictionary<string, int> mCTBFileDic;
        /// <summary>
        /// Reverse map from combo position to full path. Position 0 (None) and missing-file entries
        /// map to null. Every combo item except the Browse item has an entry, so Count equals the
        /// Browse item's current position.
        /// </summary>
        private Dictionary<int, string> mCTBIndexDic;
        /// <summary>
        /// Keyed by style name so the committed combo text can be turned back into the style
        /// object. Add throws if two styles share a name.
        /// </summary>
        private Dictionary<string, IAppearanceStyle> mDefaultStrokeDic;
        /// <summary>
        /// Full path of the chosen table; null when None or a missing-file entry is selected.
        /// </summary>
        private string mPlotStyleFileName;
        private IAppearanceStyle mDefaultStroke;
        /// <summary>
        /// Sentinel item kept last in the plot style combo. Committing it opens a file dialog
        /// instead of choosing a table.
        /// </summary>
        private CommonComboBoxItem mBrowseSeletctionItem = new CommonComboBoxItem(StringTable.BrowseSelection);
        private SummaryPanel mSummaryPanel;
        private SimpleTextEntry mPlotStyleSummaryEntry;
        private SimpleTextEntry mStrokeSummaryEntry;
        /// <summary>
        /// Set while this page writes into the context, so ContextValueChanged ignores the
        /// notifications those writes cause.
        /// </summary>
        private bool mIgnoreChanged;
        private IContainer components;
        private Label mPlotStyleTableLabel;
        private CommonComboBox mPlotStyleTableComboBox;
        private Label mSeparatorLabel;
        private Label mStrokeTypeDescriptionLabel;
        private Label mStrokeTypeLabel;
        private CommonComboBox mStrokeTypeComboBox;
        private Label mTotalDescriptionLabel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StyleAssignmentsPage()
        {
            components = new Container();
            InitializeComponent();
            mSummaryPanel = new SummaryPanel();
            // Added to components so it is disposed together with them in Dispose.
            components.Add(mSummaryPanel);

            mCTBIndexDic = new Dictionary<int, string>();
            mCTBFileDic = new Dictionary<string, int>();
            mDefaultStrokeDic = new Dictionary<string, IAppearanceStyle>();

            // Only user commits are wired here. After every programmatic selection change the code
            // calls these handlers directly to push the result.
            WireEvent();

            Tooltip = new TipInfo(StringTable.StyleAssignmentsTooltipTitle, StringTable.StyleAssignmentsTooltipText, StringTable.StyleAssignmentsTooltipDetails);
            MoreInfoURLLink = "DWGImportWizardStyleAssignments";
        }

        /// <summary>
        /// Returns a panel with a summary of options choosed in this page.
        /// </summary>
        public override Control SummaryPanel
        {
            get { return mSummaryPanel; }
        }

        /// <summary>
        /// Initializes page.
        /// </summary>
        /// <param name="model">The data model to connect to.</param>
        public override void Init(IWizardModel model)
        {
            base.Init(model);
            // The cast throws if the model carries a different context type.
            mContext = (DWGImportWizardContext)model.Context;

            // Removed again in Dispose.
            mContext.ValueChanged += ContextValueChanged;

            // Runs after mContext is set, because every fill step reads from it.
            Init();
        }

        private PlotStyleType PlotStyleType => mContext.MultiLayoutDoc.PlotStyleType;

        private void Init()
        {
            // Summary entries must exist before the fills, since the commit handlers they trigger
            // write into them.
            AddSummaryEntries();
            FillDefaultStrokes();
            FillPlotStyleTable();
        }

        /// <summary>
        /// Reapplies the context's current stroke name and the selected layout's sheet, then
        /// commits both. SelectedLayout must be non-null here.
        /// </summary>
        private void Reset()
        {
            SetDefaultStroke();
            StrokeTypeComboBoxSelectionChangeCommitted(this, EventArgs.Empty);

            SelectPlotStyle(mContext.SelectedLayout.StyleSheet);
            PlotStyleTableComboBoxSelectionChangeCommitted(this, EventArgs.Empty);
        }

        private void WireEvent()
        {
            mPlotStyleTableComboBox.SelectionChangeCommitted += PlotStyleTableComboBoxSelectionChangeCommitted;
            mStrokeTypeComboBox.SelectionChangeCommitted += StrokeTypeComboBoxSelectionChangeCommitted;
        }

        /// <summary>
        /// Distinct sheet names across all layouts in first-seen order; a null name is kept once
        /// like any other.
        /// </summary>
        private string[] GetInUsePlotStyleTables()
        {
            List<string> styleSheets = new List<string>();

            foreach (ILayoutInfo layout in mContext.MultiLayoutDoc.Layouts)
            {
                if (!styleSheets.Contains(layout.StyleSheet))
                {
                    styleSheets.Add(layout.StyleSheet);
                }
            }

            return styleSheets.ToArray();
        }

        /// <summary>
        /// Builds the list as None at position 0 with a null path, then files from the default
        /// directory, then Browse last. Each in-use sheet is then selected, which inserts an entry
        /// for it if needed. The selected layout's sheet is applied last, so it wins. Example:
        /// layouts using "a.ctb" and "b.ctb", neither found, end with two "(missing)" entries
        /// before Browse.
        /// </summary>
        private void FillPlotStyleTable()
        {
            AddNoneSelection(mPlotStyleTableComboBox);
            mCTBIndexDic.Add(0, null);

            if (GetDefaultCTBDirectory() == null)
            {
                mPlotStyleTableComboBox.SelectedIndex = 0;
            }
            else
            {
                AddPlotStyleFiles(GetDefaultCTBDirectory(), PlotStyleType);
            }
            mPlotStyleTableComboBox.CommonItems.Add(mBrowseSeletctionItem);

            string[] styleSheetsUsed = GetInUsePlotStyleTables();
            foreach (string styleSheet in styleSheetsUsed)
            {
                SelectPlotStyle(styleSheet);
            }

            if (mContext.SelectedLayout != null)
            {
                SelectPlotStyle(mContext.SelectedLayout.StyleSheet);
            }

            // Pushes the final choice into the context.
            PlotStyleTableComboBoxSelectionChangeCommitted(this, new EventArgs());
        }

        /// <summary>
        /// A saved directory takes precedence over the registry lookup. Null is returned unless the
        /// path exists, so callers neither list nor open a dialog in a missing folder.
        /// </summary>
        private string GetDefaultCTBDirectory()
        {
            string path = null;

            if (DefaultsManager.HasDefault(kCTBDefaultDirectory, typeof(string)))
            {
                path = (string)DefaultsManager.GetDefault(kCTBDefaultDirectory, typeof(string));
            }
            else
            {
                path = GetPlotStyleSheetDir();
            }

            if (path != null && Directory.Exists(path))
            {
                return path;
            }

            return null;
        }

        /// <summary>
        /// Finds the root key, then its highest version subkey, then searches it for the directory
        /// value. Any registry exception yields null.
        /// </summary>
        private string GetPlotStyleSheetDir()
        {
            try
            {
                RegistryKey acadRootKey = OpenACADRootKey();
                if (acadRootKey == null)
                {
                    return null;
                }
                RegistryKey versionKey = GetLatestVersionSubKey(acadRootKey);
                if (versionKey == null)
                {
                    return null;
                }
                return FindPlotStyleSheetDir(versionKey);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Picks the "R"-prefixed subkey with the largest number after the prefix. Example: "R23.1"
        /// and "R24.0" give 24.0. The invariant culture makes "." the decimal point in any locale.
        /// Names that fail to parse, and versions of 0 or less, are skipped.
        /// </summary>
        private static RegistryKey GetLatestVersionSubKey(RegistryKey acadRootKey)
        {
            string versionKeyString = null;
            float maxVersion = 0;
            foreach (string subKey in acadRootKey.GetSubKeyNames())
            {
                if (IsVersionSubKey(subKey))
                {
                    string versionString = subKey.Substring(1).Trim();
                    float version;
                    if (InvariantTryParse(versionString, out version) && version > maxVersion)
                    {
                        maxVersion = version;
                        versionKeyString = subKey;
                    }
                }
            }
            if (versionKeyString != null)
            {
                return acadRootKey.OpenSubKey(versionKeyString);
            }
            return null;
        }

        private static bool IsVersionSubKey(string subKey)
        {
            return subKey.StartsWith("R");
        }

        private static bool InvariantTryParse(string versionString, out float version)
        {
            return Single.TryParse(versionString, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out version);
        }

        private static RegistryKey OpenACADRootKey()
        {
            // Opened under the current user; null when the key is absent.
            return Registry.CurrentUser.OpenSubKey("Software\\Autodesk\\AutoCAD");
        }

        /// <summary>
        /// Depth-first search for a value named PrinterStyleSheetDir, returning the first one
        /// found. A non-string value makes the cast throw, and the catch turns that into null.
        /// </summary>
        private string FindPlotStyleSheetDir(RegistryKey registryKey)
        {
            try
            {
                string directoryName = null;
                directoryName = (string)registryKey.GetValue("PrinterStyleSheetDir", null);
                if (directoryName != null)
                {
                    return directoryName;
                }
                RegistryKey subRegistryKey;
                foreach (string subKeyName in registryKey.GetSubKeyNames())
                {
                    subRegistryKey = registryKey.OpenSubKey(subKeyName);
                    if (subRegistryKey != null)
                    {
                        directoryName = FindPlotStyleSheetDir(subRegistryKey);
                        if (directoryName != null)
                        {
                            break;
                        }
                    }
                }
                return directoryName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists files whose extension matches the document's plot style type, compared
        /// case-insensitively. Any other type adds nothing. An IO exception stops the listing and
        /// keeps whatever was added so far.
        /// </summary>
        private void AddPlotStyleFiles(string path, PlotStyleType plotStyleType)
        {
            string extension = null;
            switch (plotStyleType)
            {
                case PlotStyleType.ColorDependent:
                    extension = ".ctb";
                    break;
                case PlotStyleType.Named:
                    extension = ".stb";
                    break;
                default:
                    return;
            }

            try
            {
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    if (Path.GetExtension(file).ToLower() == extension)
                    {
                        string name = Path.GetFileName(file);
                        var item = new CommonComboBoxItem(name);
                        mPlotStyleTableComboBox.Items.Add(item);

                        // Positions are read after adding, so both maps record the item's real
                        // index.
                        mCTBFileDic.Add(file, mPlotStyleTableComboBox.Items.IndexOf(item));
                        mCTBIndexDic.Add(mPlotStyleTableComboBox.Items.IndexOf(item), file);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resolves a sheet name to a combo entry. An empty or null name selects None. Otherwise
        /// the method tries a .ctb file with that exact name in the registry directory, adding it
        /// if new, then entries already listed. Failing both, it selects a "(missing)" entry with a
        /// null path. Any exception falls back to None.
        /// </summary>
        private void SelectPlotStyle(string styleSheet)
        {
            if (styleSheet == null || styleSheet == string.Empty)
            {
                mPlotStyleTableComboBox.SelectedIndex = 0;
                mPlotStyleFileName = null;
                return;
            }

            try
            {
                if (GetPlotStyleSheetDir() != null && Directory.Exists(GetPlotStyleSheetDir()))
                {
                    string[] files = Directory.GetFiles(GetPlotStyleSheetDir());
                    foreach (string path in files)
                    {
                        // Extension is taken after the last dot and lowercased, so "X.CTB"
                        // matches.
                        if (path.Substring(path.LastIndexOf(".") + 1).ToLower() == "ctb")
                        {
                            string name = Path.GetFileName(path);
                            if (name == styleSheet)
                            {
                                if (!mCTBFileDic.ContainsKey(path))
                                {
                                    var item = new CommonComboBoxItem(name);
                                    // Inserted just before Browse, so its index equals
                                    // mCTBIndexDic.Count, the value recorded next.
                                    mPlotStyleTableComboBox.Items.Insert(mPlotStyleTableComboBox.Items.Count - 1, item);

                                    mCTBFileDic.Add(path, mCTBIndexDic.Count);
                                    mCTBIndexDic.Add(mCTBIndexDic.Count, path);
                                }

                                mPlotStyleTableComboBox.SelectedIndex = mCTBFileDic[path];
                                mPlotStyleFileName = mCTBIndexDic[mPlotStyleTableComboBox.SelectedIndex];
                                return;
                            }
                        }
                    }
                }

                foreach (string path in mCTBFileDic.Keys)
                {
                    if (styleSheet == Path.GetFileName(path))
                    {
                        mPlotStyleTableComboBox.SelectedIndex = mCTBFileDic[path];
                        mPlotStyleFileName = mCTBIndexDic[mPlotStyleTableComboBox.SelectedIndex];
                        return;
                    }
                }

                {
                    // The label is stored as a key in mCTBFileDic, so asking for the same sheet
                    // again reuses the entry. Its position maps to null, so no path reaches the
                    // context.
                    string styleSheetMissing = styleSheet + " (" + StringTable.FileMissingString + ")";
                    if (!mCTBFileDic.ContainsKey(styleSheetMissing))
                    {
                        var item = new CommonComboBoxItem(styleSheetMissing);
                        mPlotStyleTableComboBox.Items.Insert(mPlotStyleTableComboBox.Items.Count - 1, item);

                        mCTBFileDic.Add(styleSheetMissing, mCTBIndexDic.Count);
                        mCTBIndexDic.Add(mCTBIndexDic.Count, null);
                    }

                    mPlotStyleTableComboBox.SelectedIndex = mCTBFileDic[styleSheetMissing];
                    mPlotStyleFileName = null;
                }
            }
            catch
            {
                mPlotStyleTableComboBox.SelectedIndex = 0;
                mPlotStyleFileName = null;
            }
        }

        /// <summary>
        /// Browse opens a file dialog: on OK the file is added if new and selected, and on cancel
        /// the previous table or None is reselected. In every path the handler then reads the path
        /// for the selected position, refreshes the summary and writes it to the context.
        /// </summary>
        private void PlotStyleTableComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            int index = mPlotStyleTableComboBox.Items.IndexOf(mBrowseSeletctionItem);
            if (index >= 0 && mPlotStyleTableComboBox.SelectedIndex == index)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.RestoreDirectory = true;
                string path = GetDefaultCTBDirectory();
                if (path != null)
                {
                    dlg.InitialDirectory = path;
                }

                string filter = null;
                switch (PlotStyleType)
                {
                    case PlotStyleType.ColorDependent:
                        filter = StringTable.CTBFileFilter + " (*.ctb)|*.ctb";
                        break;
                    case PlotStyleType.Named:
                        filter = StringTable.STBFileFilter + " (*.stb)|*.stb";
                        break;
                    default:
                        return;
                }
                dlg.Filter = filter;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string filePath = dlg.FileName;

                    string directory = Path.GetDirectoryName(filePath);
                    // Remembered so the next dialog and the next fill of this list start in this
                    // folder.
                    DefaultsManager.SetDefault(kCTBDefaultDirectory, typeof(string), directory);
                    if (!mCTBFileDic.ContainsKey(filePath))
                    {
                        string fileName = Path.GetFileName(filePath);
                        var item = new CommonComboBoxItem(fileName);
                        mPlotStyleTableComboBox.Items.Insert(mPlotStyleTableComboBox.Items.Count - 1, item);

                        mCTBFileDic.Add(filePath, mCTBIndexDic.Count);
                        mCTBIndexDic.Add(mCTBIndexDic.Count, filePath);
                    }
                    mPlotStyleTableComboBox.SelectedIndex = mCTBFileDic[filePath];
                }
                else
                {
                    if (mPlotStyleFileName != null)
                    {
                        // mPlotStyleFileName is a full path, which is the key form mCTBFileDic
                        // uses for listed files.
                        mPlotStyleTableComboBox.SelectedIndex = mCTBFileDic[mPlotStyleFileName];
                    }
                    else
                    {
                        mPlotStyleTableComboBox.SelectedIndex = 0;
                    }
                }
            }

            // Position 0 and missing-file entries give null here.
            mPlotStyleFileName = mCTBIndexDic[mPlotStyleTableComboBox.SelectedIndex];
            UpdateSummaryPanel();

            // Brackets the context write so the change notification it raises is ignored.
            mIgnoreChanged = true;
            mContext.PlotStyleFileName = mPlotStyleFileName;
            mIgnoreChanged = false;
        }

        /// <summary>
        /// Both collections are cleared before refilling, so calling this again starts from an
        /// empty list. None is added first, at position 0, then the filtered styles are added in
        /// name order. The default is then selected and committed.
        /// </summary>
        private void FillDefaultStrokes()
        {
            mStrokeTypeComboBox.Items.Clear();
            mDefaultStrokeDic.Clear();

            AddNoneSelection(mStrokeTypeComboBox);

            List<IAppearanceStyle> styles = GetFilteredStrokeElements(mContext.Document);
            foreach (IAppearanceStyle style in styles)
            {
                mStrokeTypeComboBox.CommonItems.Add(new CommonComboBoxItem(style.Name));
                mDefaultStrokeDic.Add(style.Name, style);
            }
            SetDefaultStroke();
            StrokeTypeComboBoxSelectionChangeCommitted(this, new EventArgs());
        }

        /// <summary>
        /// Falls back to None when the context's stroke name matches no style and no item.
        /// </summary>
        private void SetDefaultStroke()
        {
            string strokeName = GetDefaultStrokeName();
            if (StrokeExists(strokeName))
            {
                mStrokeTypeComboBox.SelectedIndex = GetIndexByName(strokeName);
            }
            else
            {
                SelectNoneSelection(mStrokeTypeComboBox);
            }
        }

        private void AddNoneSelection(CommonComboBox comboBox)
        {
            comboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.NoneSelection));
        }

        private void SelectNoneSelection(CommonComboBox comboBox)
        {
            // SelectedIndex 0 is the None entry, which every fill adds first.
            comboBox.SelectedIndex = 0;    // none selection is constant and is always on the top
        }

        private bool StrokeExists(string selectedStyleName)
        {
            // Also true for the None label itself, because GetIndexByName finds it at position 0.
            return mDefaultStrokeDic.ContainsKey(selectedStyleName) || GetIndexByName(selectedStyleName) != -1;
        }

        private string GetDefaultStrokeName()
        {
            // An empty name maps to the None label, which selects position 0.
            string defaultStroke = mContext.DefaultStrokeName;
            if (string.IsNullOrEmpty(defaultStroke))
            {
                defaultStroke = StringTable.NoneSelection;
            }
            return defaultStroke;
        }

        /// <summary>
        /// Searches from the end, so on duplicate texts the highest index wins; -1 when no item
        /// matches.
        /// </summary>
        private int GetIndexByName(string name)
        {
            for (int i = mStrokeTypeComboBox.CommonItems.Count - 1; i >= 0; i--)
            {
                if (mStrokeTypeComboBox.CommonItems[i].Text == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Position 0 means no stroke. Any other position is resolved through its text in
        /// mDefaultStrokeDic. The context receives both the style and its name, with an empty name
        /// for none.
        /// </summary>
        private void StrokeTypeComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (mStrokeTypeComboBox.SelectedIndex == 0)
            {
                mDefaultStroke = null;
            }
            else
            {
                mDefaultStroke = mDefaultStrokeDic[mStrokeTypeComboBox.SelectedCommonItem.Text];
            }
            UpdateSummaryPanel();

            mIgnoreChanged = true;
            mContext.DefaultStroke = mDefaultStroke;
            if (mDefaultStroke is null)
            {
                mContext.DefaultStrokeName = string.Empty;
            }
            else
            {
                mContext.DefaultStrokeName = mDefaultStroke.Name;
            }
            mIgnoreChanged = false;
        }

        /// <summary>
        /// Get all appearance styles from a document consisting of one simple stroke.
        /// The style by default is not returned since it cannot be modified.
        /// </summary>
        /// <param name="doc">The document from which to get the appearance styles.</param>
        /// <returns>A list with all appearance styles in the document consisting of one simple stroke.</returns>
        public static List<IAppearanceStyle> GetFilteredStrokeElements(Document doc)
        {
            if (doc == null)
            {
                return new List<IAppearanceStyle>();
            }

            IAppearanceStyleCollection strokeColl = StyleManager.MakeCollection(doc, AppearanceStyleCollectionIDs.StyleStrokes);
            if (strokeColl == null)
            {
                return new List<IAppearanceStyle>();
            }

            List<IAppearanceStyle> collection = new List<IAppearanceStyle>();
            foreach (IAppearanceStyle style in strokeColl)
            {
                if (IsSimpleStroke(style) && !strokeColl.IsDefaultStyle(style))
                {
                    collection.Add(style);
                }
            }
            SortAscendByName(collection);
            return collection;
        }

        /// <summary>
        /// Counts stroke and fill connections by category, skipping display connections and empty
        /// ones. It returns SkipChildren in every case, so it never descends into a connection's
        /// own children.
        /// </summary>
        private class CountPipelineConnectionsVisitor: AppearanceVisitor
        {
            public int NumStrokes = 0;
            public int NumFills = 0;

            public override TraversalAction PreVisitConnection(IPipelineConnections p, int connection)
            {
                PipelineConnection pipelineConnection = p.Connections[connection];
                if (pipelineConnection.ForDisplay || pipelineConnection.Connection == null)
                {
                    return TraversalAction.SkipChildren;
                }

                if (pipelineConnection.Connection.ClassDesc.Category.ID == StyleManager.StrokesCategory)
                {
                    NumStrokes++;
                }
                else if (pipelineConnection.Connection.ClassDesc.Category.ID == StyleManager.FillsCategory)
                {
                    NumFills++;
                }

                return TraversalAction.SkipChildren;
            }
        }

        /// <summary>
        /// Simple means exactly one stroke connection and no fill. Example: one stroke plus one
        /// fill is rejected.
        /// </summary>
        private static bool IsSimpleStroke(IAppearanceStyle style)
        {
            CountPipelineConnectionsVisitor visitor = new CountPipelineConnectionsVisitor();
            AppearanceTraverserForward.Traverse(style, visitor);
            return visitor.NumStrokes == 1 && visitor.NumFills < 1;
        }

        private static void SortAscendByName(List<IAppearanceStyle> collection)
        {
            // Uses a culture-aware comparison in the current culture, so the order follows the
            // user's locale.
            collection.Sort(delegate (IAppearanceStyle x, IAppearanceStyle y)
            {
                return String.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
            });
        }

        private void AddSummaryEntries()
        {
            // Order matters: the plot style line is first and the stroke line second.
            mPlotStyleSummaryEntry = mSummaryPanel.AddSingleLineText();
            mStrokeSummaryEntry = mSummaryPanel.AddSingleLineText();
        }

        private void UpdateSummaryPanel()
        {
            // During Init the strokes are filled first, and their commit reaches here while the
            // plot style combo has no selection yet. The early return skips that call, and the
            // plot style commit later fills both lines.
            if (mPlotStyleTableComboBox.SelectedItem == null ||
                mStrokeTypeComboBox.SelectedItem == null)
            {
                return;
            }

            mPlotStyleSummaryEntry.Text = String.Format(StringTable.PlotStyleTableString, mPlotStyleTableComboBox.SelectedItem.ToString());
            mStrokeSummaryEntry.Text = String.Format(StringTable.StrokeTypeString, mStrokeTypeComboBox.SelectedItem.ToString());
        }

        /// <summary>
        /// Follows outside changes to the stroke name and the selected layout, then commits them
        /// like user choices. Changes caused by this page's own writes are skipped.
        /// </summary>
        private void ContextValueChanged(object sender, WizardPropertyChangedEventArgs args)
        {
            if (mIgnoreChanged)
            {
                return;
            }

            if (args.PropertyName == "DefaultStrokeName")
            {
                SetDefaultStroke();
                StrokeTypeComboBoxSelectionChangeCommitted(this, EventArgs.Empty);
            }

            if (args.PropertyName == "SelectedLayout" && mContext.SelectedLayout != null)
            {
                SelectPlotStyle(mContext.SelectedLayout.StyleSheet);
                PlotStyleTableComboBoxSelectionChangeCommitted(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                if (mContext != null)
                {
                    // Unhooked so the context's event no longer holds a delegate to this page.
                    mContext.ValueChanged -= ContextValueChanged;
                    mContext = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StyleAssignmentsPage));
            this.mPlotStyleTableLabel = new Label();
            this.mPlotStyleTableComboBox = new CommonComboBox();
            this.mSeparatorLabel = new Label();
            this.mStrokeTypeDescriptionLabel = new Label();
            this.mStrokeTypeLabel = new Label();
            this.mStrokeTypeComboBox = new CommonComboBox();
            this.mTotalDescriptionLabel = new Label();
            this.SuspendLayout();
            // 
            // mDescriptionLabel
            // 
            resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
            this.mDescriptionLabel.Tag = "";
            // 
            // mMoreInfoLinkLabel
            // 
            resources.ApplyResources(this.mMoreInfoLinkLabel, "mMoreInfoLinkLabel");
            // 
            // mPlotStyleTableLabel
            // 
            resources.ApplyResources(this.mPlotStyleTableLabel, "mPlotStyleTableLabel");
            this.mPlotStyleTableLabel.Name = "mPlotStyleTableLabel";
            // 
            // mPlotStyleTableComboBox
            // 
            this.mPlotStyleTableComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.mPlotStyleTableComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mPlotStyleTableComboBox.EllipsisCharacter = true;
            this.mPlotStyleTableComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mPlotStyleTableComboBox, "mPlotStyleTableComboBox");
            this.mPlotStyleTableComboBox.LocationHint = new Point(-1, -1);
            this.mPlotStyleTableComboBox.LocationHintX = -1;
            this.mPlotStyleTableComboBox.LocationHintY = -1;
            this.mPlotStyleTableComboBox.MarginBottom = 1;
            this.mPlotStyleTableComboBox.MarginLeft = 2;
            this.mPlotStyleTableComboBox.MarginRight = 2;
            this.mPlotStyleTableComboBox.MarginTop = 2;
            this.mPlotStyleTableComboBox.Name = "mPlotStyleTableComboBox";
            this.mPlotStyleTableComboBox.OwnToolTip = true;
            this.mPlotStyleTableComboBox.SelectedCommonItem = null;
            this.mPlotStyleTableComboBox.ShowControl = true;
            this.mPlotStyleTableComboBox.ShowImage = true;
            this.mPlotStyleTableComboBox.ShowText = true;
            this.mPlotStyleTableComboBox.SizeHint = new Size(0, 0);
            this.mPlotStyleTableComboBox.SizeHintHeight = 0;
            this.mPlotStyleTableComboBox.SizeHintWidth = 0;
            // 
            // mSeparatorLabel
            // 
            resources.ApplyResources(this.mSeparatorLabel, "mSeparatorLabel");
            this.mSeparatorLabel.BackColor = Color.FromArgb(224, 224, 224);
            this.mSeparatorLabel.Name = "mSeparatorLabel";
            // 
            // mStrokeTypeDescriptionLabel
            // 
            resources.ApplyResources(this.mStrokeTypeDescriptionLabel, "mStrokeTypeDescriptionLabel");
            this.mStrokeTypeDescriptionLabel.Name = "mStrokeTypeDescriptionLabel";
            // 
            // mStrokeTypeLabel
            // 
            resources.ApplyResources(this.mStrokeTypeLabel, "mStrokeTypeLabel");
            this.mStrokeTypeLabel.Name = "mStrokeTypeLabel";
            // 
            // mStrokeTypeComboBox
            // 
            this.mStrokeTypeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.mStrokeTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.mStrokeTypeComboBox.EllipsisCharacter = true;
            this.mStrokeTypeComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mStrokeTypeComboBox, "mStrokeTypeComboBox");
            this.mStrokeTypeComboBox.LocationHint = new Point(-1, -1);
            this.mStrokeTypeComboBox.LocationHintX = -1;
            this.mStrokeTypeComboBox.LocationHintY = -1;
            this.mStrokeTypeComboBox.MarginBottom = 1;
            this.mStrokeTypeComboBox.MarginLeft = 2;
            this.mStrokeTypeComboBox.MarginRight = 2;
            this.mStrokeTypeComboBox.MarginTop = 2;
            this.mStrokeTypeComboBox.Name = "mStrokeTypeComboBox";
            this.mStrokeTypeComboBox.OwnToolTip = true;
            this.mStrokeTypeComboBox.SelectedCommonItem = null;
            this.mStrokeTypeComboBox.ShowControl = true;
            this.mStrokeTypeComboBox.ShowImage = true;
            this.mStrokeTypeComboBox.ShowText = true;
            this.mStrokeTypeComboBox.SizeHint = new Size(0, 0);
            this.mStrokeTypeComboBox.SizeHintHeight = 0;
            this.mStrokeTypeComboBox.SizeHintWidth = 0;
            // 
            // mTotalDescriptionLabel
            // 
            resources.ApplyResources(this.mTotalDescriptionLabel, "mTotalDescriptionLabel");
            this.mTotalDescriptionLabel.Name = "mTotalDescriptionLabel";
            // 
            // StyleAssignmentsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.mPlotStyleTableLabel);
            this.Controls.Add(this.mStrokeTypeComboBox);
            this.Controls.Add(this.mTotalDescriptionLabel);
            this.Controls.Add(this.mStrokeTypeLabel);
            this.Controls.Add(this.mPlotStyleTableComboBox);
            this.Controls.Add(this.mSeparatorLabel);
            this.Controls.Add(this.mStrokeTypeDescriptionLabel);
            this.Name = "StyleAssignmentsPage";
            this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
            this.Controls.SetChildIndex(this.mStrokeTypeDescriptionLabel, 0);
            this.Controls.SetChildIndex(this.mSeparatorLabel, 0);
            this.Controls.SetChildIndex(this.mPlotStyleTableComboBox, 0);
            this.Controls.SetChildIndex(this.mStrokeTypeLabel, 0);
            this.Controls.SetChildIndex(this.mTotalDescriptionLabel, 0);
            this.Controls.SetChildIndex(this.mStrokeTypeComboBox, 0);
            this.Controls.SetChildIndex(this.mPlotStyleTableLabel, 0);
            this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
