using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// One image of an icon strip in the program's Resources folder. The strip is cut into
    /// width x height images by IconMan; ImageIndex picks the image that Bitmap returns.
    /// </summary>
    public class V12Icon
    {
        private ImageList mImageList;
        private int mImageIndex;
        private Bitmap mBitmap;

        public V12Icon(string file, int index, int width, int height)
        {
            mImageList = IconMan.GetImageList(file, width, height);
            mImageIndex = index;
        }

        public ImageList ImageList
        {
            get { return mImageList; }
        }

        public int ImageIndex
        {
            get { return mImageIndex; }
            set
            {
                mImageIndex = value;
                mBitmap = null;
            }
        }

        public Bitmap Bitmap
        {
            get
            {
                if (mBitmap == null)
                {
                    mBitmap = (Bitmap)mImageList.Images[mImageIndex];
                }
                return mBitmap;
            }
        }
    }
}
