/*
 * Drives the password dialog on its own, without the shared program. Each test installs control
 * defaults for the span of a using block and shows the dialog. It then reaches the dialog's named
 * controls through UserInput.Find and checks the DialogResult and Password left after OK or
 * Cancel.
 */
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class PasswordDialogTests
	{
		[Fact]
		public void OkGivesTheTypedPassword()
		{
			using (ControlDefaults.Install(null))
			using (PasswordDialog dialog = new PasswordDialog("Protected file"))
			{
				dialog.Show();
				TextBox box = UserInput.Find<TextBox>(dialog, "mPasswordTextBox");
				Button ok = UserInput.Find<Button>(dialog, "mOKButton");
				// OK stays disabled while the box is empty; typing into it is what enables the
				// button.
				Assert.False(ok.Enabled);
				box.Text = "secret";
				Assert.True(ok.Enabled);

				ok.PerformClick();
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
				Assert.Equal("secret", dialog.Password);
				// The box is emptied, which turns OK off until something is typed again.
				Assert.Equal("", box.Text);
				Assert.False(ok.Enabled);
			}
		}

		[Fact]
		public void CancelGivesNoPasswordAndASecondTryShowsItsMessage()
		{
			using (ControlDefaults.Install(null))
			using (PasswordDialog dialog = new PasswordDialog("Protected file"))
			{
				// The message is set before Show, and the label is expected to carry it once the
				// dialog is open.
				dialog.Message = PasswordDialog.PasswordTryAgainMessage;
				dialog.Show();
				Assert.Equal(PasswordDialog.PasswordTryAgainMessage, UserInput.Find<Label>(dialog, "mMessageLabel").Text);
				UserInput.Find<TextBox>(dialog, "mPasswordTextBox").Text = "wrong";
				UserInput.Find<Button>(dialog, "mCancelButton").PerformClick();
				Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
				// Cancel leaves Password null even though text was typed, so the typed text is not
				// passed on.
				Assert.Null(dialog.Password);
			}
		}
	}
}
