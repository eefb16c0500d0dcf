// Stand-in for the application core (LANDEFEN.Kernel.V12Interfaces); not part of the product.
namespace LANDEFEN.Kernel.V12Interfaces
{
	/// <summary>An object that the serializer saves and loads through an IOProvider.</summary>
	public interface IOSupport
	{
		void SaveObjectData(IOProvider info);
		void LoadObjectData(IOProvider info);
	}

	/// <summary>Named values of one object, as the serializer reads or writes them.</summary>
	public interface IOProvider
	{
		void AddInt32(string name, int value);
		int GetInt32(string name);
		void AddBoolean(string name, bool value);
		bool GetBoolean(string name);
		void AddString(string name, string value);
		string GetString(string name);
		void AddObject(string name, object value);
		object GetObject(string name, System.Type type);
	}
}
