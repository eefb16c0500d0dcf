// The host's block conflict dialog of File > Merge; stands in for the host program; not part of the product.
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>Gives File > Merge the dialog that settles a block conflict.</summary>
	public class BlockConflictDialogFactory : IBlockSubstitutionConflictManagerFactory
	{
		public static void ClassInit(Type thisType)
		{
			Core.RegisterService(typeof(IBlockSubstitutionConflictManagerFactory), new BlockConflictDialogFactory());
		}

		public override Document.BlockSubstutitionConflict CreateBlockSubstitutionConflictDialog()
		{
			return new BlockConflictDialog();
		}
	}

	/// <summary>
	/// Shows the drawing's block and the merged block of the same ID side by side (name and
	/// thumbnail) and asks which one to keep; closing the dialog keeps the drawing's.
	/// </summary>
	public class BlockConflictDialog : Document.BlockSubstutitionConflict
	{
		public override bool KeepDocumentBlock(BlockDefinition documentBlock, BlockDefinition mergedBlock)
		{
			using (Form form = new Form())
			{
				form.Text = "Block Conflict";
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.ClientSize = new Size(360, 264);
				Label question = new Label();
				question.Text = "The merged drawing has a block with the ID of the block \"" + documentBlock.Name +
					"\" of this drawing, but the two differ. Which block do you keep?";
				question.SetBounds(10, 10, 340, 50);
				form.Controls.Add(question);
				AddChoice(form, 10, "This drawing's: " + documentBlock.Name, documentBlock, "Keep This Drawing's", DialogResult.Yes);
				AddChoice(form, 190, "Merged: " + mergedBlock.Name, mergedBlock, "Use the Merged", DialogResult.No);
				return form.ShowDialog(App.TopLevelForm) != DialogResult.No;
			}
		}

		private static void AddChoice(Form form, int left, string text, BlockDefinition block, string answer, DialogResult result)
		{
			Label name = new Label();
			name.Text = text;
			name.SetBounds(left, 66, 160, 18);
			PictureBox picture = new PictureBox();
			picture.Image = BlocksPalette.Thumbnail(block, 120);
			picture.SetBounds(left + 20, 86, 120, 120);
			Button button = new Button();
			button.Text = answer;
			button.DialogResult = result;
			button.SetBounds(left, 222, 160, 28);
			form.Controls.AddRange(new Control[] { name, picture, button });
		}
	}
}
