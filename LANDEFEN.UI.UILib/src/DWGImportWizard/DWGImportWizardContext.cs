/*
 * Keeps the import wizard's options in the WizardContext store, one string key per option, and
 * exposes each option as a typed property. Getters fall back to defaults when nothing is stored.
 * Several defaults are derived: the drawing unit and the hidden-line setting come from the
 * selected layout, contour lines from the hidden-line setting, and the iso-line count from the
 * opened document. Choosing a layout refreshes the canvas and drops the stored drawing unit. Reset
 * removes the stored options, and Save also writes the stroke name to DefaultsManager. The
 * document and the multi-layout document are kept in plain fields instead.
 */
using System.Drawing;
using LANDEFEN.UI.CustomControls.Wizard;

#pragma warning disable 1591

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
    /// <summary>
    /// Centralized location of parameters that represents the options
    /// that can be set in the dwg import wizard.
    /// It is used to flow the change made from one
    /// wizard page to all other pages 
    /// </summary>
    public class DWGImportWizardContext : WizardContext
    {
        /// <summary>
        /// Keys into the context store. Reset removes every one of them except Document and
        /// MultiLayoutDoc, whose values are kept in fields.
        /// </summary>
        public const string DocumentProperty = "Document";
        public const string MultiLayoutDocProperty = "MultiLayoutDoc";
        public const string SelectedLayoutProperty = "SelectedLayout";
        public const string SelectedViewportProperty = "SelectedViewport";
        public const string SelectedCanvasInfoProperty = "SelectedCanvasInfo";
        public const string DefaultStrokeProperty = "DefaultStroke";
        public const string DefaultStrokeNameProperty = "DefaultStrokeName";
        public const string PlotStyleFileNameProperty = "PlotStyleFileName";
        public const string StyleMapProperty = "StyleMap";
        public const string DrawingUnitProperty = "DrawingUnit";
        public const string RemoveHiddenLinesProperty = "RemoveHiddenLines";
        public const string ShowIntersectingEdgesProperty = "ShowIntersectingEdges";
        public const string DisplayContourLinesProperty = "DisplayContourLines";
        public const string NumberOfLinesProperty = "NumberOfLines";
        public const string BlockMapPropety = "BlockMap";
        public const string SubstituteFontProperty = "SubstituteFont";
        public const string SHXSubstituteFontProperty = "SHXSubstituteFont";
        public const string DiscardOffLayersProperty = "DiscardOffLayers";
        public const string DiscardFrozenLayersProperty = "DiscardFrozenLayers";
        public const string DiscardNonPlotLayersProperty = "DiscardNonPlotLayers";
        public const string DiscardAllDimensionsProperty = "DiscardAllDimensions";
        public const string DiscardAllLeadersProperty = "DiscardAllLeaders";
        public const string DiscardAllHatchesProperty = "DiscardAllHatches";
        public const string DiscardAllTextsProperty = "DiscardAllTexts";
        public const string DiscardAllImagesProperty = "DiscardAllImages";
        public const string PackLayersProperty = "PackLayers";

        // these are not stored as part of the context, otherwise
        // the context would be very large
        private OpenImportDialog.IMultiLayoutDoc mMultiLayoutDoc;
        private CoreApi.SceneGraph.Document mDocument;

        #region Set Property Functions

        /// <summary>
        /// Save the context objects to defaults manager on server
        /// </summary>
        public override void Save()
        {
            // The category, type and key passed here are the same type and key that the
            // DefaultStrokeName getter passes when reading, so the two must be changed together.
            base.Save();
            // save the name because we don't want an arbitrary style to mess with
            // the document. Also we don't know what is the document.
            CoreApi.Core.DefaultsManager.SetDefault("WizardContextCategory",
                                                    typeof(WizardContext), DefaultStrokeNameProperty,
                                                    DefaultStrokeName);
        }
        #endregion

        #region Properties
        public OpenImportDialog.IMultiLayoutDoc MultiLayoutDoc
        {
            get { return mMultiLayoutDoc; }
            set { mMultiLayoutDoc = value; }
        }

        public CoreApi.SceneGraph.Document Document
        {
            get { return mDocument; }
            set { mDocument = value; }
        }

        /// <summary>
        /// Selected viewport.
        /// </summary>
        public OpenImportDialog.IViewportInfo SelectedViewport
        {
            get { return (OpenImportDialog.IViewportInfo)GetObject(SelectedViewportProperty, null); }
            set { SetObject(SelectedViewportProperty, value); }
        }

        /// <summary>
        /// Selected Layout
        /// </summary>
        public OpenImportDialog.ILayoutInfo SelectedLayout
        {
            get { return (OpenImportDialog.ILayoutInfo)GetObject(SelectedLayoutProperty, null); }
            set
            {
                // The layout is stored first because GetDefaultCanvasForLayout reads
                // SelectedLayout back from the context.
                SetObject(SelectedLayoutProperty, value);

                // update the drawing unit and canvases
                if (value != null)
                {
                    // Only paper-space layouts get a new default canvas. Choosing model space or
                    // null leaves any earlier canvas in place.
                    if (value.IsModelSpace == false)
                    {
                        SelectedCanvasInfo = GetDefaultCanvasForLayout();
                    }
                }
                // Runs on every assignment. With the stored unit removed, DrawingUnit falls back
                // to the new layout's LengthUnitConverter, or to null when the layout is null.
                RemoveObject(DrawingUnitProperty);
            }
        }

        /// <summary>
        /// Selected canvas info
        /// </summary>
        public OpenImportDialog.CanvasInfo SelectedCanvasInfo
        {
            get
            {
                return (OpenImportDialog.CanvasInfo)GetObject(SelectedCanvasInfoProperty, null);
            }

            set
            {
                SetObject(SelectedCanvasInfoProperty, value);
            }
        }

        /// <summary>
        /// Default appearance style
        /// </summary>
        public CoreApi.Appearances.IAppearanceStyle DefaultStroke
        {
            get 
            {
                // Resolved by name from the Document's stroke collection on every read, so the
                // result follows whichever document is currently set. An empty name gives null.
                string styleName = DefaultStrokeName;
                if (string.IsNullOrEmpty(styleName))
                {
                    return null;
                }

                CoreApi.Appearances.IAppearanceStyleCollection strokes = 
                    CoreApi.Appearances.StyleManager.MakeCollection(
                        Document, CoreApi.Appearances.AppearanceStyleCollectionIDs.Strokes);

                return strokes.GetStyleFromName(styleName, (CoreApi.SceneGraph.BlockDefinition)null);
            }
            set
            {
                // Only the name is stored; null becomes an empty string, which the getter turns
                // back into null.
                if (value != null)
                {
                    DefaultStrokeName = value.Name;
                }
                else
                {
                    DefaultStrokeName = string.Empty;
                }
            }
        }

        /// <summary>
        /// Default appearance style name
        /// </summary>
        public string DefaultStrokeName
        {
            get
            {

                // When no name is stored, the default comes from the toolbar string table.
                return (string)GetObject(typeof(UI.CustomControls.Wizard.WizardContext), DefaultStrokeNameProperty, 
                    UILib.ToolBar.StringTable.DefaultStrokeName);
            }
            set
            {
                SetObject(DefaultStrokeNameProperty, value, true);
            }
        }

        /// <summary>
        /// The plot style file name
        /// </summary>
        public string PlotStyleFileName
        {
            get
            {
                return (string)GetObject(PlotStyleFileNameProperty, null);
            }
            set
            {
                SetObject(PlotStyleFileNameProperty, value);
            }
        }

        public string StyleMap
        {
            get
            {
                return (string)GetObject(StyleMapProperty, null);
            }
            set
            {
                SetObject(StyleMapProperty, value);
            }
        }

        /// <summary>
        /// Drawing unit
        /// </summary>
        public CoreApi.AUnitsConverter DrawingUnit
        {
            get
            {
                // The default is computed from the selected layout on every read. A unit set
                // explicitly holds only until the next layout change, because the SelectedLayout
                // setter removes it.
                return (CoreApi.AUnitsConverter)GetObject(DrawingUnitProperty, GetDrawingUnitForCurrentLayout());
            }
            set
            {
                SetObject(DrawingUnitProperty, value);
            }
        }

        /// <summary>
        /// Remove Hidden Lines
        /// </summary>
        public bool RemoveHiddenLines
        {
            get
            {
                // Follows the layout's UseHLR flag, or false when no layout is selected.
                bool defaultValue = SelectedLayout != null ? SelectedLayout.UseHLR : false;

                return (bool)GetObject(RemoveHiddenLinesProperty, defaultValue);
            }
            set
            {
                SetObject(RemoveHiddenLinesProperty, value);
            }
        }

        /// <summary>
        /// Show intersecting edges
        /// </summary>
        public bool ShowIntersectingEdges
        {
            get
            {
                return (bool)GetObject(ShowIntersectingEdgesProperty, true);
            }
            set
            {
                SetObject(ShowIntersectingEdgesProperty, value);
            }
        }

        /// <summary>
        /// Diplay Contour Lines
        /// </summary>
        public bool DisplayContourLines
        {
            get
            {
                // initial value should be opposite of remove hiddenlines
                bool defaultValue = !RemoveHiddenLines ? true : false;

                // The default is the negation of RemoveHiddenLines, whether that value is stored
                // or comes from the layout. Turning hidden-line removal on therefore turns contour
                // lines off until this option is set on its own.
                return (bool)GetObject(DisplayContourLinesProperty, defaultValue);
            }
            set
            {
                SetObject(DisplayContourLinesProperty, value);
            }
        }

        /// <summary>
        /// Number Of Lines for 3D Solid
        /// </summary>
        public int NumberOfLines
        {
            get
            {
                // 4 is the default number of lines
                int defaultValue = 4;
                
                // See if the number of lines is specified in the dwg
                if (MultiLayoutDoc.NumberOfIsoLines >= 0 && MultiLayoutDoc.NumberOfIsoLines <= 2048)
                {
                    // Document counts from 0 to 2048 inclusive replace the default of 4: a count
                    // of 8 gives 8, while -1 or 5000 leave 4.
                    defaultValue = MultiLayoutDoc.NumberOfIsoLines;
                }
                
                // MultiLayoutDoc is read before the store is consulted, so it must be set even
                // when a value is already stored.
                return (int)GetObject(NumberOfLinesProperty, defaultValue);
            }
            set
            {
                SetObject(NumberOfLinesProperty, value);
            }
        }

        /// <summary>
        /// Block Map
        /// </summary>
        public string BlockMap
        {
            get
            {
                return (string)GetObject(BlockMapPropety, null);
            }
            set
            {
                SetObject(BlockMapPropety, value);
            }
        }

        /// <summary>
        /// The true-type font name to be used if the font in the dwg is not available
        /// </summary>
        public string SubstitutionFont
        {
            get
            {
                return (string)GetObject(SubstituteFontProperty, "Arial");
            }
            set
            {
                // Like the stroke name and the discard and pack options, this value is stored with
                // the extra true argument to SetObject. The layout, canvas, viewport, style,
                // hidden-line, contour and line-count options do not pass it.
                SetObject(SubstituteFontProperty, value, true);
            }
        }
        
        /// <summary>
        /// The SHX font name to be used if the font in the dwg is not available
        /// </summary>
        public string SHXSubstitutionFont
        {
            get
            {
                return (string)GetObject(SHXSubstituteFontProperty, "Dim.shx");
            }
            set
            {
                SetObject(SHXSubstituteFontProperty, value, true);
            }
        }

        /// <summary>
        /// Discard off layers option
        /// </summary>
        public bool DiscardOffLayers
        {
            get
            {
                // The layer filters default to discarding off, frozen and non-plot layers. The
                // per-type filters below default to keeping dimensions, leaders, hatches, texts
                // and images.
                return (bool)GetObject(DiscardOffLayersProperty, true);
            }
            set
            {
                SetObject(DiscardOffLayersProperty, value, true);
            }
        }

        /// <summary>
        /// Discard Frozen Layers option
        /// </summary>
        public bool DiscardFrozenLayers
        {
            get
            {
                return (bool)GetObject(DiscardFrozenLayersProperty, true);
            }
            set
            {
                SetObject(DiscardFrozenLayersProperty, value, true);
            }
        }

        /// <summary>
        /// Discard non-plot layers option
        /// </summary>
        public bool DiscardNonPlotLayers
        {
            get
            {
                return (bool)GetObject(DiscardNonPlotLayersProperty, true);
            }
            set
            {
                SetObject(DiscardNonPlotLayersProperty, value, true);
            }
        }

        /// <summary>
        /// Discard all dimension option
        /// </summary>
        public bool DiscardAllDimensions
        {
            get
            {
                return (bool)GetObject(DiscardAllDimensionsProperty, false);
            }
            set
            {
                SetObject(DiscardAllDimensionsProperty, value, true);
            }
        }

        /// <summary>
        /// Discard all leaders option
        /// </summary>
        public bool DiscardAllLeaders
        {
            get
            {
                return (bool)GetObject(DiscardAllLeadersProperty, false);
            }
            set
            {
                SetObject(DiscardAllLeadersProperty, value, true);
            }
        }

        /// <summary>
        /// Discard all hatches option
        /// </summary>
        public bool DiscardAllHatches
        {
            get
            {
                return (bool)GetObject(DiscardAllHatchesProperty, false);
            }
            set
            {
                SetObject(DiscardAllHatchesProperty, value, true);
            }
        }

        /// <summary>
        /// Discard all texts and mtexts option
        /// </summary>
        public bool DiscardAllTexts
        {
            get
            {
                return (bool)GetObject(DiscardAllTextsProperty, false);
            }
            set
            {
                SetObject(DiscardAllTextsProperty, value, true);
            }
        }

        /// <summary>
        /// Discard all images option
        /// </summary>
        public bool DiscardAllImages
        {
            get
            {
                return (bool)GetObject(DiscardAllImagesProperty, false);
            }
            set
            {
                SetObject(DiscardAllImagesProperty, value, true);
            }
        }

        /// <summary>
        /// Pack Layers option
        /// </summary>
        public bool PackLayers
        {
            get
            {
                // Packing defaults to on, as the layer filters do.
                return (bool)GetObject(PackLayersProperty, true);
            }
            set
            {
                SetObject(PackLayersProperty, value, true);
            }
        }

        #endregion Set Properties

        #region Reset()
        public override void Reset()
        {
            // After this, the getters return their defaults. The fields behind Document and
            // MultiLayoutDoc are not cleared, so the same documents stay attached.
            base.Reset();
            RemoveObject(SelectedViewportProperty);
            RemoveObject(SelectedCanvasInfoProperty);
            RemoveObject(DefaultStrokeProperty);
            RemoveObject(DefaultStrokeNameProperty);
            RemoveObject(PlotStyleFileNameProperty);
            RemoveObject(StyleMapProperty);
            RemoveObject(RemoveHiddenLinesProperty);
            RemoveObject(ShowIntersectingEdgesProperty);
            RemoveObject(DisplayContourLinesProperty);
            RemoveObject(NumberOfLinesProperty);
            RemoveObject(BlockMapPropety);
            RemoveObject(SubstituteFontProperty);
            RemoveObject(SHXSubstituteFontProperty);
            RemoveObject(DiscardOffLayersProperty);
            RemoveObject(DiscardFrozenLayersProperty);
            RemoveObject(DiscardNonPlotLayersProperty);
            RemoveObject(DiscardAllDimensionsProperty);
            RemoveObject(DiscardAllLeadersProperty);
            RemoveObject(DiscardAllHatchesProperty);
            RemoveObject(DiscardAllTextsProperty);
            RemoveObject(DiscardAllImagesProperty);
            RemoveObject(PackLayersProperty);
            // SelectedLayout is removed directly rather than through its setter, so no default
            // canvas is created. DrawingUnit then resolves to null because no layout remains.
            RemoveObject(SelectedLayoutProperty);
            RemoveObject(DrawingUnitProperty);
        }
        #endregion

        #region Helper function
        /// <summary>
        /// Called only from the SelectedLayout setter right after a non-null layout is stored, so
        /// SelectedLayout is not null here.
        /// </summary>
        private OpenImportDialog.CanvasInfo GetDefaultCanvasForLayout()
        {
            // A layout whose page size is SizeF.Empty gets an 11 by 8.5 inch canvas. Otherwise
            // both the size and the unit come from the layout, so the two always match.
            SizeF pageSize = new SizeF(11.0f, 8.5f);
            
            if (SelectedLayout.PageSize != SizeF.Empty)
            {
                pageSize = SelectedLayout.PageSize;
            }

            // get the unit
            PageSizeUnits pageSizeUnits = PageSizeUnits.Inches;
            if (SelectedLayout.PageSize != SizeF.Empty)
            {
                pageSizeUnits = SelectedLayout.PageSizeUnit;
            }

            return new OpenImportDialog.CanvasInfo(null, pageSize.Width, pageSize.Height, pageSizeUnits);
        }

        private CoreApi.AUnitsConverter GetDrawingUnitForCurrentLayout()
        {
            // Supplies DrawingUnit's default; null when no layout is selected.
            if (SelectedLayout != null)
            {
                return SelectedLayout.LengthUnitConverter;
            }

            return null;
        }
        #endregion
    }
}
