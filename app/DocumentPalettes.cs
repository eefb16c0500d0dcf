// The host's palettes of the document's styles and of its figures and layers; stand in for the host program's palette plug-ins; not part of the product.
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ToolBar;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Palette of the document's styles: the style list, which shows the style of the selection
	/// and puts the chosen style on it. Palettes > Isolate Layers Section rolls it up.
	/// </summary>
	public class StylesPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.StylesPalette";

		public StylesPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Styles";
			MinimumWidth = 200;
			MinimumHeight = 40;
			StyleDropDownPanel styles = new StyleDropDownPanel();
			AddControlLeftRightTop(styles, styles.Height);
		}
	}

	/// <summary>
	/// Palette of the document's figures and layers (the document map): the layer list, which
	/// shows the figures with their layers and makes the chosen layer the active one. Palettes >
	/// Isolate Styles Section rolls it up.
	/// </summary>
	public class DocMapPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.DocMap";

		public DocMapPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Figures and Layers";
			MinimumWidth = 200;
			MinimumHeight = 40;
			LayerDropDownPanel layers = new LayerDropDownPanel();
			AddControlLeftRightTop(layers, layers.Height);
		}
	}
}
