// Stand-in for the application core (LANDEFEN.CoreApi defaults manager); not part of the product.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;

namespace LANDEFEN.CoreApi
{
	/// <summary>
	/// User defaults, kept by category, type and key (the key may be omitted), that last from one
	/// run to the next.
	/// </summary>
	public interface IDefaultsManager
	{
		object GetDefault(string category, Type type);
		object GetDefault(string category, Type type, string key);
		object GetDefault(string category, Type type, object defaultValue);
		object GetDefault(string category, Type type, string key, object defaultValue);
		void SetDefault(string category, Type type, object value);
		void SetDefault(string category, Type type, string key, object value);
		bool HasDefault(string category, Type type);
		bool HasDefault(string category, Type type, string key);
		void RemoveDefault(string category, Type type);
		void RemoveDefault(string category, Type type, string key);
		void RemoveCategory(string category);
	}

	/// <summary>
	/// The defaults, written to an XML file in the user's application-data folder after every
	/// change and read back on start. Values keep their type (primitives, strings, enums and types
	/// with a TypeConverter).
	/// </summary>
	internal class DefaultsStore : IDefaultsManager
	{
		private const string kFolder = "LANDEFEN";
		private const string kFile = "Defaults.xml";

		private Dictionary<string, object> mValues = new Dictionary<string, object>(StringComparer.Ordinal);
		private string mPath;

		public DefaultsStore()
		{
			mPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), kFolder), kFile);
			Load();
		}

		private static string MakeKey(string category, Type type, string key)
		{
			return category + "\u0001" + type.FullName + "\u0001" + (key ?? string.Empty);
		}

		public object GetDefault(string category, Type type)
		{
			return GetDefault(category, type, null, null);
		}

		public object GetDefault(string category, Type type, string key)
		{
			return GetDefault(category, type, key, null);
		}

		public object GetDefault(string category, Type type, object defaultValue)
		{
			return GetDefault(category, type, null, defaultValue);
		}

		public object GetDefault(string category, Type type, string key, object defaultValue)
		{
			object value;
			if (mValues.TryGetValue(MakeKey(category, type, key), out value))
				return value;
			return defaultValue;
		}

		public void SetDefault(string category, Type type, object value)
		{
			SetDefault(category, type, null, value);
		}

		public void SetDefault(string category, Type type, string key, object value)
		{
			mValues[MakeKey(category, type, key)] = value;
			Save();
		}

		public bool HasDefault(string category, Type type)
		{
			return HasDefault(category, type, null);
		}

		public bool HasDefault(string category, Type type, string key)
		{
			return mValues.ContainsKey(MakeKey(category, type, key));
		}

		public void RemoveDefault(string category, Type type)
		{
			RemoveDefault(category, type, null);
		}

		public void RemoveDefault(string category, Type type, string key)
		{
			if (mValues.Remove(MakeKey(category, type, key)))
				Save();
		}

		public void RemoveCategory(string category)
		{
			string prefix = category + "\u0001";
			List<string> remove = new List<string>();
			foreach (string k in mValues.Keys)
			{
				if (k.StartsWith(prefix, StringComparison.Ordinal))
					remove.Add(k);
			}
			foreach (string k in remove)
			{
				mValues.Remove(k);
			}
			Save();
		}

		#region File

		private void Load()
		{
			if (!File.Exists(mPath))
				return;
			XmlDocument doc = new XmlDocument();
			doc.Load(mPath);
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("Default"))
			{
				string valueType = e.GetAttribute("ValueType");
				object value = null;
				if (valueType.Length > 0)
					value = FromString(Type.GetType(valueType, true), e.InnerText);
				mValues[e.GetAttribute("Category") + "\u0001" + e.GetAttribute("Type") + "\u0001" + e.GetAttribute("Key")] = value;
			}
		}

		private void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(mPath));
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Defaults");
			doc.AppendChild(root);
			foreach (KeyValuePair<string, object> pair in mValues)
			{
				string[] parts = pair.Key.Split('\u0001');
				XmlElement e = doc.CreateElement("Default");
				e.SetAttribute("Category", parts[0]);
				e.SetAttribute("Type", parts[1]);
				e.SetAttribute("Key", parts[2]);
				if (pair.Value != null)
				{
					e.SetAttribute("ValueType", pair.Value.GetType().AssemblyQualifiedName);
					e.InnerText = ToString(pair.Value);
				}
				root.AppendChild(e);
			}
			doc.Save(mPath);
		}

		private static string ToString(object value)
		{
			if (value is string)
				return (string)value;
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is IConvertible && !(value is Enum))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
		}

		private static object FromString(Type type, string text)
		{
			if (type == typeof(string))
				return text;
			if (typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}

		#endregion
	}
}
