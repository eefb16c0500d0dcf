// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph); not part of the product.
namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>What happened to the template file when the scene was last reset.</summary>
	public enum TemplateFileState
	{
		/// <summary>The template was read, or none was asked for.</summary>
		None,
		/// <summary>The template file does not exist.</summary>
		FileNotFound,
		/// <summary>The template file exists but could not be read.</summary>
		TranslateError
	}
}
