using System;
using System.ComponentModel;
using System.Reflection;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Numeric slider bound by name to one int property of the shared ColorForm.Document (Red,
    /// Green, Blue, Hue, Saturation or Luminance). A value set by the user is written to that
    /// property, and every ColorChanged of the document moves the slider to the property's value.
    /// </summary>
    public class ColorSliderButton : NumericSlider, ISupportInitialize
    {
        private string mBindingField;
        private PropertyInfo mBindingProperty;
        private ColorDocument mDocument;

        /// <summary>
        /// True between BeginInit and EndInit, and while the slider is being moved to the
        /// document's value. Values set then are not written back, so the designer's initial
        /// Value of 0 never overwrites the document's colour.
        /// </summary>
        private bool mInitializing;
        private bool mUpdatingFromDocument;

        public ColorSliderButton()
        {
            // Dispose removes this handler, so the shared document does not keep the slider alive.
            mDocument = ColorForm.Document;
            mDocument.ColorChanged += new ColorDocument.ColorChangedEventHandler(DocumentColorChangedHandler);
        }

        /// <summary>
        /// Name of the ColorDocument property the slider shows and edits.
        /// </summary>
        public string BindingField
        {
            get { return mBindingField; }
            set
            {
                mBindingField = value;
                mBindingProperty = string.IsNullOrEmpty(value) ? null : typeof(ColorDocument).GetProperty(value);
                ReadFromDocument();
            }
        }

        void ISupportInitialize.BeginInit()
        {
            mInitializing = true;
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
            mInitializing = false;
            // The designer's settings are in place; the slider now shows the document's value.
            ReadFromDocument();
        }

        protected override void OnValueChanged(EventArgs e)
        {
            // ValueChanged is raised first, so its handlers (the books page marks a typed edit)
            // run before the document reports the new colour.
            base.OnValueChanged(e);
            if (!mInitializing && !mUpdatingFromDocument && mBindingProperty != null)
            {
                // The document's setters ignore an unchanged value, so writing back the value the
                // document itself pushed raises no second ColorChanged.
                mBindingProperty.SetValue(mDocument, (int)Math.Round(Value), null);
            }
        }

        private void DocumentColorChangedHandler(ColorChangedEventArgs e)
        {
            ReadFromDocument();
        }

        private void ReadFromDocument()
        {
            if (mBindingProperty == null)
            {
                return;
            }

            mUpdatingFromDocument = true;
            try
            {
                Value = (int)mBindingProperty.GetValue(mDocument, null);
            }
            finally
            {
                mUpdatingFromDocument = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mDocument.ColorChanged -= new ColorDocument.ColorChangedEventHandler(DocumentColorChangedHandler);
            }
            base.Dispose(disposing);
        }
    }
}
