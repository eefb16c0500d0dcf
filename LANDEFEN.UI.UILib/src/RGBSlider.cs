/*
 * Makes both the swatch click and the dialog button open a modal color form seeded with the
 * slider's color. While the form is open, the slider previews changes live when in-canvas preview
 * is on. It keeps the chosen color on OK, and the base handlers run only after the form closes.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls.BaseRGBSlider;
using LANDEFEN.UI.UILib.ColorUILib;


namespace LANDEFEN.UI.UILib
{
    public class RGBSlider : BaseRGBSlider
    {
        protected override void ClikOnColorSwatch(object sender, EventArgs e)
        {
            SelectedColorFromColorDialog();
            base.ClikOnColorSwatch(sender, e);
        }

        protected override void OpenColorDialogButtonClick(object sender, EventArgs e)
        {

            SelectedColorFromColorDialog();
            base.OpenColorDialogButtonClick(sender, e);
        }

        private void SelectedColorFromColorDialog()
        {
            using (ColorForm colorDialog = new ColorForm())
            {
                // The form's static document is seeded with the slider color as both original and
                // current value.
                ColorForm.Document.OriginalColor = this.Color;
                ColorForm.Document.CurrentColor = this.Color;

                colorDialog.PreviewInCanvasEnabled = true;
                colorDialog.ColorChanged += ColorFormColorChanged;
                colorDialog.PreviewOptionChanged += ColorFormPreviewOptionChanged;

                FColor base_color = this.Color;
                if (colorDialog.ShowForm() == DialogResult.OK)
                {
                    base_color = colorDialog.CurrentColor;
                }
                // On cancel, the color captured before showing the form is written back, undoing
                // any live preview the handlers below applied.
                this.Color = base_color;
            }
        }

        private void ColorFormPreviewOptionChanged(object sender, EventArgs e)
        {
            ColorForm colorDialog = (ColorForm)sender;
            // Turning preview off restores the original color; turning it on applies the current
            // one.
            FColor color = colorDialog.OriginalColor;
            if (colorDialog.PreviewInCanvas)
            {
                color = colorDialog.CurrentColor;
            }

            this.Color = color;
        }

        private void ColorFormColorChanged(object sender, EventArgs e)
        {
            ColorForm colorDialog = (ColorForm)sender;
            if (colorDialog.PreviewInCanvas)
            {
                this.Color = colorDialog.CurrentColor;
            }
        }
    }
}
