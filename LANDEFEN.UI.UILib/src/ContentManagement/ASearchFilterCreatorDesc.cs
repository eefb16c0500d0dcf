/*
 * Abstract ClassDesc whose categorized type is always ASearchFilterCreator; subclasses return a
 * creator instance through SearchFilterCreator.
 */
namespace LANDEFEN.UI.UILib.ContentManagement
{
	/// <summary>
	/// Summary description for ASearchFilterCreatorDesc.
	/// </summary>
	public abstract class ASearchFilterCreatorDesc : LANDEFEN.CoreApi.ClassDesc
	{
		public override System.Type CategorizedType
		{
			get 
			{
				return typeof(ASearchFilterCreator);
			}
		}


		public abstract ASearchFilterCreator SearchFilterCreator		
		{
			get;
		}
	}
}
