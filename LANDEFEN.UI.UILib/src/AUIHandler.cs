using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Builds the UI of an object in a parameter panel, or serves an editor (track, curve) for the
	/// objects it handles. Handlers are registered with UIManager under their Category and looked
	/// up by the full type name in HandlerFor.
	/// </summary>
	public abstract class AUIHandler
	{
		/// <summary>
		/// Category the handler is registered under, e.g. "Category.UIHandler.ParameterPanel".
		/// </summary>
		public abstract string Category { get; }

		/// <summary>
		/// Full name of the type or interface whose objects this handler serves.
		/// </summary>
		public abstract string HandlerFor { get; }

		/// <summary>
		/// A static handler is shared by all callers; otherwise each lookup gets a new instance.
		/// </summary>
		public virtual bool Static
		{
			get { return true; }
		}

		/// <summary>
		/// A custom-tab handler adds a tab of its own to the parameter panel of HandlerFor.
		/// </summary>
		public virtual bool CustomTab
		{
			get { return false; }
		}

		/// <summary>
		/// Text of the custom tab.
		/// </summary>
		public virtual string TabName
		{
			get { return null; }
		}

		/// <summary>
		/// Fills ui for obj (an object or an array of objects); false leaves the standard UI.
		/// </summary>
		public virtual bool GenerateUI(object obj, AutoLayoutPanel ui)
		{
			return false;
		}

		/// <summary>
		/// Releases what GenerateUI set up when the panel goes away.
		/// </summary>
		public virtual void DestroyUI(object obj, AutoLayoutPanel ui)
		{
		}
	}
}
