// The host's tools palette; stands in for the host program's palette plug-in; not part of the product.
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ToolBar;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Palette with the tools panel and the style and layer drop-downs.
	/// </summary>
	public class ToolsPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.Tools";

		public ToolsPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Tools";
			MinimumWidth = 200;
			MinimumHeight = 100;
			ToolsPanel tools = new ToolsPanel();
			AddControlLeftRightTop(tools, tools.Height);
			StyleDropDownPanel styles = new StyleDropDownPanel();
			AddControlLeftRightTop(styles, styles.Height);
			LayerDropDownPanel layers = new LayerDropDownPanel();
			AddControlLeftRightTop(layers, layers.Height);
		}
	}
}
