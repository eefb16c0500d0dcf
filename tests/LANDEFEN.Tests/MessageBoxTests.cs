/*
 * Tests V12MessageBox by answering each box the way a user would. Ask starts a Windows Forms timer
 * and then runs the question. On a tick inside the box's modal loop, the timer finds the open
 * V12MessageBox and plays the test's step on it. Ask also adds to a running count of boxes seen,
 * so a test can show that a remembered answer or a server-mode answer came back with no box at
 * all.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class MessageBoxTests
	{
		/// <summary>Asks the question; when a message box opens, the user's part is played on it.
		/// Returns the answer and counts the boxes that opened.</summary>
		static DialogResult Ask(Func<DialogResult> question, Action<Form> user, ref int boxes)
		{
			int opened = 0;
			// A Windows Forms timer ticks through the message loop, so it keeps firing while the
			// modal box blocks inside question().
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				Form box = Application.OpenForms.OfType<V12MessageBox>().FirstOrDefault();
				if (box != null && box.Visible)
				{
					// The timer is stopped before the step runs, so each Ask acts on at most one
					// box and adds at most 1 to opened.
					timer.Stop();
					opened++;
					user(box);
				}
			};
			timer.Start();
			DialogResult answer = question();
			// If no box opened, the timer is still running here; disposing it stops its ticks from
			// acting on a box that a later call opens.
			timer.Dispose();
			boxes += opened;
			return answer;
		}

		static void Click(Form box, string label)
		{
			// The button text must match exactly; First throws if no button has that label.
			box.Controls.OfType<Button>().First(b => b.Text == label).PerformClick();
		}

		[Fact]
		public void DontShowAgainAnswersLaterQuestionsWithoutAsking()
		{
			using (ControlDefaults.Install(null))
			{
				int boxes = 0;
				Func<DialogResult> question = () => V12MessageBox.Show("Save the changes?", "Drawing", MessageBoxButtons.YesNo, "SaveQuestion");
				DialogResult first = Ask(question, box =>
				{
					// Ticks the box's only check box; UserInput.Raise calls its OnClick with empty
					// event args.
					UserInput.Raise(box.Controls.OfType<CheckBox>().Single(), "OnClick", EventArgs.Empty);
					Click(box, "Yes");
				}, ref boxes);
				Assert.Equal(DialogResult.Yes, first);
				Assert.Equal("Yes", V12MessageBox.ClickedButtonName);
				Assert.True(V12MessageBox.CheckDontShow("SaveQuestion"));

				// The step would click No, yet Yes comes back and the count stays 1: the answer
				// remembered for SaveQuestion is returned and no box is shown.
				Assert.Equal(DialogResult.Yes, Ask(question, box => Click(box, "No"), ref boxes));
				Assert.Equal(1, boxes);
			}
		}

		[Fact]
		public void ClosingWithoutAButtonGivesTheCautiousAnswer()
		{
			int boxes = 0;
			// Closing a YesNo box answers No; closing a YesNoCancel box answers Cancel.
			Assert.Equal(DialogResult.No, Ask(() => V12MessageBox.Show("Replace?", "Drawing", MessageBoxButtons.YesNo), box => box.Close(), ref boxes));
			Assert.Equal(DialogResult.Cancel, Ask(() => V12MessageBox.Show("Save?", "Drawing", MessageBoxButtons.YesNoCancel), box => box.Close(), ref boxes));
			Assert.Equal(DialogResult.No, Ask(() => V12MessageBox.Show("Replace?", "Drawing", MessageBoxButtons.YesNo), box => Click(box, "No"), ref boxes));
			Assert.Equal(3, boxes);
		}

		[Fact]
		public void OwnLabelsAnswerOkOrCancelAndNameTheButton()
		{
			int boxes = 0;
			string[] labels = { "Replace", "Keep both", "Skip" };
			// As the asserts trace it, Keep both (index 1) answers OK, and Skip (index 2) answers
			// Cancel, which is also the server-mode answer.
			Func<DialogResult> question = () => V12MessageBox.Show("The file exists.", "Copy", labels, 0, 2);
			Assert.Equal(DialogResult.OK, Ask(question, box => Click(box, "Keep both"), ref boxes));
			Assert.Equal("Keep both", V12MessageBox.ClickedButtonName);
			Assert.Equal(DialogResult.Cancel, Ask(question, box => Click(box, "Skip"), ref boxes));
			Assert.Equal(2, boxes);

			// In server mode nothing is shown and the cautious answer comes back.
			V12MessageBox.ServerMode = true;
			try
			{
				Assert.Equal(DialogResult.Cancel, Ask(question, box => Click(box, "Replace"), ref boxes));
				Assert.Equal(DialogResult.No, Ask(() => V12MessageBox.Show("Replace?", "Drawing", MessageBoxButtons.YesNo), box => Click(box, "Yes"), ref boxes));
			}
			finally
			{
				// ServerMode is static, so it is reset even when an assert fails; otherwise later
				// tests would get no boxes.
				V12MessageBox.ServerMode = false;
			}
			Assert.Equal(2, boxes);
		}
	}
}
