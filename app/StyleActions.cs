// The host's style actions; stand in for the host program's styles plug-in; not part of the product.
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Checks the styles plug-in makes before a style is put on the selection (the UI's style
	/// drop-down asks them).
	/// </summary>
	public static class StyleActions
	{
		/// <summary>A style may be applied when it is one of the active document's styles.</summary>
		[ActionDesc(ID = "Action.Styles.QueryContinueToApplyStyle", UIName = "Apply Style",
			Description = "Checks that a style can be put on the selection", CategoryID = "Category.Actions.Styles", Public = false)]
		public static bool QueryContinueToApplyStyle(IAppearanceStyle style, string context)
		{
			return style != null && style.Document == Core.ActiveUIContext.Document;
		}

		/// <summary>The selection may take its layers' styles when there is one.</summary>
		[ActionDesc(ID = "Action.Styles.QueryContinueToApplyStyleByLayer", UIName = "Apply Style By Layer",
			Description = "Checks that the selection can take its layers' styles", CategoryID = "Category.Actions.Styles", Public = false)]
		public static bool QueryContinueToApplyStyleByLayer(string context)
		{
			return Core.ActiveUIContext.SelectionSet.Count > 0;
		}
	}
}
