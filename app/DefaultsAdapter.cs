// The host's settings bridge for the controls; stands in for the host program; not part of the product.
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Hands the controls the core's defaults store, the main window and the UI fonts.
	/// </summary>
	class DefaultsAdapter : ICustomControlsDefaultsManager
	{
		public object GetDefault(string category, Type key, string id, object defaultValue)
		{
			return Core.DefaultsManager.GetDefault(category, key, id, defaultValue);
		}

		public void SetDefault(string category, Type key, string id, object value)
		{
			Core.DefaultsManager.SetDefault(category, key, id, value);
		}

		public bool HasDefault(string category, Type key)
		{
			return Core.DefaultsManager.HasDefault(category, key);
		}

		public bool HasDefault(string category, Type key, string id)
		{
			return Core.DefaultsManager.HasDefault(category, key, id);
		}

		public void RemoveDefault(string category, Type key)
		{
			Core.DefaultsManager.RemoveDefault(category, key);
		}

		public void RemoveDefault(string category, Type key, string id)
		{
			Core.DefaultsManager.RemoveDefault(category, key, id);
		}

		public bool ShowInfoButtonDefault
		{
			get { return true; }
		}

		public Form TopLevelForm
		{
			get { return App.TopLevelForm; }
		}

		public Font DefaultUIFont
		{
			get { return App.DefaultUIFont; }
		}

		public Font GetUIFont(float size, FontStyle style)
		{
			return App.GetUIFont(size, style);
		}
	}
}
