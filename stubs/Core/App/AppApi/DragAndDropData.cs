// Stand-in for the application core (LANDEFEN.CoreApi); not part of the product.
using System;

namespace LANDEFEN.CoreApi
{
	/// <summary>What is dragged: the type of the content and where the drag started.</summary>
	public class DragAndDropData
	{
		private readonly Type mContentType;
		private readonly object mSource;

		public DragAndDropData(Type contentType, object source)
		{
			mContentType = contentType;
			mSource = source;
		}

		public Type ContentType
		{
			get { return mContentType; }
		}

		public object Source
		{
			get { return mSource; }
		}
	}
}
