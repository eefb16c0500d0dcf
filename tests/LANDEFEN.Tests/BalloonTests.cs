/*
 * Checks how BalloonForm is placed and drawn. Setting Content disposes the earlier content,
 * Activate(true) shows the balloon beside StemPoint without taking the focus, and Activate(false)
 * hides it. The second test anchors the stem to each side with a middle grip and checks that the
 * middle of that side lands on the stem point.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class BalloonTests
	{
		[Fact]
		public void BalloonShowsAtItsStemWithoutTakingTheFocus()
		{
			using (Form main = new Form())
			using (BalloonForm balloon = new BalloonForm())
			{
				TextBox box = new TextBox();
				main.Controls.Add(box);
				main.Show();
				box.Focus();
				Label first = new Label { Size = new Size(100, 30) };
				balloon.Content = first;
				Label content = new Label { Size = new Size(220, 48) };
				balloon.Content = content;
				Assert.True(first.IsDisposed);

				balloon.StemPoint = new Point(500, 300);
				balloon.Activate(true);
				Application.DoEvents();
				Assert.True(balloon.Visible);
				Assert.True(box.Focused);
				// The stem grips the top side near its start (radius 16 + 4): the tip is the point.
				Assert.Equal(new Point(480, 300), balloon.Location);
				// (20, 4) lies inside the shape just below the stem tip, while the corner pixel
				// (2, 2) falls outside the rounded outline.
				Assert.True(balloon.Region.IsVisible(20, 4));
				Assert.False(balloon.Region.IsVisible(2, 2));
				// The outline is one pixel wide: black on the edge, the balloon's colour inside.
				using (Bitmap picture = new Bitmap(balloon.Width, balloon.Height))
				{
					balloon.DrawToBitmap(picture, new Rectangle(Point.Empty, balloon.Size));
					Assert.Equal(Color.Black.ToArgb(), picture.GetPixel(1, 48).ToArgb());
					Assert.Equal(balloon.BackColor.ToArgb(), picture.GetPixel(3, 48).ToArgb());
				}

				balloon.Activate(false);
				Assert.False(balloon.Visible);
			}
		}

		[Fact]
		public void EachSidePutsTheBalloonBeyondTheStemPoint()
		{
			using (BalloonForm balloon = new BalloonForm())
			{
				balloon.Content = new Label { Size = new Size(220, 48) };
				balloon.StemPoint = new Point(500, 300);
				balloon.GripPosition = GripPositions.Middle;
				// Activate places the balloon for the current side and grip.
				Point[] tips = new Point[4];
				AnchorSides[] sides = { AnchorSides.Top, AnchorSides.Bottom, AnchorSides.Left, AnchorSides.Right };
				for (int i = 0; i < 4; i++)
				{
					balloon.AnchorSide = sides[i];
					balloon.Activate(true);
					Rectangle r = balloon.Bounds;
					// Each index picks the middle of the edge that carries the stem: the top edge
					// for Top, the bottom for Bottom, the left for Left and the right for Right.
					// The balloon therefore lies on the far side of the point.
					tips[i] = new[] { new Point(r.Left + r.Width / 2, r.Top), new Point(r.Left + r.Width / 2, r.Bottom),
						new Point(r.Left, r.Top + r.Height / 2), new Point(r.Right, r.Top + r.Height / 2) }[i];
				}
				Assert.All(tips, tip => Assert.Equal(new Point(500, 300), tip));
				// Last grips the far end of the side.
				balloon.GripPosition = GripPositions.Last;
				balloon.Activate(true);
				// The loop left AnchorSide at Right, so with the Last grip the stem sits on the
				// right edge 20 pixels above the bottom. This mirrors the 20-pixel offset from the
				// start seen in the first test.
				Assert.Equal(new Point(500, 300), new Point(balloon.Right, balloon.Bottom - 20));
			}
		}
	}
}
