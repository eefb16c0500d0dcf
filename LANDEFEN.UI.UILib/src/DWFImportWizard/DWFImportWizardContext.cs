/*
 * Holds the option values for the DWF import wizard. Most values live in the base WizardContext's
 * keyed store under the name constants below, while the imported document and the multi-layout
 * document are plain fields. Getters fall back to defaults when a key is unset, such as the first
 * layout, "Arial", false for the discard flags or true for pack layers. The default stroke is kept
 * only by name and is resolved against the document's read-only shared styles on each read. Save
 * also writes the stroke name to the defaults manager, and Reset selects the first layout and
 * removes the stored option keys.
 */
using System;

using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;

using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.UILib.OpenImportDialog;

namespace LANDEFEN.UI.UILib.DWFImportWizard
{
    public class DWFImportWizardContext : WizardContext
    {
        #region Constants

        /// <summary>
        /// Keys passed to GetObject, SetObject and RemoveObject; changing one changes which stored
        /// value a property finds.
        /// </summary>
        internal const string DocumentProperty = "Document";
        internal const string MultiLayoutDocProperty = "MultiLayoutDoc";
        internal const string SelectedLayoutProperty = "SelectedLayout";
        internal const string DefaultStrokeProperty = "DefaultStroke";
        internal const string DefaultStrokeNameProperty = "DefaultStrokeName";
        internal const string StyleMapProperty = "StyleMap";
        internal const string SubstituteFontProperty = "SubstituteFont";
        internal const string DiscardAllImagesProperty = "DiscardAllImages";
        internal const string DiscardAllTextProperty = "DiscardAllText";
        internal const string CreateNewLayersByStyleProperty = "CreateNewLayersByStyle";
        internal const string PackLayersProperty = "PackLayers";

        #endregion

        #region Fields

        /// <summary>
        /// These two fields sit outside the keyed store, so Reset does not clear them.
        /// SelectedLayout's default, LengthUnitConverter and the DefaultStroke lookup all depend on
        /// them having been set.
        /// </summary>
        private IMultiLayoutDoc mMultiLayoutDoc;
        private Document mDocument;

        #endregion

        #region Properties

        public IMultiLayoutDoc MultiLayoutDoc
        {
            get
            {
                return mMultiLayoutDoc;
            }
            set
            {
                mMultiLayoutDoc = value;
            }
        }

        public Document Document
        {
            get
            {
                return mDocument;
            }
            set
            {
                mDocument = value;
            }
        }

        public ILayoutInfo SelectedLayout
        {
            get
            {
                // When nothing is stored, the getter returns the first layout. It returns null if
                // there is no multi-layout document or it has no layouts.
                return (ILayoutInfo)GetObject(SelectedLayoutProperty, GetDefaultLayout());
            }
            set
            {
                SetObject(SelectedLayoutProperty, value, false);
            }
        }

        private object GetDefaultLayout()
        {
            if (MultiLayoutDoc == null || MultiLayoutDoc.Layouts.Count <= 0)
            {
                return null;
            }

            return MultiLayoutDoc.Layouts[0];
        }

        public IAppearanceStyle DefaultStroke
        {
            get
            {
                // A null or empty name yields null, and the setter writes an empty name when given
                // null. Any other name is looked up in the read-only shared style collection of
                // Document on every read, with no block definition.
                string name = DefaultStrokeName;
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                // The collection is rebuilt on each call, so style changes in Document show up on
                // the next read.
                IAppearanceStyleCollection aStyles = StyleManager.MakeCollection(Document, AppearanceStyleCollectionIDs.SharedStylesReadOnly);
                return aStyles.GetStyleFromName(name, (BlockDefinition)null);
            }
            set
            {
                if(value != null)
                {
                    DefaultStrokeName = value.Name;
                }
                else
                {
                    DefaultStrokeName = string.Empty;
                }
            }
        }

        public AUnitsConverter LengthUnitConverter
        {
            get
            {
                // The converter comes from whichever layout SelectedLayout currently returns,
                // including the default first layout.
                return SelectedLayout.LengthUnitConverter;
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
                SetObject(StyleMapProperty, value, false);
            }
        }  

        #endregion

        #region Options

        public override void Save()
        {
            base.Save();
            // After base.Save, the stroke name is also written under "WizardContextCategory" with
            // WizardContext as the type key.
            Core.DefaultsManager.SetDefault("WizardContextCategory",
                typeof(WizardContext), DefaultStrokeNameProperty, DefaultStrokeName);
        }
        public string DefaultStrokeName
        {
            get
            {
                // Reads with typeof(WizardContext), the same type key Save writes under. Falls
                // back to the toolbar string table's DefaultStrokeName.
                return (string)GetObject(typeof(WizardContext), DefaultStrokeNameProperty,
                    ToolBar.StringTable.DefaultStrokeName);
            }
            set
            {
                SetObject(DefaultStrokeNameProperty, value, true);
            }
        }

        public string SubstitutionFont
        {
            get
            {
                return (string)GetObject(SubstituteFontProperty, "Arial");
            }
            set
            {
                SetObject(SubstituteFontProperty, value, true);
            }
        }

        /// <summary>
        /// Always true; there is no setter and no stored key.
        /// </summary>
        public bool DiscardOffLayers
        {
            get
            {
                return true;
            }
        }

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

        public bool DiscardAllText
        {
            get
            {
                return (bool)GetObject(DiscardAllTextProperty, false);
            }
            set
            {
                SetObject(DiscardAllTextProperty, value, true);
            }
        }

        public bool CreateNewLayersByStyle
        {
            get
            {
                // Returns false whenever the selected layout is missing or does not have one
                // layer, whatever value is stored. Otherwise it returns the stored value, which
                // defaults to true.
                bool isVisible = SelectedLayout != null && SelectedLayout.HasOneLayer;
                return isVisible && (bool)GetObject(CreateNewLayersByStyleProperty, true);
            }
            set
            {
                SetObject(CreateNewLayersByStyleProperty, value, true);
            }
        }

        public bool PackLayers
        {
            get
            {
                return (bool)GetObject(PackLayersProperty, true);
            }
            set
            {
                SetObject(PackLayersProperty, value, true);
            }
        }

        #endregion

        #region Overrides

        public override void Reset()
        {
            base.Reset();
            // The first layout is assigned explicitly instead of removing the key, so the
            // selection is stored after a reset.
            SelectedLayout = MultiLayoutDoc.Layouts[0];

            // Removing each key makes its getter return the built-in default again, for example
            // "Arial" for SubstitutionFont and true for PackLayers.
            RemoveObject(DefaultStrokeProperty);
            RemoveObject(DefaultStrokeNameProperty);
            RemoveObject(StyleMapProperty);
            RemoveObject(SubstituteFontProperty);
            RemoveObject(DiscardAllImagesProperty);
            RemoveObject(DiscardAllTextProperty);
            RemoveObject(CreateNewLayersByStyleProperty);
            RemoveObject(PackLayersProperty);
        }

        #endregion
    }
}
