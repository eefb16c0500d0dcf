// Stand-in for the managed DirectX capability query (Microsoft.DirectX.Direct3D); not part of the
// product. The program's machines have a Direct3D device on the default adapter; here the stand-in
// viewport's own drawing stands for it, and it reports the texture limit of Direct3D 9 hardware.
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

	public static class Manager
	{
		private const int kMaxTextureSize = 4096;
		private static readonly AdapterListCollection msAdapters = new AdapterListCollection();

		public static AdapterListCollection Adapters
		{
			get { return msAdapters; }
		}

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			Caps caps = new Caps();
			caps.MaxTextureWidth = kMaxTextureSize;
			caps.MaxTextureHeight = kMaxTextureSize;
			return caps;
		}
	}
}
