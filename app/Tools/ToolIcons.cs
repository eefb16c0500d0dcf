// Icons of the host's tools; stands in for the host program's tool plug-ins; not part of the product.
namespace LANDEFEN.Host.Tools
{
	/// <summary>The strip in the Resources folder holding the small icons of the host's tools.</summary>
	internal static class ToolIcons
	{
		public const string File = "HostTools_24.png";
		public const int Size = 24;
		public const int SelectIndex = 0;
		public const int RectangleIndex = 1;
		public const int TextIndex = 2;
	}
}
