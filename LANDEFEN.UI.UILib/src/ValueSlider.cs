/*
 * Extends a numeric slider so typed text is parsed with units through the scene document's length
 * converter, Enter is swallowed, and values are shown with DecimalPlaces digits in the current
 * culture.
 */
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.CoreImp;
using LANDEFEN.UI.CustomControls;
using System.Globalization;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Summary description for ValueSlider.
	/// </summary>
	public class ValueSlider : NumericSlider
	{
		/// <summary>
		/// Key for this class's own handler list in Events, hiding any inherited key of that name.
		/// </summary>
		private static new readonly object msTextBoxKeyPressedEvent = new object();

		public ValueSlider()
		{
		}

		public new event KeyPressEventHandler TextBoxKeyPressed
		{
			add
			{
				Events.AddHandler(msTextBoxKeyPressedEvent, value);
			}
			remove
			{
				Events.RemoveHandler(msTextBoxKeyPressedEvent, value);
			}
		}

		protected override void ParseEditText()
		{			
			try
			{
				// If parsing throws, the exception is ignored and Value stays as it was;
				// base.ParseEditText runs in every case.
				float num = UnitParser.Parse(NumericText, Core.Scene.Document.LengthConverter);
				this.Value = (decimal)num;
			}
			catch
			{
			}
			finally
			{
				base.ParseEditText();
			}
		}

		protected override void OnTextBoxKeyPressed(object source, KeyPressEventArgs e)
		{
			// Do not enter a newline character
			if (e.KeyChar == 13)
				e.Handled = true;

			// Enter has already been marked handled before subscribers see the key.
			KeyPressEventHandler handler = (KeyPressEventHandler)Events[msTextBoxKeyPressedEvent];
			if (handler != null)
			{
				handler(source, e);			
			}
		}

		protected override string GetNumberText(decimal num)
		{
			// Example: DecimalPlaces 2 gives format "F2", so 3.14159 shows as 3.14 with the
			// culture's decimal separator.
			return num.ToString("F" + DecimalPlaces.ToString(System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.CurrentCulture);
		}

	}
}
