// Stand-in for Windows' gdi32.dll on machines without Windows; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LANDEFEN.Win32Host
{
	/// <summary>Answers the gdi32 functions the program declares, with System.Drawing on the
	/// surfaces of Mono's libgdiplus. Handles keep the meaning libgdiplus gives them, so that
	/// System.Drawing takes them back: an HDC from Graphics.GetHdc is the GpGraphics, an HRGN a
	/// GpRegion (Region.FromHrgn), an HBITMAP or HICON a GpBitmap (Image.FromHbitmap,
	/// Icon.FromHandle). Pens, brushes, memory and screen DCs are the stand-in's own handles.</summary>
	static class Gdi32
	{
		#region Objects and device contexts

		enum Kind { Pen, Brush, Region, Bitmap, Icon }

		sealed class GdiObject
		{
			public Kind Kind;
			/// <summary>The pen or brush; null for a null pen or brush.</summary>
			public object Tool;
			public bool Stock;
		}

		enum DcKind { Graphics, Window, Memory, Screen }

		sealed class Dc
		{
			public DcKind Kind;
			/// <summary>The GpGraphics drawn on (Graphics and Window DCs).</summary>
			public IntPtr Graphics;
			/// <summary>The Graphics a window DC was taken from.</summary>
			public Graphics Owner;
			/// <summary>The bitmap selected into a memory DC.</summary>
			public IntPtr Bitmap;
			public IntPtr Pen = Stock(BLACK_PEN);
			public IntPtr Brush = Stock(WHITE_BRUSH);
			public Point Position;
			public int Rop2 = R2_COPYPEN;
		}

		const int WHITE_BRUSH = 0, BLACK_BRUSH = 4, NULL_BRUSH = 5, WHITE_PEN = 6, BLACK_PEN = 7, NULL_PEN = 8;
		const int R2_COPYPEN = 13;
		const int SRCCOPY = 0x00CC0020;

		static readonly object msLock = new object();
		static readonly Dictionary<IntPtr, GdiObject> msObjects = new Dictionary<IntPtr, GdiObject>();
		static readonly Dictionary<IntPtr, Dc> msDcs = new Dictionary<IntPtr, Dc>();
		static readonly Dictionary<int, IntPtr> msStock = new Dictionary<int, IntPtr>();
		static IntPtr msDefaultBitmap;

		/// <summary>A graphics to measure regions with.</summary>
		public static readonly Graphics MeasureGraphics = Graphics.FromImage(new Bitmap(1, 1));

		/// <summary>A handle of the stand-in's own: a unique address.</summary>
		static IntPtr NewHandle()
		{
			return Marshal.AllocHGlobal(1);
		}

		static IntPtr Add(IntPtr handle, Kind kind, object tool)
		{
			lock (msLock)
				msObjects[handle] = new GdiObject { Kind = kind, Tool = tool };
			return handle;
		}

		static GdiObject Object(IntPtr handle)
		{
			GdiObject o;
			lock (msLock)
				return msObjects.TryGetValue(handle, out o) ? o : null;
		}

		static IntPtr Stock(int index)
		{
			lock (msLock)
			{
				IntPtr handle;
				if (!msStock.TryGetValue(index, out handle))
				{
					object tool = null;
					Kind kind = Kind.Brush;
					switch (index)
					{
						case WHITE_BRUSH: tool = new SolidBrush(Color.White); break;
						case 1: tool = new SolidBrush(Color.FromArgb(192, 192, 192)); break;
						case 2: tool = new SolidBrush(Color.FromArgb(128, 128, 128)); break;
						case 3: tool = new SolidBrush(Color.FromArgb(64, 64, 64)); break;
						case BLACK_BRUSH: tool = new SolidBrush(Color.Black); break;
						case NULL_BRUSH: break;
						case WHITE_PEN: kind = Kind.Pen; tool = new Pen(Color.White, 1); break;
						case BLACK_PEN: kind = Kind.Pen; tool = new Pen(Color.Black, 1); break;
						case NULL_PEN: kind = Kind.Pen; break;
						default: return IntPtr.Zero;
					}
					handle = NewHandle();
					msObjects[handle] = new GdiObject { Kind = kind, Tool = tool, Stock = true };
					msStock.Add(index, handle);
				}
				return handle;
			}
		}

		/// <summary>The state of a DC; an HDC the stand-in did not make is a GpGraphics taken with
		/// Graphics.GetHdc.</summary>
		static Dc DcOf(IntPtr hdc)
		{
			lock (msLock)
			{
				Dc dc;
				if (!msDcs.TryGetValue(hdc, out dc))
				{
					dc = new Dc { Kind = DcKind.Graphics, Graphics = hdc };
					msDcs.Add(hdc, dc);
				}
				return dc;
			}
		}

		/// <summary>A DC taken with Graphics.GetHdc lives until its Graphics releases it, which the
		/// stand-in does not see: its state is let go once it is back to a new DC's (the callers put
		/// back what they select).</summary>
		static void Settle(Dc dc, IntPtr hdc)
		{
			if (dc.Kind == DcKind.Graphics && dc.Pen == Stock(BLACK_PEN) && dc.Brush == Stock(WHITE_BRUSH) && dc.Rop2 == R2_COPYPEN && dc.Position.IsEmpty)
				lock (msLock)
					msDcs.Remove(hdc);
		}

		/// <summary>A GpRegion made by the stand-in is freed (used when the system takes it over).</summary>
		public static void DeleteRegion(IntPtr hrgn)
		{
			GdiObject o = Object(hrgn);
			if (o != null && o.Kind == Kind.Region)
				DeleteObject(hrgn);
		}

		#endregion

		#region libgdiplus

		[DllImport("gdiplus")]
		static extern int GdipGetDC(IntPtr graphics, out IntPtr hdc);

		[DllImport("gdiplus")]
		static extern int GdipReleaseDC(IntPtr graphics, IntPtr hdc);

		[DllImport("gdiplus")]
		static extern int GdipDeleteRegion(IntPtr region);

		[DllImport("gdiplus")]
		static extern int GdipDisposeImage(IntPtr image);

		[DllImport("gdiplus")]
		static extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, IntPtr scan0, out IntPtr bitmap);

		[DllImport("gdiplus")]
		static extern int GdipGetImageGraphicsContext(IntPtr image, out IntPtr graphics);

		[DllImport("gdiplus")]
		static extern int GdipDeleteGraphics(IntPtr graphics);

		static readonly ConstructorInfo msGraphicsCtor = typeof(Graphics).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(IntPtr) }, null);
		static readonly FieldInfo msImageNative = typeof(Image).GetField("nativeObject", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>A Graphics over a GpGraphics that stays its owner's.</summary>
		static Graphics Borrow(IntPtr graphics)
		{
			Graphics g = (Graphics)msGraphicsCtor.Invoke(new object[] { graphics });
			GC.SuppressFinalize(g);
			return g;
		}

		/// <summary>Makes a new HBITMAP/HICON (a GpBitmap) holding a copy of the image.</summary>
		public static IntPtr NewBitmapHandle(Bitmap image, bool icon)
		{
			IntPtr handle;
			GdipCreateBitmapFromScan0(image.Width, image.Height, 0, (int)PixelFormat.Format32bppArgb, IntPtr.Zero, out handle);
			DrawOnBitmap(handle, g =>
			{
				g.CompositingMode = CompositingMode.SourceCopy;
				g.DrawImage(image, 0, 0, image.Width, image.Height);
			});
			return Add(handle, icon ? Kind.Icon : Kind.Bitmap, null);
		}

		static void DrawOnBitmap(IntPtr bitmap, Action<Graphics> draw)
		{
			IntPtr graphics;
			if (GdipGetImageGraphicsContext(bitmap, out graphics) != 0)
				return;
			try
			{
				draw(Borrow(graphics));
			}
			finally
			{
				GdipDeleteGraphics(graphics);
			}
		}

		#endregion

		#region Reading and drawing pixels

		[DllImport("libcairo.so.2")]
		static extern IntPtr cairo_get_target(IntPtr cr);
		[DllImport("libcairo.so.2")]
		static extern IntPtr cairo_image_surface_create_for_data(IntPtr data, int format, int width, int height, int stride);
		[DllImport("libcairo.so.2")]
		static extern IntPtr cairo_create(IntPtr surface);
		[DllImport("libcairo.so.2")]
		static extern void cairo_set_source_surface(IntPtr cr, IntPtr surface, double x, double y);
		[DllImport("libcairo.so.2")]
		static extern void cairo_paint(IntPtr cr);
		[DllImport("libcairo.so.2")]
		static extern void cairo_destroy(IntPtr cr);
		[DllImport("libcairo.so.2")]
		static extern void cairo_surface_flush(IntPtr surface);
		[DllImport("libcairo.so.2")]
		static extern void cairo_surface_destroy(IntPtr surface);

		/// <summary>Copies what a DC shows in the given rectangle (device pixels) into a new
		/// bitmap. A GpGraphics draws with cairo (its cairo context follows the backend field), so
		/// its pixels are read from cairo's target surface.</summary>
		static Bitmap Read(Dc dc, Rectangle r)
		{
			Bitmap b = new Bitmap(Math.Max(1, r.Width), Math.Max(1, r.Height), PixelFormat.Format32bppArgb);
			switch (dc.Kind)
			{
				case DcKind.Screen:
					using (Graphics g = Graphics.FromImage(b))
						g.CopyFromScreen(r.Location, Point.Empty, r.Size);
					break;
				case DcKind.Memory:
					if (dc.Bitmap != msDefaultBitmap)
						using (Bitmap source = Image.FromHbitmap(dc.Bitmap))
						using (Graphics g = Graphics.FromImage(b))
						{
							g.CompositingMode = CompositingMode.SourceCopy;
							g.DrawImage(source, new Rectangle(Point.Empty, r.Size), r, GraphicsUnit.Pixel);
						}
					break;
				default:
					IntPtr target = cairo_get_target(Marshal.ReadIntPtr(dc.Graphics, IntPtr.Size));
					BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
					const int CAIRO_FORMAT_ARGB32 = 0;
					IntPtr image = cairo_image_surface_create_for_data(data.Scan0, CAIRO_FORMAT_ARGB32, b.Width, b.Height, data.Stride);
					IntPtr cr = cairo_create(image);
					cairo_surface_flush(target);
					cairo_set_source_surface(cr, target, -r.X, -r.Y);
					cairo_paint(cr);
					cairo_destroy(cr);
					cairo_surface_flush(image);
					cairo_surface_destroy(image);
					b.UnlockBits(data);
					break;
			}
			return b;
		}

		/// <summary>Draws on what a DC draws on: the GpGraphics behind it (let out of the busy
		/// state that Graphics.GetHdc put it in, and back) or the bitmap selected into it.</summary>
		static void OnDc(Dc dc, Action<Graphics> draw)
		{
			switch (dc.Kind)
			{
				case DcKind.Memory:
					if (dc.Bitmap != msDefaultBitmap)
						DrawOnBitmap(dc.Bitmap, draw);
					break;
				case DcKind.Graphics:
				case DcKind.Window:
					bool busy = GdipReleaseDC(dc.Graphics, dc.Graphics) == 0;
					try
					{
						draw(Borrow(dc.Graphics));
					}
					finally
					{
						IntPtr hdc;
						if (busy)
							GdipGetDC(dc.Graphics, out hdc);
					}
					break;
			}
		}

		/// <summary>The pixels of a 32-bit ARGB bitmap, row after row.</summary>
		static int[] Pixels(Bitmap b)
		{
			BitmapData data = b.LockBits(new Rectangle(Point.Empty, b.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int[] pixels = new int[b.Width * b.Height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			b.UnlockBits(data);
			return pixels;
		}

		/// <summary>Puts pixels on a DC as they are (alpha included). Cairo's copying operator
		/// clears what lies outside the image within the clip, so the clip is the image.</summary>
		static void Copy(Dc dc, Bitmap pixels, Point at)
		{
			OnDc(dc, g =>
			{
				GraphicsState state = g.Save();
				g.SetClip(new Rectangle(at, pixels.Size), CombineMode.Intersect);
				g.CompositingMode = CompositingMode.SourceCopy;
				g.DrawImageUnscaled(pixels, at);
				g.Restore(state);
			});
		}

		/// <summary>Draws with the DC's pen and brush. With a raster operation other than
		/// R2_COPYPEN the drawing is made apart and combined with the pixels under it, bit by bit,
		/// as the operation's truth table says.</summary>
		static void Draw(Dc dc, Rectangle bounds, Action<Graphics, Pen, Brush> draw)
		{
			GdiObject penObject = Object(dc.Pen), brushObject = Object(dc.Brush);
			Pen pen = penObject == null ? null : (Pen)penObject.Tool;
			Brush brush = brushObject == null ? null : (Brush)brushObject.Tool;
			if (dc.Rop2 == R2_COPYPEN)
			{
				OnDc(dc, g => draw(g, pen, brush));
				return;
			}
			int grow = pen == null ? 1 : (int)Math.Ceiling(pen.Width) + 1;
			bounds.Inflate(grow, grow);
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			using (Bitmap under = Read(dc, bounds))
			using (Bitmap drawn = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(drawn))
				{
					g.TranslateTransform(-bounds.X, -bounds.Y);
					draw(g, pen, brush);
				}
				int[] p = Pixels(drawn), d = Pixels(under);
				int table = dc.Rop2 - 1;
				for (int i = 0; i < p.Length; i++)
				{
					if ((p[i] & unchecked((int)0xFF000000)) == 0)
						continue;
					int result = 0;
					if ((table & 1) != 0) result |= ~p[i] & ~d[i];
					if ((table & 2) != 0) result |= ~p[i] & d[i];
					if ((table & 4) != 0) result |= p[i] & ~d[i];
					if ((table & 8) != 0) result |= p[i] & d[i];
					d[i] = unchecked((int)0xFF000000) | (result & 0xFFFFFF);
				}
				BitmapData data = under.LockBits(new Rectangle(Point.Empty, under.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				Marshal.Copy(d, 0, data.Scan0, d.Length);
				under.UnlockBits(data);
				Copy(dc, under, bounds.Location);
			}
		}

		#endregion

		#region Window and screen DCs (GetDC, ReleaseDC of user32)

		public static IntPtr GetWindowDC(IntPtr hWnd)
		{
			Dc dc;
			IntPtr hdc;
			if (hWnd == IntPtr.Zero)
			{
				hdc = NewHandle();
				dc = new Dc { Kind = DcKind.Screen };
			}
			else
			{
				if (Control.FromHandle(hWnd) == null)
					return IntPtr.Zero;
				Graphics owner = Graphics.FromHwnd(hWnd);
				hdc = owner.GetHdc();
				dc = new Dc { Kind = DcKind.Window, Graphics = hdc, Owner = owner };
			}
			lock (msLock)
				msDcs[hdc] = dc;
			return hdc;
		}

		public static bool ReleaseWindowDC(IntPtr hdc)
		{
			Dc dc;
			lock (msLock)
			{
				if (!msDcs.TryGetValue(hdc, out dc) || (dc.Kind != DcKind.Screen && dc.Kind != DcKind.Window))
					return false;
				msDcs.Remove(hdc);
			}
			if (dc.Kind == DcKind.Screen)
				Marshal.FreeHGlobal(hdc);
			else
			{
				dc.Owner.ReleaseHdc(hdc);
				dc.Owner.Dispose();
			}
			return true;
		}

		public static bool DestroyIcon(IntPtr hIcon)
		{
			GdiObject o = Object(hIcon);
			if (o == null || o.Kind != Kind.Icon)
				return false;
			lock (msLock)
				msObjects.Remove(hIcon);
			GdipDisposeImage(hIcon);
			return true;
		}

		#endregion

		#region Exports

		static IntPtr Result(bool b)
		{
			return new IntPtr(b ? 1 : 0);
		}

		static Color FromColorRef(int colorRef)
		{
			return Color.FromArgb(colorRef & 0xFF, (colorRef >> 8) & 0xFF, (colorRef >> 16) & 0xFF);
		}

		/// <summary>PS_SOLID, PS_DASH, PS_DOT, PS_DASHDOT, PS_DASHDOTDOT, PS_NULL; width 0 is one
		/// pixel.</summary>
		[Export]
		static IntPtr CreatePen(Args a)
		{
			int style = a.Int(0) & 0x0F;
			const int PS_NULL = 5;
			Pen pen = null;
			if (style != PS_NULL)
			{
				pen = new Pen(FromColorRef(a.Int(2)), Math.Max(1, a.Int(1)));
				if (style >= 1 && style <= 4)
					pen.DashStyle = (DashStyle)style;
			}
			return Add(NewHandle(), Kind.Pen, pen);
		}

		[Export]
		static IntPtr CreateSolidBrush(Args a)
		{
			return Add(NewHandle(), Kind.Brush, new SolidBrush(FromColorRef(a.Int(0))));
		}

		[Export]
		static IntPtr GetStockObject(Args a)
		{
			return Stock(a.Int(0));
		}

		/// <summary>A rectangle with corners rounded by an ellipse of the given width and height;
		/// the right and bottom edges are outside it.</summary>
		[Export]
		static IntPtr CreateRoundRectRgn(Args a)
		{
			int left = a.Int(0), top = a.Int(1), right = a.Int(2), bottom = a.Int(3);
			int w = Math.Min(a.Int(4), right - left), h = Math.Min(a.Int(5), bottom - top);
			using (GraphicsPath path = new GraphicsPath())
			{
				if (w < 2 || h < 2)
					path.AddRectangle(Rectangle.FromLTRB(left, top, right, bottom));
				else
				{
					path.AddArc(left, top, w, h, 180, 90);
					path.AddArc(right - w, top, w, h, 270, 90);
					path.AddArc(right - w, bottom - h, w, h, 0, 90);
					path.AddArc(left, bottom - h, w, h, 90, 90);
					path.CloseFigure();
				}
				using (Region region = new Region(path))
					return Add(region.GetHrgn(MeasureGraphics), Kind.Region, null);
			}
		}

		[Export]
		static IntPtr DeleteObject(Args a)
		{
			return Result(DeleteObject(a[0]));
		}

		static bool DeleteObject(IntPtr handle)
		{
			GdiObject o = Object(handle);
			if (o == null)
				return false;
			if (o.Stock)
				return true;
			lock (msLock)
				msObjects.Remove(handle);
			switch (o.Kind)
			{
				case Kind.Pen:
				case Kind.Brush:
					if (o.Tool != null)
						((IDisposable)o.Tool).Dispose();
					Marshal.FreeHGlobal(handle);
					break;
				case Kind.Region:
					GdipDeleteRegion(handle);
					break;
				default:
					GdipDisposeImage(handle);
					break;
			}
			return true;
		}

		/// <summary>Selects a pen, brush or (into a memory DC) bitmap; returns the one it
		/// replaces.</summary>
		[Export]
		static IntPtr SelectObject(Args a)
		{
			Dc dc = DcOf(a[0]);
			GdiObject o = Object(a[1]);
			if (o == null)
				return IntPtr.Zero;
			IntPtr old = IntPtr.Zero;
			switch (o.Kind)
			{
				case Kind.Pen:
					old = dc.Pen;
					dc.Pen = a[1];
					break;
				case Kind.Brush:
					old = dc.Brush;
					dc.Brush = a[1];
					break;
				case Kind.Bitmap:
					if (dc.Kind != DcKind.Memory)
						return IntPtr.Zero;
					old = dc.Bitmap;
					dc.Bitmap = a[1];
					break;
			}
			Settle(dc, a[0]);
			return old;
		}

		[Export]
		static IntPtr SetROP2(Args a)
		{
			Dc dc = DcOf(a[0]);
			int old = dc.Rop2;
			dc.Rop2 = a.Int(1);
			Settle(dc, a[0]);
			return new IntPtr(old);
		}

		[Export]
		static IntPtr MoveToEx(Args a)
		{
			Dc dc = DcOf(a[0]);
			if (a[3] != IntPtr.Zero)
			{
				Marshal.WriteInt32(a[3], dc.Position.X);
				Marshal.WriteInt32(a[3], 4, dc.Position.Y);
			}
			dc.Position = new Point(a.Int(1), a.Int(2));
			Settle(dc, a[0]);
			return new IntPtr(1);
		}

		/// <summary>Draws a line with the current pen from the current position, which moves to
		/// the end point.</summary>
		[Export]
		static IntPtr LineTo(Args a)
		{
			Dc dc = DcOf(a[0]);
			Point from = dc.Position, to = new Point(a.Int(1), a.Int(2));
			Rectangle bounds = Rectangle.FromLTRB(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y), Math.Max(from.X, to.X) + 1, Math.Max(from.Y, to.Y) + 1);
			Draw(dc, bounds, (g, pen, brush) =>
			{
				if (pen != null)
					g.DrawLine(pen, from, to);
			});
			dc.Position = to;
			return new IntPtr(1);
		}

		/// <summary>Fills the polygon with the current brush (alternate filling) and outlines it
		/// with the current pen.</summary>
		[Export]
		static IntPtr Polygon(Args a)
		{
			Dc dc = DcOf(a[0]);
			int count = a.Int(2);
			if (count < 2)
				return IntPtr.Zero;
			Point[] points = new Point[count];
			for (int i = 0; i < count; i++)
				points[i] = new Point(Marshal.ReadInt32(a[1], i * 8), Marshal.ReadInt32(a[1], i * 8 + 4));
			Rectangle bounds = Rectangle.Empty;
			foreach (Point p in points)
				bounds = bounds.IsEmpty ? new Rectangle(p, new Size(1, 1)) : Rectangle.Union(bounds, new Rectangle(p, new Size(1, 1)));
			Draw(dc, bounds, (g, pen, brush) =>
			{
				if (brush != null)
					g.FillPolygon(brush, points, FillMode.Alternate);
				if (pen != null)
					g.DrawPolygon(pen, points);
			});
			return new IntPtr(1);
		}

		/// <summary>Fills the rectangle with the current brush and outlines it with the current
		/// pen; the right and bottom edges are outside it.</summary>
		[Export("Rectangle")]
		static IntPtr DrawRectangle(Args a)
		{
			Dc dc = DcOf(a[0]);
			Rectangle r = Rectangle.FromLTRB(a.Int(1), a.Int(2), a.Int(3), a.Int(4));
			if (r.Width <= 0 || r.Height <= 0)
				return IntPtr.Zero;
			Draw(dc, r, (g, pen, brush) =>
			{
				if (brush != null)
					g.FillRectangle(brush, r);
				if (pen != null)
					g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
			});
			return new IntPtr(1);
		}

		/// <summary>Fills, with the brush, the border of the region: the pixels of the region within
		/// width (left and right) or height (top and bottom) of its outside.</summary>
		[Export]
		static IntPtr FrameRgn(Args a)
		{
			Dc dc = DcOf(a[0]);
			GdiObject brush = Object(a[2]);
			if (a[1] == IntPtr.Zero || brush == null || brush.Kind != Kind.Brush)
				return IntPtr.Zero;
			int w = a.Int(3), h = a.Int(4);
			RectangleF[] scans;
			using (Region given = Region.FromHrgn(a[1]))
				scans = given.GetRegionScans(new Matrix());
			// The shifted copies are built from the region's scan rectangles: libgdiplus combines
			// a translated region that holds a mask bitmap whole bytes (8 pixels) off.
			using (Region region = FromScans(scans, 0, 0))
			using (Region inner = FromScans(scans, 0, 0))
			{
				foreach (Point offset in new Point[] { new Point(w, 0), new Point(-w, 0), new Point(0, h), new Point(0, -h) })
				{
					using (Region shifted = FromScans(scans, offset.X, offset.Y))
						inner.Intersect(shifted);
				}
				region.Exclude(inner);
				if (brush.Tool != null)
					OnDc(dc, g => g.FillRegion((Brush)brush.Tool, region));
			}
			return new IntPtr(1);
		}

		static Region FromScans(RectangleF[] scans, int dx, int dy)
		{
			Region region = new Region();
			region.MakeEmpty();
			foreach (RectangleF scan in scans)
				region.Union(new RectangleF(scan.X + dx, scan.Y + dy, scan.Width, scan.Height));
			return region;
		}

		[Export]
		static IntPtr CreateCompatibleDC(Args a)
		{
			lock (msLock)
			{
				if (msDefaultBitmap == IntPtr.Zero)
				{
					GdipCreateBitmapFromScan0(1, 1, 0, (int)PixelFormat.Format32bppArgb, IntPtr.Zero, out msDefaultBitmap);
					msObjects[msDefaultBitmap] = new GdiObject { Kind = Kind.Bitmap, Stock = true };
				}
				IntPtr hdc = NewHandle();
				msDcs.Add(hdc, new Dc { Kind = DcKind.Memory, Bitmap = msDefaultBitmap });
				return hdc;
			}
		}

		[Export]
		static IntPtr DeleteDC(Args a)
		{
			lock (msLock)
			{
				Dc dc;
				if (!msDcs.TryGetValue(a[0], out dc) || dc.Kind != DcKind.Memory)
					return IntPtr.Zero;
				msDcs.Remove(a[0]);
			}
			Marshal.FreeHGlobal(a[0]);
			return new IntPtr(1);
		}

		[Export]
		static IntPtr CreateCompatibleBitmap(Args a)
		{
			int w = a.Int(1), h = a.Int(2);
			if (w <= 0 || h <= 0)
				return IntPtr.Zero;
			IntPtr bitmap;
			GdipCreateBitmapFromScan0(w, h, 0, (int)PixelFormat.Format32bppArgb, IntPtr.Zero, out bitmap);
			return Add(bitmap, Kind.Bitmap, null);
		}

		/// <summary>Copies pixels from one DC to another (SRCCOPY).</summary>
		[Export]
		static IntPtr BitBlt(Args a)
		{
			if (a.Int(8) != SRCCOPY)
				return IntPtr.Zero;
			Dc dest = DcOf(a[0]), source = DcOf(a[5]);
			Rectangle from = new Rectangle(a.Int(6), a.Int(7), a.Int(3), a.Int(4));
			Point to = new Point(a.Int(1), a.Int(2));
			using (Bitmap pixels = Read(source, from))
				Copy(dest, pixels, to);
			return new IntPtr(1);
		}

		/// <summary>The pixel's colour as a COLORREF, or CLR_INVALID.</summary>
		[Export]
		static IntPtr GetPixel(Args a)
		{
			using (Bitmap pixel = Read(DcOf(a[0]), new Rectangle(a.Int(1), a.Int(2), 1, 1)))
			{
				Color c = pixel.GetPixel(0, 0);
				return new IntPtr(c.R | (c.G << 8) | (c.B << 16));
			}
		}

		#endregion

		#region gdiplus

		/// <summary>Converts an enhanced metafile (here a GpMetafile, as Metafile.GetHenhmetafile
		/// gives it) to the bytes of a Windows metafile: the picture goes in as one device
		/// independent bitmap, stretched over the metafile's bounds in the given mapping mode.
		/// With no buffer, returns the size the bytes need.</summary>
		[Export]
		static IntPtr GdipEmfToWmfBits(Args a)
		{
			byte[] wmf;
			using (Metafile metafile = new Metafile(a[0], false))
				wmf = WindowsMetafile(metafile, a.Int(3));
			uint size = a.UInt(1);
			if (a[2] == IntPtr.Zero || size == 0)
				return new IntPtr(wmf.Length);
			if (size < wmf.Length)
				return IntPtr.Zero;
			Marshal.Copy(wmf, 0, a[2], wmf.Length);
			return new IntPtr(wmf.Length);
		}

		/// <summary>The enhanced metafile handle Metafile.GetHenhmetafile gives here is the
		/// GpMetafile itself, which the Metafile keeps and frees when it is disposed: nothing is
		/// freed here.</summary>
		[Export]
		static IntPtr DeleteEnhMetaFile(Args a)
		{
			return Result(a[0] != IntPtr.Zero);
		}

		static byte[] WindowsMetafile(Metafile metafile, int mappingMode)
		{
			Rectangle bounds = metafile.GetMetafileHeader().Bounds;
			System.IO.MemoryStream records = new System.IO.MemoryStream();
			System.IO.BinaryWriter w = new System.IO.BinaryWriter(records);
			int maxRecord = 3;
			Action<short, short[]> record = (function, parameters) =>
			{
				w.Write(3 + parameters.Length);
				w.Write(function);
				foreach (short p in parameters)
					w.Write(p);
				maxRecord = Math.Max(maxRecord, 3 + parameters.Length);
			};
			const short META_SETMAPMODE = 0x0103, META_SETWINDOWORG = 0x020B, META_SETWINDOWEXT = 0x020C, META_STRETCHDIB = 0x0F43;
			record(META_SETMAPMODE, new short[] { (short)mappingMode });
			record(META_SETWINDOWORG, new short[] { (short)bounds.Y, (short)bounds.X });
			record(META_SETWINDOWEXT, new short[] { (short)bounds.Height, (short)bounds.Width });
			if (bounds.Width > 0 && bounds.Height > 0)
			{
				using (Bitmap picture = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format24bppRgb))
				{
					using (Graphics g = Graphics.FromImage(picture))
					{
						g.Clear(Color.White);
						g.DrawImage(metafile, new Rectangle(0, 0, bounds.Width, bounds.Height), bounds, GraphicsUnit.Pixel);
					}
					int stride = (bounds.Width * 3 + 3) & ~3;
					byte[] dib = new byte[40 + stride * bounds.Height];
					System.IO.BinaryWriter d = new System.IO.BinaryWriter(new System.IO.MemoryStream(dib));
					d.Write(40); d.Write(bounds.Width); d.Write(bounds.Height); d.Write((short)1); d.Write((short)24);
					d.Write(0); d.Write(stride * bounds.Height); d.Write(0); d.Write(0); d.Write(0); d.Write(0);
					for (int y = 0; y < bounds.Height; y++)
					{
						// Rows go bottom-up, each pixel blue, green, red.
						for (int x = 0; x < bounds.Width; x++)
						{
							Color c = picture.GetPixel(x, bounds.Height - 1 - y);
							int at = 40 + y * stride + x * 3;
							dib[at] = c.B; dib[at + 1] = c.G; dib[at + 2] = c.R;
						}
					}
					short[] parameters = new short[11 + dib.Length / 2];
					parameters[0] = unchecked((short)(SRCCOPY & 0xFFFF)); parameters[1] = (short)(SRCCOPY >> 16);
					parameters[2] = 0; // DIB_RGB_COLORS
					parameters[3] = (short)bounds.Height; parameters[4] = (short)bounds.Width; parameters[5] = 0; parameters[6] = 0;
					parameters[7] = (short)bounds.Height; parameters[8] = (short)bounds.Width; parameters[9] = (short)bounds.Y; parameters[10] = (short)bounds.X;
					Buffer.BlockCopy(dib, 0, parameters, 22, dib.Length);
					record(META_STRETCHDIB, parameters);
				}
			}
			record(0, new short[0]);
			byte[] body = records.ToArray();
			System.IO.MemoryStream file = new System.IO.MemoryStream();
			System.IO.BinaryWriter h = new System.IO.BinaryWriter(file);
			// METAHEADER: in memory, 9-word header, version 0x0300, size in words, no objects.
			h.Write((short)1); h.Write((short)9); h.Write((short)0x0300); h.Write(9 + body.Length / 2);
			h.Write((short)0); h.Write(maxRecord); h.Write((short)0);
			h.Write(body);
			return file.ToArray();
		}

		#endregion
	}
}
