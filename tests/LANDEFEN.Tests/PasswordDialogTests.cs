using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class PasswordDialogTests
	{
		static T Find<T>(Control parent, string name) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				Control found = child.Name == name ? child : Find<Control>(child, name);
				if (found != null)
					return (T)found;
			}
			return null;
		}

		[Fact]
		public void OkGivesTheTypedPassword()
		{
			using (ControlDefaults.Install(null))
			using (PasswordDialog dialog = new PasswordDialog("Protected file"))
			{
				dialog.Show();
				TextBox box = Find<TextBox>(dialog, "mPasswordTextBox");
				Button ok = Find<Button>(dialog, "mOKButton");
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
				dialog.Message = PasswordDialog.PasswordTryAgainMessage;
				dialog.Show();
				Assert.Equal(PasswordDialog.PasswordTryAgainMessage, Find<Label>(dialog, "mMessageLabel").Text);
				Find<TextBox>(dialog, "mPasswordTextBox").Text = "wrong";
				Find<Button>(dialog, "mCancelButton").PerformClick();
				Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
				Assert.Null(dialog.Password);
			}
		}
	}
}
