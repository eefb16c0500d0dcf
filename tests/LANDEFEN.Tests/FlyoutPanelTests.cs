/*
 * Checks the flyout panel. Shown for an owner control, it becomes visible, owned by the owner's
 * form, without taking the focus, and it hides again. With a corner radius of 0 it still draws at
 * its set size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class FlyoutPanelTests
	{
		[Fact]
		public void FlyoutShownWithoutActivationBecomesVisible()
		{
			// Sets a defaults manager only when none is set; it stays set after the test.
			if (CustomControlDefaults.Manager == null)
				CustomControlDefaults.Manager = new ControlDefaults();
			using (Form main = new Form())
			{
				TextBox box = new TextBox();
				Button owner = new Button { Location = new Point(20, 40) };
				main.Controls.Add(box);
				main.Controls.Add(owner);
				main.Show();
				// The text box holds the focus before the flyout shows, so keeping it proves the
				// flyout was not activated.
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

		[Fact]
		public void AFlyoutWithSharpCornersShowsItsContent()
		{
			if (CustomControlDefaults.Manager == null)
				CustomControlDefaults.Manager = new ControlDefaults();
			using (Form main = new Form())
			{
				Button owner = new Button();
				main.Controls.Add(owner);
				main.Show();
				using (FlyoutPanel flyout = new FlyoutPanel(owner) { CornerRadius = 0 })
				{
					flyout.Content = new Label { Text = "flyout" };
					flyout.Size = new Size(120, 80);
					flyout.ShowFlyout(owner);
					Application.DoEvents();
					// Drawing to a bitmap runs the panel's painting with sharp corners.
					using (Bitmap picture = new Bitmap(flyout.Width, flyout.Height))
						flyout.DrawToBitmap(picture, new Rectangle(Point.Empty, flyout.Size));
					Assert.Equal(new Size(120, 80), flyout.Size);
				}
			}
		}
	}
}
