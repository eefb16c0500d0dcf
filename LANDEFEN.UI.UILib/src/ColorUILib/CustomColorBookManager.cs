/*
 * Holds the user-defined color books as a named object in the scene document's custom objects,
 * where ColorDocument finds it by the name "ColorBook" and creates it when absent. SaveObjectData
 * and LoadObjectData write and read the name, the handle and the book list under the keys "Name",
 * "Handle" and "BookList". The nested TypeMatcher maps objects recorded under the
 * CustomControls.ColorUI type name onto this class.
 */
using System.Collections.Generic;
using System.Text;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Kernel.V12Interfaces;
using System.Reflection;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class CustomColorBookManager : IOSupport, INamedObject, IHandleProvider
    {
        private Handle mHandle;
        private List<ColorBook> mUserDefinedColorBooks;
        private string mName;

        public CustomColorBookManager()
        {
            mUserDefinedColorBooks = new List<ColorBook>();
        }

        public List<ColorBook> UserDefinedColorBooks
        {
            get { return mUserDefinedColorBooks; }
            set { mUserDefinedColorBooks = value; }
        }

        #region INamedObject Members

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        #endregion
        #region IOSupport Members

        public void SaveObjectData(IOProvider info)
        {
            Core.TypeManager.CallBaseMethod(this, MethodInfo.GetCurrentMethod(), info);
            info.AddString("Name", mName);
            info.AddObject("Handle", mHandle);

            System.Collections.ArrayList list = new System.Collections.ArrayList(mUserDefinedColorBooks);
            info.AddObject("BookList", list);
        }

        public void LoadObjectData(IOProvider info)
        {
            Core.TypeManager.CallBaseMethod(this, MethodInfo.GetCurrentMethod(), info);

            mName = info.GetString("Name");
            mHandle = (Handle)info.GetObject("Handle", typeof(Handle));

            System.Collections.ArrayList list = (System.Collections.ArrayList)info.GetObject("BookList", typeof(System.Collections.ArrayList));
            // Loaded books are appended after any already in the list.
            foreach (ColorBook book in list)
            {
                mUserDefinedColorBooks.Add(book);
            }

        }

        #endregion

        #region IHandleProvider Members

        public Handle Handle { get { return mHandle; } set { mHandle = value; } }

        #endregion

        public class TypeMatcher : CoreApi.ATypeMatcher
        {
            public override string Source
            {
                get
                {
                    return "LANDEFEN.UI.CustomControls.ColorUI.CustomColorBookManager";
                }
            }

            /// <summary>
            /// Returns this class's full name whatever version number is passed in.
            /// </summary>
            public override string Match(int version)
            {
                return "LANDEFEN.UI.UILib.ColorUILib.CustomColorBookManager";
            }
        }
    }
}
