// Stand-in for the managed DirectX capability query (Microsoft.DirectX.Direct3D); not part of the
// product. This machine has no Direct3D device: the default adapter is there, but asking it for
// the caps of a hardware device fails as Managed DirectX does when the device type is missing.
namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType
	{
		Hardware = 1,
		Reference = 2,
		Software = 3
	}

	public class AdapterInformation
	{
		private readonly int mAdapter;

		internal AdapterInformation(int adapter)
		{
			mAdapter = adapter;
		}

		/// <summary>The adapter ordinal.</summary>
		public int Adapter
		{
			get { return mAdapter; }
		}
	}

	public class AdapterListCollection
	{
		private readonly AdapterInformation mDefault = new AdapterInformation(0);

		public AdapterInformation Default
		{
			get { return mDefault; }
		}
	}

	public struct Caps
	{
		public int MaxTextureWidth;
		public int MaxTextureHeight;
	}

	public class GraphicsException : System.Exception
	{
		public GraphicsException(string message) : base(message)
		{
		}
	}

	/// <summary>D3DERR_NOTAVAILABLE: the requested device type is not on this machine.</summary>
	public class NotAvailableException : GraphicsException
	{
		public NotAvailableException(string message) : base(message)
		{
		}
	}

	public static class Manager
	{
		private static readonly AdapterListCollection msAdapters = new AdapterListCollection();

		public static AdapterListCollection Adapters
		{
			get { return msAdapters; }
		}

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			throw new NotAvailableException("No Direct3D " + deviceType + " device is available on adapter " + adapter + ".");
		}
	}
}
