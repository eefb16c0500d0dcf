/*
 * Tests how UIColorManager stores colours and blends, using ControlDefaults.Install and the
 * defaults kept in CustomControlDefaults.Manager. The first test changes a colour and checks that
 * the stored alpha is kept. It then re-registers the saved default under a new name, as a later
 * start would. The second test covers duplicate registration, the UseWindowsColors switch, and
 * blends read back from stored strings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class UIColorTests
	{
		static string NewName() { return "Test." + Guid.NewGuid().ToString("N"); }

		[Fact]
		public void ChangedColourIsKeptForTheNextStart()
		{
			using (ControlDefaults.Install(null))
			{
				// Captured so the finally block can put the shared saved default back for other
				// tests.
				Color before = UIColorManager.GetColor("GroupBorderColor");
				try
				{
					UIColorManager.SetColor("GroupBorderColor", Color.FromArgb(10, 200, 30, 40));
					// The stored alpha stays; only red, green and blue change.
					Assert.Equal(Color.FromArgb(before.A, 200, 30, 40), UIColorManager.GetColor("GroupBorderColor"));
					// The pen from GetPen must follow the changed colour too.
					Assert.Equal(Color.FromArgb(before.A, 200, 30, 40), UIColorManager.GetPen("GroupBorderColor").Color);

					// What was saved is what the next start registers the colour from.
					object saved = CustomControlDefaults.Manager.GetDefault("Colors", typeof(UIColorManager), "GroupBorderColor", null);
					string next = NewName();
					// The saved value goes under a new name before RegisterColor. The registered
					// colour then comes from that default, not from the Color.Black passed in.
					CustomControlDefaults.Manager.SetDefault("Colors", typeof(UIColorManager), next, saved);
					UIColorManager.RegisterColor(next, "Test", "Next start", Color.Black);
					Assert.Equal(Color.FromArgb(before.A, 200, 30, 40), UIColorManager.GetColor(next));
				}
				finally
				{
					UIColorManager.SetColor("GroupBorderColor", before);
				}
			}
		}

		[Fact]
		public void WindowsColoursAndStoredBlendsReplaceTheBuiltInOnes()
		{
			using (ControlDefaults.Install(null))
			{
				string own = NewName(), themed = NewName(), blend = NewName(), broken = NewName();
				UIColorManager.RegisterColor(own, "Test", "Own", Color.Red);
				// Only this entry gets a Windows colour, so only it changes while UseWindowsColors
				// is on.
				UIColorManager.RegisterColor(themed, "Test", "Themed", Color.Red, SystemColors.Control);
				Assert.Throws<ArgumentException>(() => UIColorManager.RegisterColor(own, "Test", "Again", Color.Blue));
				UIColorManager.UseWindowsColors = true;
				try
				{
					Assert.Equal(SystemColors.Control.ToArgb(), UIColorManager.GetColor(themed).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), UIColorManager.GetColor(own).ToArgb());
				}
				finally
				{
					// UseWindowsColors is set on the type, so it is reset even if an assert fails.
					UIColorManager.UseWindowsColors = false;
				}
				Assert.Equal(Color.Red.ToArgb(), UIColorManager.GetColor(themed).ToArgb());

				ColorBlend builtIn = new ColorBlend { Colors = new[] { Color.White, Color.Black }, Positions = new[] { 0f, 1f } };
				// The stored form is colours as R,G,B separated by '|', then '*', then positions.
				// Here that gives three colours at 0, 0.5 and 1, the middle one being 4,5,6.
				CustomControlDefaults.Manager.SetDefault("Colors", typeof(UIColorManager), blend, "1,2,3|4,5,6|7,8,9*0,0.5,1");
				CustomControlDefaults.Manager.SetDefault("Colors", typeof(UIColorManager), broken, "1,x,3|4,5,6*0,1");
				UIColorManager.RegisterColor(blend, "Test", "Stored", builtIn);
				UIColorManager.RegisterColor(broken, "Test", "Unreadable", builtIn);
				ColorBlend stored = UIColorManager.GetColorEntry(blend).ColorBlend;
				Assert.Equal(new[] { 0f, 0.5f, 1f }, stored.Positions);
				Assert.Equal(Color.FromArgb(4, 5, 6), stored.Colors[1]);
				Assert.Same(builtIn, UIColorManager.GetColorEntry(broken).ColorBlend);
			}
		}
	}
}
