namespace LANDEFEN.UI.CustomControls.CommonTabControl
{

    using System.Drawing;

    /// <summary>
    /// For every header drawing operation, it's necessary to create a <see cref="CustomDrawContext"/> as parameter.
    /// </summary>
    public class CustomDrawContext
    {
        /// <summary>
        /// Holds drawing objects supplied by the caller. Nothing here creates or disposes them, so
        /// the caller keeps ownership and must keep them alive while drawing.
        /// </summary>
        private Graphics mGraphics;
        private Rectangle mBounds;
        private Font mFont;
        private StringFormat mStringFormat;
        private Brush mBrush;


        /// <summary>
        ///  Initializes a new instance of the <see cref="T:CustomDrawContext"/> class.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="font">The font.</param>
        /// <param name="format">The format.</param>
        /// <param name="brush">The brush.</param>
        public CustomDrawContext(Graphics g, Rectangle bounds, Font font, StringFormat format, Brush brush)
        {
            mGraphics = g;
            mBounds = bounds;
            mFont = font;
            mStringFormat = format;
            mBrush = brush;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CustomDrawContext"/> class.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="font">The font.</param>
        /// <param name="format">The format.</param>
        /// <param name="brush">The brush.</param>
        public CustomDrawContext(Graphics g, RectangleF bounds, Font font, StringFormat format, Brush brush)
        {
            mGraphics = g;
            // The cast truncates fractions toward zero. For example, X 2.7 and Width 10.9 become 2
            // and 10, so the area can lose up to a pixel at an edge.
            mBounds = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            mFont = font;
            mStringFormat = format;
            mBrush = brush;
        }

        /// <summary>
        /// Get the Graphics.
        /// </summary>
        /// <value>The Graphics.</value>
        public Graphics Graphics
        {
            get { return mGraphics; }
        }

        /// <summary>
        /// Get the bounds.
        /// </summary>
        /// <value>The bounds.</value>
        public Rectangle Bounds
        {
            get { return mBounds; }
        }

        /// <summary>
        /// Gets the font.
        /// </summary>
        /// <value>The font.</value>
        public Font Font
        {
            get { return mFont; }
        }

        /// <summary>
        /// Gets the string format.
        /// </summary>
        /// <value>The StringFormat.</value>
        public StringFormat StringFormat
        {
            get { return mStringFormat; }
        }

        /// <summary>
        /// Gets the brush.
        /// </summary>
        /// <value>The brush.</value>
        public Brush Brush
        {
            get { return mBrush; }
        }


        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void DrawText(string text)
        {
            // Draws with the stored font, brush, bounds and format. The overloads below swap one
            // or two of these for a single call and leave the stored values unchanged.
            Graphics.DrawString(text, mFont, mBrush, mBounds, mStringFormat);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="bounds">The bounds.</param>
        public void DrawText(string text, Rectangle bounds)
        {
            Graphics.DrawString(text, mFont, mBrush, bounds, mStringFormat);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        public void DrawText(string text, Font font)
        {
            Graphics.DrawString(text, font, mBrush, mBounds, mStringFormat);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="stringFormat">The string format.</param>
        public void DrawText(string text, StringFormat stringFormat)
        {
            Graphics.DrawString(text, mFont, mBrush, mBounds, stringFormat);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="stringFormat">The string format.</param>
        public void DrawText(string text, Font font, StringFormat stringFormat)
        {
            Graphics.DrawString(text, font, mBrush, mBounds, stringFormat);
        }

        /// <summary>
        /// Draws the image.
        /// </summary>
        /// <param name="image">The image.</param>
        public void DrawImage(Image image)
        {
            // The image is stretched to fill the stored bounds, and its aspect ratio is not kept.
            Graphics.DrawImage(image, mBounds);
        }

        /// <summary>
        /// Draws the image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="bounds">The bounds.</param>
        public void DrawImage(Image image, Rectangle bounds)
        {
            Graphics.DrawImage(image, bounds);
        }
    }
}
