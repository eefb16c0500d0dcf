using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {
  /// <summary>
  /// 通过images转换补丁
  /// http://www.eggheadcafe.com/articles/20070206.asp
  /// </summary>
  public class RtfConverter {

    /// <summary>
    /// Image sizes are turned into RTF units: twips (1440 per inch) for \picwgoal and \pichgoal,
    /// and hundredths of a millimetre (2540 per inch) for \picw and \pich.
    /// </summary>
    static readonly int HMM_PER_INCH = 2540;
    static readonly int TWIPS_PER_INCH = 1440;

    private const int MM_ANISOTROPIC = 8;

    [DllImport("gdi32.dll")]
    private static extern bool DeleteEnhMetaFile(IntPtr hemf);


    /// <summary>
    /// ConvertTextToRtf
    /// </summary>
    /// <remarks>
    /// rtf默认格式为
    /// {\colortbl ;\red0\green0\blue0;}
    /// \viewkind4\uc1\pard\f0\fs18 \sl-180\b\cf0 RGD14\b0 FA ,D6-D7 LAT(XR),  \par
    /// RGD14FA ,D6-D7 LAT(XR),
    /// RGD14FA ,D6-D7 LAT(XR),
    /// </remarks>
    public static string ConvertTextToRtf(string contentText,Font font,Color foreColor) {
      ThrowHelper.CheckStringNullOrEmpty(contentText,"contentText");
      ThrowHelper.CheckArgumentNull(font,"font");
      ThrowHelper.CheckArgumentNull(foreColor,"foreColor");

      string rtfStr = string.Empty;
      // A temporary RichTextBox produces the RTF header, font table and colour table for the text.
      using (RichTextBox rtb = new RichTextBox()) {
        rtb.Text = contentText;
        rtb.Font = font;
        rtb.ForeColor = foreColor;

        rtfStr = rtb.Rtf;
      }
      return rtfStr;
    }

    /// <summary>
    /// ConvertImagesToRTF
    /// </summary>
    /// <remarks>
    /// 转换后的字符串如下所示：
    /// {\rtf1\ansi\ansicpg936\deff0\deflang2052{\fonttbl{\f0\fnil\fcharset134 \'cb\'ce\'cc\'e5;}}{\pict 
    /// \wmetafile8\picw240\pich123\picwgoal4000\pichgoal2052
    ///01000900000346000000000345000000000345000000000345000000000345000000000345000000000345000000000345000000
    ///00034500000000034500000000034500000000034500000000034500000000034500000000034500000000034500000000034500
    ///00000000034d000000000345000000000300000000000345000000000345000000000345000000000345000000000345 } \par 
    ///}
    /// </remarks>
    public static string ConvertImagesToRTF(Image[] images) {
      // An empty array is rejected because the method needs at least one tag to replace.
      ThrowHelper.CheckArgumentNull(images,"images");
      if (images.Length == 0) {
        throw new Exception("images cannot be empty!");
      }

      string rtfStr = string.Empty;
      StringBuilder sb = new StringBuilder();
      for (int i = 0;i < images.Length;i++) {
        // Produces "<img0><img1>..." so that each image appears once, in array order.
        sb.Append("<img" + i.ToString() + ">");
      }

      using (RichTextBox rtb = new RichTextBox()) {
        rtfStr = ConvertTextImageToRtf(sb.ToString(),images,rtb.Font,rtb.ForeColor);
      }
      return rtfStr;
    }

    /// <summary>
    /// Converts a string that contains text and &lt;img&gt; tags to RTF format.
    ///</summary>
    /// <param name="contents">The text to convert, with embedded &lt;img&gt; tags.</param>
    /// <param name="images">An array where each item is an image that corresponds to an
    ///&lt;img&gt; tag in the text. The first image corresponds to the &lt;img0&gt; tag, the
    ///next to &lt;img1&gt; and so on.</param>
    /// <remarks>
    /// 转换后的字符串如下所示：
    /// {\rtf1\ansi\ansicpg936\deff0\deflang2052{\fonttbl{\f0\fnil\fcharset134 \'cb\'ce\'cc\'e5;}}{\pict 
    /// \wmetafile8\picw240\pich123\picwgoal4000\pichgoal2052
    ///01000900000346000000000345000000000345000000000345000000000345000000000345000000000345000000000345000000
    ///00034500000000034500000000034500000000034500000000034500000000034500000000034500000000034500000000034500
    ///00000000034d000000000345000000000300000000000345000000000345000000000345000000000345000000000345 } \par 
    ///}
    /// </remarks>
    public static string ConvertTextImageToRtf(string contents,
                                              Image[] images,
                                              Font font,
                                              Color foreColor) {
      ThrowHelper.CheckStringNullOrEmpty(contents,"contents");
      ThrowHelper.CheckArgumentNull(font,"font");
      ThrowHelper.CheckArgumentNull(foreColor,"foreColor");

      //convert the text to RTF format.
      string rtfStr = ConvertTextToRtf(contents,font,foreColor);

      // Now find each <img...> tag and replace it with an image in RTF
      Regex r = new Regex("<img[0-9]*>");
      Match m = r.Match(rtfStr);

      if(!m.Success)
        return rtfStr;

      StringBuilder builder = new StringBuilder();

      int ch = 0;
      while (m.Success) {
        // Copies the RTF between the previous tag and this one unchanged.
        builder.Append(rtfStr.Substring(ch,m.Index - ch));  

        int imgIndex = GetImageIndex(m.Value);
        if(imgIndex < 0 || imgIndex >= images.Length)
          throw new Exception("image name format invalidate");

        Image image = images[imgIndex];
        // Example: a 96-pixel-high image at 96 dpi gives 1 inch, which is 1440 twips and 2540
        // hundredths of a millimetre.
        double height = image.Height / image.HorizontalResolution * TWIPS_PER_INCH;
        double width = image.Width / image.VerticalResolution * TWIPS_PER_INCH;
        double hMM = image.Height / image.VerticalResolution * HMM_PER_INCH;
        double wMM = image.Width / image.VerticalResolution * HMM_PER_INCH;

        builder.Append(@"{\pict");
        builder.Append(@"\wmetafile8");
        builder.Append(@"\picw" + (int)wMM);
        builder.Append(@"\pich" + (int)hMM);
        builder.Append(@"\picwgoal" + (int)width);
        builder.Append(@"\pichgoal" + (int)height + @" ");

        string imageStr = ConvertImageToRTFImp(images[imgIndex]);
        builder.Append(imageStr);

        builder.Append("}");

        // Move past the tag; whatever follows the last tag is appended after the loop.
        ch = m.Index + m.Length;
        m = m.NextMatch();
      }

      if(ch < rtfStr.Length) {
        builder.Append(rtfStr.Substring(ch,rtfStr.Length - ch));
      }

      return builder.ToString();
    }

    /// <summary>
    /// Reads the digits after "img", so "&lt;img12&gt;" gives 12. With no digits, TryParse fails
    /// and the result is -1.
    /// </summary>
    private static int GetImageIndex(string imageName) {
      imageName = imageName.ToLower();
      StringBuilder sb = new StringBuilder();
      int imageIndex = -1;

      string imageKeyStr = "img";
      int ch = imageName.IndexOf(imageKeyStr);
      ch += imageKeyStr.Length;
      while (char.IsDigit(imageName[ch])) {
        sb.Append(imageName[ch].ToString());
        ch++;
      }
      int.TryParse(sb.ToString(),out imageIndex);

      return imageIndex;
    }

    /// <summary>
    /// Redraws the image into an EMF, converts it to WMF bytes through GDI+, and returns them as
    /// uppercase hex for the \wmetafile8 picture body.
    /// </summary>
    private static string ConvertImageToRTFImp(Image image) {
      ThrowHelper.CheckArgumentNull(image,"image");

      StringBuilder builder = null;
      MemoryStream stream = null;
      Graphics graphics = null;
      Metafile metaFile = null;

      try {
        builder = new StringBuilder();
        stream = new MemoryStream();

        using (graphics=Graphics.FromImage(image)) {
          IntPtr hdc = graphics.GetHdc();
          // The metafile takes its reference device from the image's own graphics context.
          metaFile = new Metafile(stream,hdc);
          graphics.ReleaseHdc(hdc);
        }
        using (graphics = Graphics.FromImage(metaFile)) {
          graphics.DrawImage(image,new Rectangle(0,0,image.Width,image.Height));
        }

        //get a imageMetaFileHandle that can be used to renger this Meta image into WMF format image
        IntPtr imageMetaFileHandle = metaFile.GetHenhmetafile();

        //use GdipEmfToWmfBits lengthy format required for the object
        uint bufferSize = Win32.GdipEmfToWmfBits(imageMetaFileHandle,0,null,
                                                 MM_ANISOTROPIC,
                                                 0);

        //Create the byte array of the buffer size
        byte[] buffer = new byte[(long)bufferSize];

        //Convert this Image Meta in WMF format to ByteArray and save the result into buffer
        Win32.GdipEmfToWmfBits(imageMetaFileHandle,
                               bufferSize,
                               buffer,
                               MM_ANISOTROPIC,
                               0);
        DeleteEnhMetaFile(imageMetaFileHandle);

        //pass the buffer element to RTF object
        for (int i = 0;i < buffer.Length;i++) {
          builder.Append(string.Format("{0:X2}",buffer[i]));
        }
        return builder.ToString();
      } finally {
        //release all resource
        if(graphics!=null)
          graphics.Dispose();
        if(metaFile!=null)
          metaFile.Dispose();
        if(stream!=null)
          stream.Close();
      }
    }
  }
}
