// The host's tools palette; stands in for the host program's palette plug-in; not part of the product.
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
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

	/// <summary>
	/// Lets the tools palette's content be shown as a view too: in the secondary view, in a
	/// floating window or in a desktop's frame.
	/// </summary>
	class ToolsViewClassDesc : ACustomControlClassDesc
	{
		public static ToolsViewClassDesc msCD = new ToolsViewClassDesc();

		public ToolsViewClassDesc()
		{
			Name = "Tools";
			ActionCategoryID = "Category.Actions.Views";
			ActionID = "Action.CustomControls.Tools";
			ActionDescription = "The tools, their options and the style and layer lists";
			Dockable = true;
			Floatable = true;
			CreateFloaterAction = true;
			CreateSecondaryViewAction = true;
		}

		public override Control GetCustomControl()
		{
			return new ToolsPalette();
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}
	}
}
