using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class FlyoutPanelTests
	{
		/// <summary>The defaults the host gives the controls (CustomControlDefaults.Manager).</summary>
		class Defaults : ICustomControlsDefaultsManager
		{
			readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

			public object GetDefault(string category, Type key, string id, object defaultValue)
			{
				object value;
				return mValues.TryGetValue(category + key + id, out value) ? value : defaultValue;
			}

			public void SetDefault(string category, Type key, string id, object value) { mValues[category + key + id] = value; }
			public bool HasDefault(string category, Type key) { return false; }
			public bool HasDefault(string category, Type key, string id) { return mValues.ContainsKey(category + key + id); }
			public void RemoveDefault(string category, Type key) { }
			public void RemoveDefault(string category, Type key, string id) { mValues.Remove(category + key + id); }
			public bool ShowInfoButtonDefault { get { return false; } }
			public Form TopLevelForm { get { return null; } }
			public Font DefaultUIFont { get { return Control.DefaultFont; } }
			public Font GetUIFont(float size, FontStyle style) { return new Font(Control.DefaultFont.FontFamily, size, style); }
		}

		[Fact]
		public void FlyoutShownWithoutActivationBecomesVisible()
		{
			if (CustomControlDefaults.Manager == null)
				CustomControlDefaults.Manager = new Defaults();
			using (Form main = new Form())
			{
				TextBox box = new TextBox();
				Button owner = new Button { Location = new Point(20, 40) };
				main.Controls.Add(box);
				main.Controls.Add(owner);
				main.Show();
				box.Focus();
				Application.DoEvents();
				using (FlyoutPanel flyout = new FlyoutPanel(owner) { Size = new Size(120, 80) })
				{
					flyout.Content = new Label { Text = "flyout" };
					// ShowFlyout shows the panel through Win32.ShowNoActivate.
					flyout.ShowFlyout(owner);
					Application.DoEvents();

					Assert.True(flyout.Visible);
					Assert.Same(main, flyout.Owner);
					// Not activated: the focus stays in the owner's form.
					Assert.True(box.Focused);
					Assert.False(flyout.ContainsFocus);

					flyout.HideFlyout();
					Application.DoEvents();
					Assert.False(flyout.Visible);
				}
			}
		}
	}
}
