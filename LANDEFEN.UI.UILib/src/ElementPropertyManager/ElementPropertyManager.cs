/*
 * Keeps a static registry of property class descriptors and named UI categories, and builds
 * property objects for a selection of objects. RegisterProperty collects descriptors and, on the
 * first one it accepts, creates the category table seeded with five built-in categories.
 * GetProperties finds the nearest common base type of the selection, then creates one property for
 * each descriptor whose handled type is that type or one of its ancestors, registering any unseen
 * category on the way. CategoryInfo holds a category's display name, priority and panel, and sorts
 * by priority. The category methods need the table to exist, so RegisterProperty must have
 * accepted a descriptor first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using static LANDEFEN.CoreApi.Core;         //ResourceManager
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
	/// <summary>
	/// Summary description for ElementPropertyManager.
	/// </summary>
	public class ElementPropertyManager
	{
        /// <summary>
        /// Categories found only through GetProperties get priority 100 plus a running count, so
        /// the first gets 101 and the next 102, sorting after the built-ins in the order they were
        /// first seen.
        /// </summary>
        const int kUserPriority = 100;
        static int msAddPriority = 0;

		private static bool mPropertiesChangeSuspended = false;


		/// <summary>
		/// GetProperties iterates this list, so at least one RegisterProperty call must come before
		/// it.
		/// </summary>
		static List<APropertyClassDesc> msPropertyClassDescList;		// accepted AntElementProperties
		static Hashtable msCategoryHashtable;
		
		public static bool PropertiesChangeSuspended
		{
			set { mPropertiesChangeSuspended = value; }
			get { return mPropertiesChangeSuspended; }
		}

		public static void RegisterProperty(Type t)
		{
			if (msPropertyClassDescList == null)
			{
				msPropertyClassDescList = new List<APropertyClassDesc>();
			}

			ClassDesc classDesc = Core.TypeManager.GetClassDesc(t);
			if (classDesc == null)
			{
				return;
			}

			// Types whose descriptor is not an APropertyClassDesc are ignored without error.
			if (classDesc is APropertyClassDesc == false)
			{
				return;
			}

			msPropertyClassDescList.Add((APropertyClassDesc)classDesc); 
			// The table and the built-in categories are created once, on the first accepted
			// descriptor.
			if (msCategoryHashtable == null)
			{
				msCategoryHashtable = new Hashtable();
				AddCategory();
			}
		}
		/// <summary>
		/// when we use property need to register its category
		/// do in RegisterProperty for each ElementProperty
		/// </summary>
		public static bool RegisterPropertyCategory(string category,string uiName, int uiPriority)
		{
			// A duplicate category returns false and leaves the existing entry and its panel
			// untouched; each new category gets its own CollapsiblePanel.
			if ( !IsPropertyCategoryRegistered(category ) )
			{
				CategoryInfo mC= new CategoryInfo();

				mC.UIName		= uiName;
				mC.Category		= category;
				mC.UIPriority	= uiPriority;

				CollapsiblePanel panel = new CollapsiblePanel();

				mC.CategoryPanel = panel;

				msCategoryHashtable.Add(category, mC);

				return true;
			}
			return false;
		}
		public static bool IsPropertyCategoryRegistered(string category)
		{
			// Linear scan of the keys using ordinal string equality.
			if (msCategoryHashtable.Count>0)
			{
				foreach (string key in msCategoryHashtable.Keys)
				{
					if (key == category)
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				return false;
			}
		}
		public static CategoryInfo GetPropertyCategoryInfo(string category)
		{
			foreach (string key in msCategoryHashtable.Keys)
			{
				if (key == category)
				{
					return((CategoryInfo)msCategoryHashtable[key]);
				}
			}
			// Unlike IsPropertyCategoryRegistered, a missing category throws rather than returning
			// a flag.
			throw new Exception("Can not find the category");
		}

		public static Hashtable GetPropertyCategoryInfo()
		{
			return(msCategoryHashtable);
		}
		public static bool DeleteCategory(string category)
		{
			foreach (string key in msCategoryHashtable.Keys)
			{
				if (key == category)
				{
					msCategoryHashtable.Remove(key);
					return true;
				}
			}
			return false;
		}
		public static List<AElementProperty> GetProperties(Type type, List<Object> objs)
        {
			List<AElementProperty> newElementPropertyList = new List<AElementProperty>();
			AElementProperty property;

			
			if(type == null)
				return newElementPropertyList;

			foreach(APropertyClassDesc classDesc in msPropertyClassDescList)
			{
				// If C derives from P, a descriptor handling P matches a selection of type C, as
				// does one handling C itself.
				if (type.IsSubclassOf(classDesc.HandlerFor) || type.Equals(classDesc.HandlerFor))
				{
					property = classDesc.CreateProperty();
					
					// Every property created here is given the same selection list.
					property.RelatedObjects = objs;

					newElementPropertyList.Add(property);

					if ( !IsPropertyCategoryRegistered(property.Category) )
					{
                        msAddPriority++;
                        RegisterPropertyCategory(property.Category, property.Category, kUserPriority + msAddPriority);
					}
				}
			}
			
			return newElementPropertyList;
		}

		public static SelectionList<SimpleElementProperty> GetSimpleProperties ( List<AElementProperty> propertiesList )
		{
			SelectionList<SimpleElementProperty> simpleProperties = new SelectionList<SimpleElementProperty>();

			foreach ( AElementProperty eP in propertiesList ) 
			{
				// Compound properties are flattened one level into their children; any other
				// property must be a SimpleElementProperty, or the cast throws.
				CompoundElementProperty cEP = eP as CompoundElementProperty;
				if ( cEP != null )
				{
					simpleProperties.AddRange(cEP.ElementPropertyList);
				}
				else
				{
					simpleProperties.Add((SimpleElementProperty)eP);
				}
			}

			return simpleProperties;
		}

		public static List<AElementProperty> GetProperties(List<Object> nodes)
        {
            if (nodes == null) return new List<AElementProperty>();

			Type type;

			// An empty selection still uses AEntityNode, so descriptors for it and its ancestors
			// still yield properties.
			if (nodes.Count == 0)
			{
				type = typeof(AEntityNode);
			}
			else
			{
				type = GetBaseType(nodes);
			}

			return GetProperties(type,nodes);
		}

		public static Type GetUnderLineTypeOfObject(object node)
		{
			Type curType = node.GetType();

			if (curType == typeof(TextEntity))
			{
				return (curType);
			}

			if (curType == typeof(Entity))
			{
				return (typeof(Entity));
			}
			if (curType == typeof(BlockEntity))
			{
				return (typeof(BlockEntity));
			}
            if (curType == typeof(AEntityNode))
            {
                return typeof(AEntityNode);
            }
            return curType;
        }

		private static Type GetBaseType(List<Object> objs)
		{
			Type type = GetUnderLineTypeOfObject(objs[0]);

			foreach (object node in objs)
			{	
				type = GetBaseType(type,GetUnderLineTypeOfObject(node));
			}

			return(type);
		}

		/// <summary>
		/// If neither type is an ancestor of the other, both step up one level and the check is
		/// repeated. For siblings C1 and C2 of P, this gives (P,P), so the result is P. For D
		/// deriving from C1, with C2 deriving from P, it gives (C1,P), and the result is again P.
		/// </summary>
		private static Type GetBaseType(Type t1, Type t2)
		{
			if (t1.Equals(t2) || t2.IsSubclassOf(t1))
			{
				return(t1);
			}
			if (t1.IsSubclassOf(t2))
			{
				return(t2);
			}
			return GetBaseType (t1.BaseType,t2.BaseType);
		}

		private static void AddCategory()
		{
			// Built-in priorities run from 10 to 18 in steps of 2. The keys are fixed, while the
			// display names come from the string table.
			RegisterPropertyCategory("General", StringTable.GetString("GeneralPropertiesGroupName"),10);
			RegisterPropertyCategory("Size", StringTable.GetString("SizePropertiesGroupName"),12);
			RegisterPropertyCategory("Location", StringTable.GetString("LocationPropertiesGroupName"),14);
			RegisterPropertyCategory("TextFormatting", StringTable.GetString("TextFormattingPropertiesGroupName"),16);
			
			RegisterPropertyCategory("Block Properties", StringTable.GetString("BlockPropertiesGroupName"),18);
		}
	}

	public class CategoryInfo : IComparable<CategoryInfo > 
	{
		private string mCategoryUIName;
		private string mCategory;
		private int mUIPriority;
		private CollapsiblePanel mCategoryPanel;

		public string UIName
		{
			get { return mCategoryUIName; }
			set { mCategoryUIName = value; }
		}
		public string Category
		{
			get { return mCategory; }
			set { mCategory = value; }
		}
		public int UIPriority
		{
			get { return mUIPriority; }
			set { mUIPriority = value; }
		}
		public CollapsiblePanel CategoryPanel
		{
			get { return mCategoryPanel; }
			set { mCategoryPanel = value; }
		}

		/// <summary>
		/// Sorts in ascending UIPriority, so built-in categories come before the categories added
		/// later.
		/// </summary>
		public int CompareTo(CategoryInfo other) 
		{
			if (this.UIPriority > other.UIPriority)
				return 1; 

			if (this.UIPriority < other.UIPriority)
				return -1; 

			return 0; 
			
		}
	}
}
