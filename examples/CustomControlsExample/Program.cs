// The CustomControls example: a window to try the library's controls; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.CustomControlsExample
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			ExampleDefaults defaults = new ExampleDefaults();
			// As the host of the controls, the example hands them its settings store and main window.
			CustomControlDefaults.Manager = defaults;
			ExampleForm form = new ExampleForm();
			defaults.TopLevelForm = form;
			Application.Run(form);
		}
	}

	/// <summary>
	/// The host's settings bridge for the controls, kept in memory for the life of the example.
	/// </summary>
	class ExampleDefaults : ICustomControlsDefaultsManager
	{
		private Dictionary<string, object> mValues = new Dictionary<string, object>();

		private static string MakeKey(string category, Type key, string id)
		{
			return category + "|" + key.FullName + "|" + id;
		}

		private static string MakePrefix(string category, Type key)
		{
			return category + "|" + key.FullName + "|";
		}

		public object GetDefault(string category, Type key, string id, object defaultValue)
		{
			object value;
			return mValues.TryGetValue(MakeKey(category, key, id), out value) ? value : defaultValue;
		}

		public void SetDefault(string category, Type key, string id, object value)
		{
			mValues[MakeKey(category, key, id)] = value;
		}

		public bool HasDefault(string category, Type key)
		{
			string prefix = MakePrefix(category, key);
			foreach (string k in mValues.Keys)
				if (k.StartsWith(prefix, StringComparison.Ordinal))
					return true;
			return false;
		}

		public bool HasDefault(string category, Type key, string id)
		{
			return mValues.ContainsKey(MakeKey(category, key, id));
		}

		public void RemoveDefault(string category, Type key)
		{
			string prefix = MakePrefix(category, key);
			foreach (string k in new List<string>(mValues.Keys))
				if (k.StartsWith(prefix, StringComparison.Ordinal))
					mValues.Remove(k);
		}

		public void RemoveDefault(string category, Type key, string id)
		{
			mValues.Remove(MakeKey(category, key, id));
		}

		public bool ShowInfoButtonDefault
		{
			get { return true; }
		}

		public Form TopLevelForm { get; set; }

		public Font DefaultUIFont
		{
			get { return Control.DefaultFont; }
		}

		public Font GetUIFont(float size, FontStyle style)
		{
			return new Font(Control.DefaultFont.FontFamily, size, style);
		}
	}
}
