// Stand-in for the application core (LANDEFEN.Kernel.IO.Xml); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.MathLib;

namespace LANDEFEN.Kernel.IO.Xml
{
	/// <summary>
	/// Writes an object graph as plain XML and reads it back. Each value is one element; its
	/// Name attribute is the name the owner gave it, its element name the kind of value:
	/// Int32/Boolean/String/Single/... hold text, Value holds an enum or struct as text
	/// (with Type), FColor holds "R G B A", Null stands for null, Object holds an IOSupport
	/// object's named values (or a plain object's fields), Array/List hold unnamed items and
	/// Dictionary holds items with a Key attribute. Object, Array, List, Dictionary and Value
	/// record their Type (full type name); when it is missing the requested type is used.
	/// </summary>
	public class Serializer
	{
		public void Serialize(TextWriter writer, object obj)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
			doc.AppendChild(Write(doc, null, obj));
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "  ";
			using (XmlWriter xw = XmlWriter.Create(writer, settings))
			{
				doc.Save(xw);
			}
		}

		/// <summary>
		/// Reads the object written in the stream; the type recorded in the file wins over type.
		/// The reader is closed once read, so its file can be written at once (as LoadFile of the
		/// action groups saves the groups it loaded).
		/// </summary>
		public object Deserialize(TextReader reader, Type type)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);
			reader.Close();
			return Read(doc.DocumentElement, type);
		}

		#region Writing

		internal static XmlElement Write(XmlDocument doc, string name, object value)
		{
			XmlElement e;
			if (value == null)
			{
				e = doc.CreateElement("Null");
			}
			else if (value is FColor)
			{
				FColor c = (FColor)value;
				e = doc.CreateElement("FColor");
				e.InnerText = string.Join(" ", new string[] { Text(c.R), Text(c.G), Text(c.B), Text(c.A) });
			}
			else if (IsSimple(value.GetType()))
			{
				Type t = value.GetType();
				if (t.IsPrimitive || t == typeof(string))
				{
					e = doc.CreateElement(t.Name);
				}
				else
				{
					e = doc.CreateElement("Value");
					e.SetAttribute("Type", t.FullName);
				}
				e.InnerText = TypeDescriptor.GetConverter(t).ConvertToInvariantString(value);
				// Text of white space only (a space or line-break character) is kept when read.
				if (e.InnerText.Length > 0 && e.InnerText.Trim().Length == 0)
					e.SetAttribute("xml:space", "preserve");
			}
			else if (value is Array)
			{
				e = Typed(doc, "Array", value);
				foreach (object item in (Array)value)
					e.AppendChild(Write(doc, null, item));
			}
			else if (value is IOSupport)
			{
				e = Typed(doc, "Object", value);
				((IOSupport)value).SaveObjectData(new XmlIOProvider(e));
			}
			else if (value is IDictionary)
			{
				e = Typed(doc, "Dictionary", value);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					XmlElement item = Write(doc, null, entry.Value);
					Prepend(item, "Key", Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					e.AppendChild(item);
				}
			}
			else if (value is IList)
			{
				e = Typed(doc, "List", value);
				foreach (object item in (IList)value)
					e.AppendChild(Write(doc, null, item));
			}
			else
			{
				// A plain object is written field by field; live runtime objects (controls,
				// components) and delegates it points to are left out.
				e = Typed(doc, "Object", value);
				foreach (FieldInfo f in Fields(value.GetType()))
				{
					object v = f.GetValue(value);
					if (v is MarshalByRefObject || v is Delegate)
						continue;
					e.AppendChild(Write(doc, f.Name, v));
				}
			}
			if (name != null)
				Prepend(e, "Name", name);
			return e;
		}

		static XmlElement Typed(XmlDocument doc, string kind, object value)
		{
			XmlElement e = doc.CreateElement(kind);
			e.SetAttribute("Type", value.GetType().FullName);
			return e;
		}

		/// <summary>Puts the attribute first, so a name or key reads before the type.</summary>
		static void Prepend(XmlElement e, string name, string value)
		{
			XmlAttribute a = e.OwnerDocument.CreateAttribute(name);
			a.Value = value;
			e.Attributes.Prepend(a);
		}

		static string Text(float f)
		{
			return f.ToString("R", CultureInfo.InvariantCulture);
		}

		#endregion

		#region Reading

		internal static object Read(XmlElement e, Type type)
		{
			string typeName = e.GetAttribute("Type");
			if (typeName.Length > 0)
				type = FindType(typeName);
			switch (e.Name)
			{
			case "Null":
				return null;
			case "FColor":
				string[] parts = e.InnerText.Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
				return new FColor(Number(parts, 0), Number(parts, 1), Number(parts, 2), parts.Length > 3 ? Number(parts, 3) : 1f);
			case "Value":
				return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(e.InnerText);
			case "Array":
			{
				List<XmlElement> items = Children(e);
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(Read(items[i], elementType), i);
				return array;
			}
			case "List":
			{
				IList list = (IList)Create(type);
				foreach (XmlElement item in Children(e))
					list.Add(Read(item, typeof(object)));
				return list;
			}
			case "Dictionary":
			{
				IDictionary dictionary = (IDictionary)Create(type);
				foreach (XmlElement item in Children(e))
					dictionary.Add(item.GetAttribute("Key"), Read(item, typeof(object)));
				return dictionary;
			}
			case "Object":
			{
				object obj = Create(type);
				if (obj is IOSupport)
				{
					((IOSupport)obj).LoadObjectData(new XmlIOProvider(e));
				}
				else
				{
					foreach (FieldInfo f in Fields(type))
					{
						XmlElement item = XmlIOProvider.Find(e, f.Name);
						if (item != null)
							f.SetValue(obj, Read(item, f.FieldType));
					}
				}
				return obj;
			}
			default:
				// Int32, Boolean, String, Single, Double, ...: a System type named by the element.
				Type simple = Type.GetType("System." + e.Name, true);
				return TypeDescriptor.GetConverter(simple).ConvertFromInvariantString(e.InnerText);
			}
		}

		static float Number(string[] parts, int i)
		{
			return float.Parse(parts[i], CultureInfo.InvariantCulture);
		}

		static List<XmlElement> Children(XmlElement e)
		{
			List<XmlElement> list = new List<XmlElement>();
			foreach (XmlNode n in e.ChildNodes)
				if (n is XmlElement)
					list.Add((XmlElement)n);
			return list;
		}

		/// <summary>Uses the parameterless constructor when there is one (public or not), else makes a blank object.</summary>
		static object Create(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return FormatterServices.GetUninitializedObject(type);
		}

		static readonly Dictionary<string, Type> msTypes = new Dictionary<string, Type>();

		/// <summary>Finds a type by full name in any loaded assembly (an assembly-qualified name works too).</summary>
		static Type FindType(string name)
		{
			Type t;
			lock (msTypes)
			{
				if (msTypes.TryGetValue(name, out t))
					return t;
			}
			t = Type.GetType(name);
			if (t == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = a.GetType(name);
					if (t != null)
						break;
				}
			}
			if (t == null)
				throw new TypeLoadException("Type '" + name + "' named in the file is not loaded.");
			lock (msTypes)
			{
				msTypes[name] = t;
			}
			return t;
		}

		#endregion

		/// <summary>Primitives, strings, enums, and structs that convert to and from text.</summary>
		static bool IsSimple(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (!t.IsValueType)
				return false;
			TypeConverter c = TypeDescriptor.GetConverter(t);
			return c.CanConvertTo(typeof(string)) && c.CanConvertFrom(typeof(string));
		}

		/// <summary>The instance fields of the type and its bases, except [NonSerialized] and delegate fields.</summary>
		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					list.Add(f);
				}
			}
			return list;
		}
	}

	/// <summary>The named values of one Object element.</summary>
	internal class XmlIOProvider : IOProvider
	{
		XmlElement mElement;

		public XmlIOProvider(XmlElement element)
		{
			mElement = element;
		}

		/// <summary>The first child element with the given Name attribute, or null.</summary>
		internal static XmlElement Find(XmlElement parent, string name)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e != null && e.GetAttribute("Name") == name)
					return e;
			}
			return null;
		}

		void Add(string name, object value)
		{
			mElement.AppendChild(Serializer.Write(mElement.OwnerDocument, name, value));
		}

		/// <summary>The named value, or the given default when the name is absent.</summary>
		object Get(string name, Type type, object absent)
		{
			XmlElement e = Find(mElement, name);
			return e == null ? absent : Serializer.Read(e, type);
		}

		public void AddInt32(string name, int value) { Add(name, value); }
		public int GetInt32(string name) { return Convert.ToInt32(Get(name, typeof(int), 0), CultureInfo.InvariantCulture); }
		public void AddBoolean(string name, bool value) { Add(name, value); }
		public bool GetBoolean(string name) { return Convert.ToBoolean(Get(name, typeof(bool), false), CultureInfo.InvariantCulture); }
		public void AddString(string name, string value) { Add(name, value); }
		public string GetString(string name) { return (string)Get(name, typeof(string), null); }
		public void AddObject(string name, object value) { Add(name, value); }
		public object GetObject(string name, Type type) { return Get(name, type, null); }
	}
}
