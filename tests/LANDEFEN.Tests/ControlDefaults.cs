using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.Tests
{
	/// <summary>The defaults the host gives the controls (CustomControlDefaults.Manager), kept in memory.</summary>
	class ControlDefaults : ICustomControlsDefaultsManager
	{
		readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

		public object GetDefault(string category, Type key, string id, object defaultValue)
		{
			object value;
			return mValues.TryGetValue(category + key + "|" + id, out value) ? value : defaultValue;
		}

		public void SetDefault(string category, Type key, string id, object value) { mValues[category + key + "|" + id] = value; }
		public bool HasDefault(string category, Type key) { return false; }
		public bool HasDefault(string category, Type key, string id) { return mValues.ContainsKey(category + key + "|" + id); }
		public void RemoveDefault(string category, Type key) { }
		public void RemoveDefault(string category, Type key, string id) { mValues.Remove(category + key + "|" + id); }
		public bool ShowInfoButtonDefault { get { return false; } }
		public Form TopLevelForm { get; set; }
		public Font DefaultUIFont { get { return Control.DefaultFont; } }
		public Font GetUIFont(float size, FontStyle style) { return new Font(Control.DefaultFont.FontFamily, size, style); }

		/// <summary>Hands the controls a fresh manager (with the given main window) until disposed,
		/// then gives back the one they had.</summary>
		public static IDisposable Install(Form topLevelForm)
		{
			return new Scope(new ControlDefaults { TopLevelForm = topLevelForm });
		}

		sealed class Scope : IDisposable
		{
			readonly ICustomControlsDefaultsManager mPrevious = CustomControlDefaults.Manager;
			public Scope(ControlDefaults defaults) { CustomControlDefaults.Manager = defaults; }
			public void Dispose() { CustomControlDefaults.Manager = mPrevious; }
		}
	}

	/// <summary>What the user's mouse and keys give a control: its own On... handlers.</summary>
	static class UserInput
	{
		public static void Mouse(Control control, string handler, MouseButtons button, int x, int y)
		{
			Raise(control, "OnMouse" + handler, new MouseEventArgs(button, 1, x, y, 0));
		}

		/// <summary>Press at one point, move to another and release there.</summary>
		public static void Drag(Control control, MouseButtons button, Point from, Point to)
		{
			Mouse(control, "Down", button, from.X, from.Y);
			Mouse(control, "Move", button, (from.X + to.X) / 2, (from.Y + to.Y) / 2);
			Mouse(control, "Move", button, to.X, to.Y);
			Mouse(control, "Up", button, to.X, to.Y);
		}

		/// <summary>The first control under the parent of the type (and the match, when given).</summary>
		public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
		{
			return ModalSteps.All(parent).OfType<T>().FirstOrDefault(c => match == null || match(c));
		}

		/// <summary>The control of the given name (or, with a title, the one whose Title property
		/// has it) anywhere under the parent.</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				PropertyInfo title = child.GetType().GetProperty("Title");
				bool named = child.Name == name || (title != null && Equals(title.GetValue(child, null), name));
				Control found = named ? child : Find<Control>(child, name);
				if (found != null)
					return (T)found;
			}
			return null;
		}

		public static void Raise(Control control, string handler, EventArgs e)
		{
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}
	}
}
