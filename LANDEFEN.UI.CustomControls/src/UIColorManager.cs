/*
 * Keeps one process-wide table of named UI colors, each a ColorEntry with a category and
 * description for display, a stored color, an optional system-color alternative and cached drawing
 * objects. The static constructor registers the standard set, and each registration asks
 * CustomControlDefaults for a saved value under the same name, with the built-in color as the
 * default. GetColor, GetBrush and GetPen look entries up by name and throw for unknown ones.
 * SetColor writes a new color back through CustomControlDefaults. UseWindowsColors switches
 * entries that have a system color over to it when they are read. A small tooltip flyout is also
 * defined here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Text;

using System.Globalization;
using System.Text;

using LANDEFEN.MathLib;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// All members are static. The public constructor creates an object with no state of its own.
    /// </summary>
    public sealed class UIColorManager
    {
        /// <summary>
        /// Keyed by entry name. The Hashtable indexer yields null for a missing name, which most
        /// lookups below turn into an ArgumentException; GetColorEntry returns the null instead.
        /// </summary>
        private static Hashtable msColorTable;
        /// <summary>
        /// Read on every ColorEntry.Color access, so changing it takes effect on the next read
        /// without touching the entries.
        /// </summary>
        private static bool mUseWindowsColors = false;

        public UIColorManager()
        {
        }

        /// <summary>
        /// Runs once before the class is first used. A duplicate name among the standard
        /// registrations would throw from here and leave UIColorManager unusable for the rest of
        /// the process.
        /// </summary>
        static UIColorManager()
        {
            msColorTable = new Hashtable();
            RegisterStandardColors();
        }

        private static void RegisterStandardColors()
        {
            // One value shared by several entries, including UIBackground, UncheckedColor,
            // OptionListEdges and ViewportBackground. Each still gets its own entry, so later
            // changing one does not change the others.
            Color uiBackground = Color.FromArgb(247, 247, 247);
            // The fifth argument is the system color used instead when UseWindowsColors is on.
            // Entries registered without it keep their own color in either mode.
            RegisterColor("UIBackground", "UI Controls", "UI Background", uiBackground, SystemColors.Control);
            RegisterColor("Separator", "UI Controls", "Toolbar Separator", Color.FromArgb(95, 95, 95));
            RegisterColor("ControlBackground", "UI Controls", "Widget Background", Color.FromArgb(190, 190, 190), SystemColors.Control);
            RegisterColor("RollupTitleBar", "UI Controls", "Rollup Titlebar", Color.FromArgb(180, 180, 180), SystemColors.Control);
            RegisterColor("RollupForeground", "UI Controls", "Rollup Titlebar Text", Color.Black, SystemColors.ControlText);
            RegisterColor("UIForeground", "UI Controls", "Widget Text", Color.Black, SystemColors.ControlText);
            RegisterColor("PushButtonCheckedTextColor", "UI Controls", "Active Widget Text", Color.Black);
            RegisterColor("DisabledText", "UI Controls", "Widget Text Disabled", Color.FromArgb(120, 120, 120), SystemColors.GrayText);

            RegisterColor("DarkBorderColor", "UI Controls", "Widget Top", Color.FromArgb(0, 0, 0), SystemColors.ControlDark);
            RegisterColor("MediumBorderColor", "UI Controls", "Widget shadow", Color.FromArgb(43, 43, 43), SystemColors.ControlLight);
            RegisterColor("LightBorderColor", "UI Controls", "Widget Highlight", Color.FromArgb(80, 80, 80), SystemColors.ControlLightLight);
            RegisterColor("GroupBorderColor", "UI Controls", "Group Box", Color.FromArgb(100, 100, 100));

            RegisterColor("CheckedColor", "UI Controls", "ToggleButton true", Color.Black);
            RegisterColor("PushButtonCheckedColor", "UI Controls", "Active Button", Color.FromArgb(236, 219, 98));
            RegisterColor("UncheckedColor", "UI Controls", "ToggleButton false", uiBackground);

            RegisterColor("OptionListEdges", "UI Controls", "Option List edges", uiBackground, SystemColors.ControlDark);
            RegisterColor("OptionListBackground", "UI Controls", "Option List background", Color.White, SystemColors.Window);

            RegisterColor("EditableTextBackground", "UI Controls", "Text box background", Color.FromArgb(210, 210, 210), SystemColors.Window);
            RegisterColor("EditableTextForeground", "UI Controls", "Text box text", Color.Black, SystemColors.WindowText);

            // These list box colors have no system alternative, so UseWindowsColors leaves them
            // unchanged.
            RegisterColor("ListBoxBackground", "UI Controls", "List box background", Color.FromArgb(56, 67, 89));
            RegisterColor("ListBoxForeground", "UI Controls", "List box text", Color.FromArgb(221, 221, 221));

            RegisterColor("ListViewBackground", "UI Controls", "List view background", Color.FromArgb(56, 67, 89), SystemColors.Window);
            RegisterColor("ListViewForeground", "UI Controls", "List view text", Color.FromArgb(221, 221, 221), SystemColors.WindowText);
            RegisterColor("ListViewBorder", "UI Controls", "List view border", Color.Black);
            RegisterColor("ListViewColumnTracking", "UI Controls", "List view column tracking", Color.FromArgb(43, 43, 43));
            RegisterColor("ListViewRowTracking", "UI Controls", "List view row tracking", Color.FromArgb(43, 43, 43));
            RegisterColor("ListViewColumnSelection", "UI Controls", "List view column selection", Color.FromArgb(80, 80, 80));
            RegisterColor("ListViewRowSelection", "UI Controls", "List view row selection", Color.FromArgb(236, 219, 98));
            RegisterColor("ListViewGridlines", "UI Controls", "List view grid lines", Color.WhiteSmoke);

            RegisterColor("LightEditableTextBackground", "UI Controls", "List box sides", Color.FromArgb(74, 85, 117));

            RegisterColor("TabColor", "UI Controls", "Tab - Unselected", Color.FromArgb(130, 130, 130));
            RegisterColor("SelectedTabColor", "UI Controls", "Tab - Selected", Color.FromArgb(188, 168, 22), SystemColors.Control);
            RegisterColor("TabTextColor", "UI Controls", "Tab Text - Unselected", Color.Black, SystemColors.ControlText);
            RegisterColor("SelectedTabTextColor", "UI Controls", "Tab Text - Selected", Color.Black);
            RegisterColor("SpecialTabTextColor", "UI Controls", "Special Tab Text - Unselected", Color.White);
            RegisterColor("SpecialSelectedTabTextColor", "UI Controls", "Special Tab Text - Selected", Color.White);
            RegisterColor("SplitterBar", "UI Controls", "Splitter Bar", Color.FromArgb(60, 60, 60));

            RegisterColor("TimeSliderForeground", "UI Controls", "TimeSlider Text", Color.FromArgb(200, 200, 200));

            RegisterColor("BaseObjectColor", "Stack View", "Base objects", Color.FromArgb(54, 54, 54));
            RegisterColor("ModifierColor", "Stack View", "Modifiers", Color.FromArgb(54, 54, 54));
            RegisterColor("ConverterColor", "Stack View", "Converters", Color.FromArgb(54, 54, 54));
            RegisterColor("ControllerColor", "Stack View", "Controllers", Color.FromArgb(144, 144, 144));
            RegisterColor("TMControllerColor", "Stack View", "Transform Controllers", Color.FromArgb(2, 2, 2));
            RegisterColor("SceneNodeColor", "Stack View", "Scene Nodes", Color.FromArgb(10, 1, 107));
            // The only standard color here with an alpha below 255, namely 172. SetColor keeps
            // that alpha when the color is changed.
            RegisterColor("SelectionColor", "Stack View", "Selected ProcNode button", Color.FromArgb(172, 254, 215, 80));
            RegisterColor("SelectedStackColor", "Stack View", "Selected stack background", Color.FromArgb(172, 172, 172));

            RegisterColor("StackColor", "Stack View", "Stack background", Color.FromArgb(56, 67, 89));
            RegisterColor("StackViewBackground", "Stack View", "Background", Color.FromArgb(56, 67, 89));

            RegisterColor("ViewportBackground", "Viewport", "Background", uiBackground);
            RegisterColor("BoundingBox", "Viewport", "Bounding Box", Color.Blue);
            RegisterColor("BoundingBoxHighlight", "Viewport", "Highlighted Bounding Box", Color.Black);
            RegisterColor("ViewportMajorGridLines", "Viewport", "Major Grid Lines", Color.FromArgb(157, 157, 157));
            RegisterColor("ViewportMinorGridLines", "Viewport", "Minor Grid Lines", Color.FromArgb(100, 100, 100));
            RegisterColor("ViewportBorder", "Viewport", "Border", Color.FromArgb(75, 75, 75));
            RegisterColor("ViewportSelectedSubObject", "Viewport", "Selected SubObject", Color.FromArgb(255, 0, 0));

            RegisterColor("FocusBarColor1", "UI Controls", "Focus Bar Clear Button", Color.FromArgb(100, 100, 120));
            RegisterColor("FocusBarColor2", "UI Controls", "Focus Bar Other Buttons", Color.FromArgb(65, 65, 92), SystemColors.Control);
            RegisterColor("SceneBrowserSelected", "UI Controls", "Selected Object in Scene Browser", Color.FromArgb(150, 150, 150));

            RegisterColor("SchematicViewBackground", "SchematicView", "Background", Color.FromArgb(75, 75, 75));

            RegisterColor("MenuBackgroundTop", "UI Controls", "Menu Background Top", Color.FromArgb(187, 183, 199));
            RegisterColor("MenuBackgroundBottom", "UI Controls", "Menu Background Bottom", Color.FromArgb(224, 236, 234));
            RegisterColor("MenuText", "UI Controls", "Menu Text", Color.Black);
            RegisterColor("MenuTextDisabled", "UI Controls", "Menu Text - Disabled", Color.FromArgb(118, 116, 116));
            RegisterColor("MenuSeparator", "UI Controls", "Menu Separator", Color.FromArgb(0, 0, 0));
            RegisterColor("MenuHighlightBackground", "UI Controls", "Menu Highlight Background", Color.FromArgb(236, 219, 98));
            RegisterColor("MenuHightlightText", "UI Controls", "Menu Highlight Text", Color.Black);

            //Palettes
            RegisterColor("Color.PalettePanelTop", "Palette", "Content - Top", Color.FromArgb(219, 219, 219));
            RegisterColor("Color.PalettePanelBottom", "Palette", "Content - Bottom", Color.FromArgb(219, 219, 219));
            RegisterColor("Color.PalettePanelBorder", "Palette", "Content - Border", Color.FromArgb(185, 185, 185));
            RegisterColor("Color.PaletteHeaderTop", "Palette", "Background - Top", Color.FromArgb(233, 233, 233));
            RegisterColor("Color.PaletteHeaderMiddle", "Palette", "Background - Middle", Color.FromArgb(225, 225, 225));
            RegisterColor("Color.PaletteHeaderBottom", "Palette", "Background - Bottom", Color.FromArgb(188, 188, 188));
            RegisterColor("Color.PaletteHeaderText", "Palette", "Text", Color.Black);
            RegisterColor("Color.PaletteContentText", "Palette", "Content Text", Color.Black);
            RegisterColor("Color.PaletteDrawerTab", "Palette", "Drawer Tab - Background", Color.Gray);
            RegisterColor("Color.PaletteDrawerTabHilight", "Palette", "Drawer Tab - Hilight Background", Color.LightGray);
            RegisterColor("Color.PaletteDrawerTabBorder", "Palette", "Drawer Tab - Border", Color.FromArgb(200, 200, 200));
            RegisterColor("Color.SystemButtonColor", "Palette", "Collapse and Close buttons - Background", Color.White);
            RegisterColor("Color.SystemButtonHilightColor", "Palette", "Collapse and Close buttons - Hilight", Color.LightGray);
            RegisterColor("Color.SystemButtonBorderColor", "Palette", "Collapse and Close buttons - Border", Color.Black);
            RegisterColor("TreeControlHeaderColor", "UI Controls", "TreeControl Header Color", Color.FromArgb(234, 234, 234));
            RegisterColor("TreeControlRowSelectColor", "UI Controls", "TreeControl RowSelect Color", Color.FromArgb(251, 228, 184));
            RegisterColor("TreeControlForeColor", "UI Controls", "TreeControl ForeColor", Color.Black);
            RegisterColor("TreeControlBackColor", "UI Controls", "TreeControl BackColor", Color.White);
            RegisterColor("TreeControlHeaderBorderColor", "UI Controls", "TreeControl Header Border Color", Color.FromArgb(178, 178, 178));

            // Three stops: the first color at position 0, the second at 0.7 and the third at 1.
            // The blend is registered through the ColorBlend overload and saved as text.
            ColorBlend selectioncolorBlend = new ColorBlend();
            selectioncolorBlend.Colors = new Color[3]
				{
					Color.FromArgb(248, 252, 254),
					Color.FromArgb(203, 229, 246),
					Color.FromArgb(220, 238, 250)
				};
            selectioncolorBlend.Positions = new float[3]{0.0f, 0.7f, 1.0f};
            RegisterColor("SelectionColorBlend", "UI Controls", "Store Selection Color blend", selectioncolorBlend);
        }

        public static void RegisterColor(string name, string category, string description, Color color)
        {
            // The check runs before any lookup, so a repeated name throws and leaves the first
            // entry in place.
            if (msColorTable[name] != null)
              throw new ArgumentException(name + " is already registered in the color table");
             
            // The passed color is given as the default value for the lookup, and the result is
            // cast to Color.
            Color lookupColor = (Color)CustomControlDefaults.GetDefault("Colors", typeof(UIColorManager), name, color);
            ColorEntry newEntry = new ColorEntry(name, category, description, new FColor(lookupColor));
            msColorTable[name] = newEntry;
        }

        public static void RegisterColor(string name, string category, string description, Color color, Color windowsColor)
        {
            if (msColorTable[name] != null)
                throw new ArgumentException(name + " is already registered in the color table");
 
            Color lookupColor = (Color)CustomControlDefaults.GetDefault("Colors", typeof(UIColorManager), name, color);
            // Only the stored color comes from the lookup. windowsColor is kept as given and is
            // neither looked up nor written by this class.
            ColorEntry newEntry = new ColorEntry(name, category, description, new FColor(lookupColor), windowsColor);
            msColorTable[name] = newEntry;
        }

        public static void RegisterColor(string name, string category, string description, ColorBlend color)
        {
            if (msColorTable[name] != null)
                throw new ArgumentException(name + " is already registered in the color table");

            // The blend is stored as text. The default passed to the lookup is the serialized
            // built-in blend, and whatever comes back is parsed; if parsing reports failure, the
            // built-in blend is used instead.
            string blendString = ConvertColorBlendToString(color);
            string lookupString = (string)CustomControlDefaults.GetDefault("Colors", typeof(UIColorManager), name, blendString);
            
            ColorEntry newEntry;
            ColorBlend colorBlend;
            if (ConvertStringToColorBlend(lookupString, out colorBlend))
            {
                newEntry = new ColorEntry(name, category, description, colorBlend);
            }
            else
            {
                newEntry = new ColorEntry(name, category, description, color);
            }
            msColorTable[name] = newEntry;
        }

        /// <summary>
        /// Writes the R,G,B of each color separated by '|', then '*', then the positions separated
        /// by ','. For example, the standard selection blend becomes
        /// 248,252,254|203,229,246|220,238,250*0,0.7,1. Alpha is not written, so a round trip
        /// yields opaque colors.
        /// </summary>
        private static string ConvertColorBlendToString(ColorBlend color)
        {
            StringBuilder builder = new StringBuilder(string.Empty);

            string colorDelim = ",";    // Color delimiter
            string blendDelim = "*";    // Color and Position delimiter
            string colorsDelim = "|";   // Color list delimiter

            // Color List
            for (int cn = 0; cn < color.Colors.Length; cn++)
            {
                // The last color gets no trailing '|', so splitting on '|' gives exactly one part
                // per color.
                if (cn + 1 == color.Colors.Length)
                {
                    builder.Append(color.Colors[cn].R.ToString(NumberFormatInfo.InvariantInfo) + colorDelim +
                                   color.Colors[cn].G.ToString(NumberFormatInfo.InvariantInfo) + colorDelim +
                                   color.Colors[cn].B.ToString(NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    builder.Append(color.Colors[cn].R.ToString(NumberFormatInfo.InvariantInfo) + colorDelim +
                                   color.Colors[cn].G.ToString(NumberFormatInfo.InvariantInfo) + colorDelim +
                                   color.Colors[cn].B.ToString(NumberFormatInfo.InvariantInfo) + colorsDelim);
                }
            }

            builder.Append(blendDelim);

            // Position List
            for (int pn = 0; pn < color.Positions.Length; pn++)
            {
                if (pn + 1 == color.Positions.Length)
                {
                    // InvariantInfo keeps the decimal point a '.', which matters because ',' is
                    // already the field delimiter inside this text.
                    builder.Append(color.Positions[pn].ToString(NumberFormatInfo.InvariantInfo));
                }
                else
                {
                    builder.Append(color.Positions[pn].ToString(NumberFormatInfo.InvariantInfo) + colorDelim);
                }
            }

            return builder.ToString();
        }

        private static bool ConvertStringToColorBlend(string blend, out ColorBlend colorBlend)
        {
            // colorBlend is assigned before any parsing, so on a false return the caller receives
            // a partly filled blend. RegisterColor discards it in that case.
            colorBlend = new ColorBlend();
            char[] delims = { ',' };

            // Split into two, Colors and Positions
            string[] colorsPosArray = blend.Split('*');

            // Split into color list
            string[] colorArray = colorsPosArray[0].Split('|');

            // Split into position list
            string[] colorPositionArray = colorsPosArray[1].Split(delims);

            // Array sizes follow the text. The number of colors and the number of positions are
            // not compared with each other.
            Color[] colors = new Color[colorArray.Length];

            float[] positions = new float[colorPositionArray.Length];

            // Positions
            for (int cn = 0; cn < colorPositionArray.Length; cn++)
            {
                // All positions are parsed first, so the first unparsable one returns false before
                // any color is read.
                if (!float.TryParse(colorPositionArray[cn], NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                    out positions[cn]))
                {
                    return false;
                }
            }

            colorBlend.Positions = positions;

            // Colors
            for (int cn = 0; cn < colorArray.Length; cn++)
            {
                string[] colorSplitArray = colorArray[cn].Split(delims);
                int[] colorSplitArray1 = new int[colorSplitArray.Length];
                for (int pn = 0; pn < colorSplitArray.Length; pn++)
                {
                    if (!int.TryParse(colorSplitArray[pn], NumberStyles.Integer, NumberFormatInfo.InvariantInfo,
                                      out colorSplitArray1[pn]))
                    {
                        return false;
                    }

                }
                // Only the first three numbers of a color are used, as R, G and B. Color.FromArgb
                // throws for a component outside 0 to 255 rather than this method returning false.
                colors[cn] = Color.FromArgb(colorSplitArray1[0], colorSplitArray1[1], colorSplitArray1[2]);
            }

            colorBlend.Colors = colors;

            return true;
        }

        /// <summary>
        /// Returns the value of entry.Color, which already applies UseWindowsColors. When the flag
        /// is set, callers get the system color for entries that define one.
        /// </summary>
        public static Color GetColor(string name)
        {
            ColorEntry entry = (ColorEntry)msColorTable[name];
            if (entry == null)
                throw new ArgumentException(name + " Does not exist in the UI color table");

            return entry.Color.SystemColor;
        }

        /// <summary>
        /// Unlike the other lookups, an unknown name yields null instead of an exception.
        /// </summary>
        public static ColorEntry GetColorEntry(string name)
        {
            return (ColorEntry)msColorTable[name];
        }

        public static void SetColor(string name, Color color)
        {
            ColorEntry entry = (ColorEntry)msColorTable[name];
            if (entry == null)
                throw new ArgumentException(name + " Does not exist in the UI color table");

            // Keeps the alpha of the color currently returned by entry.Color and takes only R, G
            // and B from the argument. For example, setting SelectionColor (alpha 172) to
            // Color.Red stores 172,255,0,0. The ColorEntry setter also drops the cached brush and
            // pen and saves the value.
            entry.Color = new FColor(Color.FromArgb(entry.Color.SystemColor.A, color.R, color.G, color.B));
        }

        /// <summary>
        /// Returns the live value collection of the table, in no particular order. ColorEntry
        /// implements IComparable on Description for callers that sort it.
        /// </summary>
        public static IEnumerable GetAllColors()
        {
            return msColorTable.Values;
        }

        public static Brush GetBrush(string name)
        {
            ColorEntry entry = (ColorEntry)msColorTable[name];
            if (entry == null)
                throw new ArgumentException(name + " Does not exist in the UI color table");

            // The same cached Brush instance is returned on each call until the entry's color is
            // set again.
            return entry.Brush;
        }

        public static Pen GetPen(string name)
        {
            ColorEntry entry = (ColorEntry)msColorTable[name];
            if (entry == null)
                throw new ArgumentException(name + " Does not exist in the UI color table");

            return entry.Pen;
        }

        /// <summary>
        /// Global setting shared by all entries. It is not saved through CustomControlDefaults.
        /// </summary>
        public static bool UseWindowsColors
        {
            get
            {
                return mUseWindowsColors;
            }
            set
            {
                mUseWindowsColors = value;
            }
        }

    }

    /// <summary>
    /// One named color. Depending on the constructor used, it holds either a plain color with an
    /// optional system alternative or a gradient blend.
    /// </summary>
    public class ColorEntry : IComparable
    {
        private string mName;
        private string mCategory;
        private string mDescription;

        private FColor mColor;
        private ColorBlend mColorBlend;

        private Color mWindowsColor;

        /// <summary>
        /// Set only by the constructor that takes windowsColor. Without it, the Color getter
        /// ignores UseWindowsColors.
        /// </summary>
        private bool mWindowsColorDefined;

        private Pen mPen;
        private Brush mBrush;

        public ColorEntry(string name, string category, string description, FColor color)
        {
            mName = name;
            mCategory = category;
            mDescription = description;
            mColor = color;
        }

        public ColorEntry(string name, string category, string description, FColor color, Color windowsColor)
        {
            mName = name;
            mCategory = category;
            mDescription = description;
            mColor = color;

            mWindowsColor = windowsColor;
            mWindowsColorDefined = true;
        }

        public ColorEntry(string name, string category, string description, ColorBlend colorBlend)
        {
            mName = name;
            mCategory = category;
            mDescription = description;
            mColorBlend = colorBlend;
        }

        // IComparable members
        public int CompareTo(object obj)
        {
            // Sorts by Description using culture-sensitive string comparison. obj must be a
            // ColorEntry, otherwise the cast throws.
            return mDescription.CompareTo(((ColorEntry)obj).mDescription);
        }

        public override string ToString()
        {
            return mDescription;
        }

        public string Name
        {
            get
            {
                return mName;
            }
        }

        public string Category
        {
            get
            {
                return mCategory;
            }
        }

        public string Description
        {
            get
            {
                return mDescription;
            }
        }

        public FColor Color
        {
            get
            {
                // check the usewindows colors flag here and return the mWindowsColor if it is defined
                if (UIColorManager.UseWindowsColors &&
                  mWindowsColorDefined)
                {
                    // A new FColor is built on each read in this mode, so SetColor takes its alpha
                    // from the system color here.
                    return new FColor(mWindowsColor);
                }

                return mColor;
            }
            set
            {
                // The brush and pen are cleared so they are rebuilt from the new color on next
                // use. The value is written to CustomControlDefaults under the entry's name in the
                // same Colors section that RegisterColor reads from.
                mColor = value;
                mBrush = null;
                mPen = null;

                CustomControlDefaults.SetDefault("Colors", typeof(UIColorManager), mName, mColor.SystemColor);
            }
        }

        public Color WindowsColor
        {
            get
            {
                return mWindowsColor;
            }
        }

        public Brush Brush
        {
            get
            {
                if (mBrush == null)
                {
                    // Built from the stored mColor rather than the Color property, so the brush
                    // does not switch when UseWindowsColors changes. Pen below works the same way.
                    mBrush = new SolidBrush(mColor.SystemColor);
                }
                return mBrush;
            }
        }

        public Pen Pen
        {
            get
            {
                if (mPen == null)
                {
                    mPen = new Pen(mColor.SystemColor);
                }
                return mPen;
            }
        }

        public ColorBlend ColorBlend
        {
            get
            {
                // Entries registered with a plain color have no blend. For them, a default
                // ColorBlend is created on first access and then kept.
                if (mColorBlend == null)
                {
                    mColorBlend = new ColorBlend();
                }
                return mColorBlend;
            }
        }
    }

    /// <summary>
    /// Flyout attached to an owner control that shows a single auto-sized label as its content.
    /// </summary>
    public class V12ToolTipWindow : FlyoutPanelBase
    {
        private System.Windows.Forms.Label mText;

        public V12ToolTipWindow(Control owner)
            : base(owner)
        {
            mText = new Label();
            mText.Margin = new Padding(0);
            mText.Padding = new Padding(1);
            mText.AutoSize = true;
            Content = mText;

            // The label uses the system tooltip (Info) color, while the window itself is black
            // with one pixel of padding.
            Content.BackColor = SystemColors.Info;
            this.BackColor = Color.Black;
            Padding = new Padding(1);
        }

        public string ToolTip
        {
            get
            {
                return mText.Text;
            }
            set
            {
                // Because the label is AutoSize, setting the text resizes it.
                mText.Text = value;
            }
        }
    }
}
