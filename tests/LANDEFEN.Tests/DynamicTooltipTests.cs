/*
 * Checks the tooltip form. Once shown for a control, it stays while the pointer is within
 * DismissBorder pixels of it and closes when the pointer goes further. It is placed so it stays on
 * the screen, with the control's form as its owner.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class DynamicTooltipTests
	{
		[Fact]
		public void TipStaysWhileThePointerIsNearAndClosesWhenItMovesAway()
		{
			// A manual position fixes where the main window lands, and so where the tip and the
			// pointer land on the screen.
			using (Form main = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), ClientSize = new Size(600, 400) })
			using (DynamicTooltip tip = new DynamicTooltip { Size = new Size(200, 60), DismissBorder = 25 })
			{
				Button owner = new Button { Location = new Point(20, 20), Size = new Size(100, 30) };
				main.Controls.Add(owner);
				List<bool> shown = new List<bool>();
				int step = 0;
				// Asserting in the timer would stop the message loop, so what it sees is kept.
				Timer timer = new Timer { Interval = 300 };
				timer.Tick += delegate
				{
					// The pointer is moved over the main window, first within the border, then past it.
					if (step == 0)
					{
						tip.Show(owner, new Point(0, 32));
						shown.Add(tip.Location == owner.PointToScreen(new Point(0, 32)));
						// 15 pixels right of the tip is inside the 25-pixel border.
						Cursor.Position = new Point(tip.Right + 15, tip.Top + 20);
					}
					else if (step == 1)
					{
						shown.Add(tip.Visible);
						// 100 pixels right is past the border, so the next tick should find the
						// tip hidden.
						Cursor.Position = new Point(tip.Right + 100, tip.Top + 20);
					}
					else
					{
						shown.Add(tip.Visible);
						timer.Stop();
						main.Close();
					}
					step++;
				};
				main.Shown += delegate { timer.Start(); };
				main.ShowDialog();
				Assert.Equal(new[] { true, true, false }, shown);
			}
		}

		[Fact]
		public void TipIsKeptOnTheScreen()
		{
			using (Form main = new Form())
			using (DynamicTooltip tip = new DynamicTooltip { Size = new Size(200, 60) })
			{
				main.Show();
				// Asked for a point far off the screen, the tip is pushed back so its bottom-right
				// corner meets the virtual screen's width and height.
				tip.Show(main, new Point(5000, 5000));
				Rectangle screen = SystemInformation.VirtualScreen;
				Assert.Equal(new Point(screen.Width - 200, screen.Height - 60), tip.Location);
				Assert.Same(main, tip.Owner);
				tip.Close();
			}
		}
	}
}
