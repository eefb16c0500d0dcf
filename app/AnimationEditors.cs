// The host's animation editor handlers and palette; stand in for the host program's animation plug-in; not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// The keys of an animated input as both editors show and edit them: times across, values up
	/// (in the curve editor); a key is hit within a few pixels of its mark.
	/// </summary>
	internal static class SocketKeys
	{
		private const int kKeySize = 3;

		public static List<TimeValue> Times(ISceneElement element, bool selectionOnly)
		{
			InSocket socket = (InSocket)element;
			List<TimeValue> times = new List<TimeValue>();
			foreach (TimeValue t in socket.KeyTimes)
			{
				if (!selectionOnly || socket.GetKey(t).Selected)
				{
					times.Add(t);
				}
			}
			return times;
		}

		public static Interval GetRange(ISceneElement element, bool selectionOnly)
		{
			List<TimeValue> times = Times(element, selectionOnly);
			return times.Count == 0 ? Interval.Never : new Interval(times[0], times[times.Count - 1]);
		}

		/// <summary>Moves the keys to the times the map gives, the farthest first along the move.</summary>
		public static void MapX(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly)
		{
			InSocket socket = (InSocket)element;
			List<TimeValue> times = Times(element, selectionOnly);
			if (times.Count > 0 && map.Map(times[0].Seconds, 1) > times[0].Seconds)
			{
				times.Reverse();
			}
			foreach (TimeValue t in times)
			{
				socket.MoveKey(t, new TimeValue(viewParams.SnapX(map.Map(t.Seconds, 1))));
			}
		}

		public static void MapY(ISceneElement element, IValueMap map, bool selectionOnly)
		{
			InSocket socket = (InSocket)element;
			foreach (TimeValue t in Times(element, selectionOnly))
			{
				socket.SetKey(t, (float)map.Map((float)socket.GetKey(t).Value, 1));
			}
		}

		public static void ClearSelection(ISceneElement element)
		{
			InSocket socket = (InSocket)element;
			foreach (TimeValue t in socket.KeyTimes)
			{
				socket.SelectKey(t, false);
			}
		}

		public static void DeleteSelection(ISceneElement element)
		{
			InSocket socket = (InSocket)element;
			foreach (TimeValue t in Times(element, true))
			{
				socket.RemoveKey(t);
			}
		}

		/// <summary>Adds a hit for each key whose mark (at the value's height when curves is set) is in the rectangle.</summary>
		public static void HitTest(ISceneElement element, ArrayList hits, Rectangle rect, IControl2DViewParams viewParams, bool curves)
		{
			InSocket socket = (InSocket)element;
			rect.Inflate(AControl2DUIHandler.HitDelta + kKeySize, AControl2DUIHandler.HitDelta + kKeySize);
			for (int i = 0; i < socket.KeyTimes.Count; i++)
			{
				TimeValue t = socket.KeyTimes[i];
				SocketKey key = socket.GetKey(t);
				int y = curves ? viewParams.YToView((float)key.Value) : rect.Top + rect.Height / 2;
				if (rect.Contains(viewParams.XToView(t.Seconds), y))
				{
					hits.Add(new ControlHitRecord(element, key.Selected ? ControlHitRecord.HitType.SelectedKey : ControlHitRecord.HitType.Key, i));
				}
			}
		}

		/// <summary>A left click selects the key hit.</summary>
		public static bool ProcessHit(ControlHitRecord hit, MouseButtons button)
		{
			if (button != MouseButtons.Left)
			{
				return false;
			}
			InSocket socket = (InSocket)hit.Node;
			socket.SelectKey(socket.KeyTimes[hit.Index], true);
			return true;
		}
	}

	/// <summary>The track editor's handler of animated inputs: a row of key marks.</summary>
	public class SocketTrackUIHandler : ATrackControlUIHandler
	{
		public override string Category
		{
			get { return "Category.UIHandler.TrackControl"; }
		}

		public override string HandlerFor
		{
			get { return typeof(InSocket).FullName; }
		}

		public override bool EditSubTree
		{
			get { return false; }
		}

		public override Interval GetRange(ISceneElement element, bool selectionOnly)
		{
			return SocketKeys.GetRange(element, selectionOnly);
		}

		public override void MapX(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly, ControlHitRecord hit)
		{
			SocketKeys.MapX(element, map, viewParams, selectionOnly);
		}

		public override void MapY(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly, ControlHitRecord hit)
		{
		}

		public override void ClearSelection(ISceneElement element)
		{
			SocketKeys.ClearSelection(element);
		}

		public override void DeleteSelection(ISceneElement element)
		{
			SocketKeys.DeleteSelection(element);
		}

		public override void HitTest(ISceneElement element, ArrayList hits, Rectangle rect, IControl2DViewParams viewParams)
		{
			SocketKeys.HitTest(element, hits, rect, viewParams, false);
		}

		public override bool Paint(ISceneElement element, Graphics g, Rectangle rect, IControl2DViewParams viewParams)
		{
			InSocket socket = (InSocket)element;
			SortedList keys = new SortedList();
			foreach (TimeValue t in socket.KeyTimes)
			{
				keys.Add(t, socket.GetKey(t).Selected);
			}
			g.DrawString(socket.OwningProcNode.Name + " " + socket.Name, SystemFonts.DefaultFont, Brushes.Gray, 2, rect.Top + 2);
			TrackControl.DrawDopeSheetTrack(keys, g, rect, viewParams);
			return true;
		}

		public override bool ProcessHit(ControlHitRecord hit, MouseButtons button, ref string undoString)
		{
			return SocketKeys.ProcessHit(hit, button);
		}

		/// <summary>Removes the keys outside the range.</summary>
		public override void TrimRange(ISceneElement element, Interval range)
		{
			InSocket socket = (InSocket)element;
			foreach (TimeValue t in SocketKeys.Times(element, false))
			{
				if (!range.InInterval(t))
				{
					socket.RemoveKey(t);
				}
			}
		}
	}

	/// <summary>The curve editor's handler of animated float inputs: the value over time and its keys.</summary>
	public class SocketCurveUIHandler : ACurveControlUIHandler
	{
		public override string Category
		{
			get { return "Category.UIHandler.CurveControl"; }
		}

		public override string HandlerFor
		{
			get { return typeof(InSocket).FullName; }
		}

		public override bool EditSubTree
		{
			get { return false; }
		}

		public override Interval GetRange(ISceneElement element, bool selectionOnly)
		{
			return SocketKeys.GetRange(element, selectionOnly);
		}

		public override void MapX(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly, ControlHitRecord hit)
		{
			SocketKeys.MapX(element, map, viewParams, selectionOnly);
		}

		public override void MapY(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly, ControlHitRecord hit)
		{
			SocketKeys.MapY(element, map, selectionOnly);
		}

		public override void ClearSelection(ISceneElement element)
		{
			SocketKeys.ClearSelection(element);
		}

		public override void DeleteSelection(ISceneElement element)
		{
			SocketKeys.DeleteSelection(element);
		}

		public override void HitTest(ISceneElement element, ArrayList hits, Rectangle rect, IControl2DViewParams viewParams)
		{
			SocketKeys.HitTest(element, hits, rect, viewParams, true);
		}

		/// <summary>Draws the value at each pixel across the view, and a square on each key (filled when selected).</summary>
		public override bool Paint(ISceneElement element, Graphics g, Rectangle rect, IControl2DViewParams viewParams)
		{
			InSocket socket = (InSocket)element;
			if (!(socket.GetValue(TimeValue.Zero) is float))
			{
				return false;
			}
			Control2D owner = viewParams.Owner;
			PointF[] line = new PointF[Math.Max(2, owner.Width)];
			for (int x = 0; x < line.Length; x++)
			{
				line[x] = new PointF(x, viewParams.YToView((float)socket.GetValue(new TimeValue(viewParams.XFromView(x)))));
			}
			g.DrawLines(Pens.SteelBlue, line);
			foreach (TimeValue t in socket.KeyTimes)
			{
				SocketKey key = socket.GetKey(t);
				Rectangle mark = new Rectangle(viewParams.XToView(t.Seconds) - 3, viewParams.YToView((float)key.Value) - 3, 6, 6);
				if (key.Selected)
				{
					g.FillRectangle(Brushes.Black, mark);
				}
				g.DrawRectangle(Pens.Black, mark);
			}
			return true;
		}

		public override bool ProcessHit(ControlHitRecord hit, MouseButtons button, ref string undoString)
		{
			return SocketKeys.ProcessHit(hit, button);
		}
	}

	/// <summary>
	/// Palette with the animation editors: the track editor (a row of keys per animated value) and
	/// the curve editor (the values over time) for the opacity of each of the document's styles,
	/// the current frame, and a button that keys every value at the current frame. An editor takes
	/// the focus when clicked, and Delete in it deletes its selected keys. Both editors are drawn
	/// again whenever a value's keys or their selection change.
	/// </summary>
	public class AnimationPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.Animation";
		private const int kTrackHeight = 20;

		private readonly TrackControl mTracks;
		private readonly CurveControl mCurves;
		private readonly NumericUpDown mFrame;
		private IAppearanceStyleCollection mStyles;
		private DependencyNotifier mKeysNotifier;

		/// <summary>Registers the colours the editors draw with.</summary>
		public static void ClassInit(Type thisType)
		{
			const string category = "Animation Editors";
			UIColorManager.RegisterColor("TrackViewGridLines", category, "Grid Lines", Color.FromArgb(210, 210, 210));
			UIColorManager.RegisterColor("TrackViewForgroundText", category, "Text", Color.FromArgb(60, 60, 60));
			UIColorManager.RegisterColor("TrackViewSelectionWindow", category, "Selection Window", Color.FromArgb(60, 120, 180, 240));
			UIColorManager.RegisterColor("TrackViewSelectionOutline", category, "Selection Window Outline", Color.FromArgb(40, 90, 160));
			UIColorManager.RegisterColor("TrackViewRangeBar", category, "Range Bar", Color.FromArgb(120, 120, 120));
			UIColorManager.RegisterColor("TrackViewRangeBarEndPoints", category, "Range Ends", Color.FromArgb(160, 160, 160));
			UIColorManager.RegisterColor("TrackViewRangeBarEndPointsOutline", category, "Range Ends Outline", Color.FromArgb(80, 80, 80));
			UIColorManager.RegisterColor("TrackViewSelectedKey", category, "Selected Key", Color.FromArgb(230, 60, 60));
			UIColorManager.RegisterColor("TrackViewSelectedKeyOutline", category, "Selected Key Outline", Color.FromArgb(120, 20, 20));
			UIColorManager.RegisterColor("TrackViewUnselectedKey", category, "Key", Color.FromArgb(90, 90, 90));
			UIColorManager.RegisterColor("TrackViewUnselectedKeyOutline", category, "Key Outline", Color.Black);
			// Keys typed into an editor are the editor's, not shortcuts.
			MessageFilter.RegisterFocusType(typeof(Control2D));
		}

		public AnimationPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Animation";
			MinimumWidth = 260;
			MinimumHeight = 200;
			mFrame = new NumericUpDown();
			mFrame.Maximum = 1000;
			mFrame.ValueChanged += delegate
			{
				Core.TimeManager.CurrentTime = Core.TimeManager.FrameToTimeValue((int)mFrame.Value);
			};
			AddControlLeftRightTop(mFrame, mFrame.Height);
			Button key = new Button();
			key.Text = "Set Key";
			key.Click += delegate { SetKeys(); };
			AddControlLeftRightTop(key, key.Height);
			mTracks = new TrackControl();
			mTracks.ViewParams = new TimeWindowViewParams(mTracks);
			mTracks.GetTrack += GetTrack;
			mTracks.KeyDown += EditorKeyDown;
			mTracks.MouseDown += delegate { mTracks.Focus(); };
			AddControlLeftRightTop(Frame(mTracks), 100);
			mCurves = new CurveControl();
			TimeWindowViewParams curveView = new TimeWindowViewParams(mCurves);
			// Values 0 to 1 from 110 pixels down to 10.
			curveView.YZoom = 100;
			curveView.Pan = new Point(curveView.Pan.X, -110);
			mCurves.ViewParams = curveView;
			mCurves.KeyDown += EditorKeyDown;
			mCurves.MouseDown += delegate { mCurves.Focus(); };
			AddControlLeftRightTop(Frame(mCurves), 140);
			Core.UIContextManager.UIContextChangedEvent += UIContextChanged;
			Link();
		}

		/// <summary>
		/// A plain panel filled by the editor: windows the editors make for themselves land in it,
		/// not among the palette's laid-out controls.
		/// </summary>
		private static Panel Frame(Control2D editor)
		{
			Panel frame = new Panel();
			editor.Dock = DockStyle.Fill;
			frame.Controls.Add(editor);
			return frame;
		}

		/// <summary>The values the editors show.</summary>
		public ElementInfo[] Tracks
		{
			get { return mTracks.Tracks; }
		}

		private void UIContextChanged(object source, UIContextChangedEventArgs args)
		{
			if (args.Reason == UIContextChangedReason.Created && Core.ActiveUIContext.Document != null)
			{
				Link();
			}
		}

		private void Link()
		{
			if (mStyles != null)
			{
				mStyles.Changed -= StylesChanged;
			}
			mStyles = StyleManager.MakeCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles);
			mStyles.Changed += StylesChanged;
			FillTracks();
		}

		private void StylesChanged(object sender, AppearanceCollectionChangeEventArgs args)
		{
			FillTracks();
		}

		private void FillTracks()
		{
			List<ElementInfo> tracks = new List<ElementInfo>();
			foreach (IAppearanceStyle style in mStyles)
			{
				AProcNode node = style as AProcNode;
				if (node != null && node.InSockets.Count > 0)
				{
					tracks.Add(new ProcNodeInfoStack(node.InSockets[0], new ElementInfo(node)));
				}
			}
			mTracks.Tracks = tracks.ToArray();
			mCurves.Tracks = mTracks.Tracks;
			if (mKeysNotifier != null)
			{
				mKeysNotifier.Dispose();
			}
			List<InSocket> sockets = new List<InSocket>();
			foreach (ElementInfo track in tracks)
			{
				sockets.Add(((ProcNodeInfoStack)track).Socket);
			}
			mKeysNotifier = DependencyNotifier.MakeNotifier(KeysChanged, sockets);
			Redraw();
		}

		private NotificationResult KeysChanged(ref NotificationPackage np)
		{
			Redraw();
			return NotificationResult.Continue;
		}

		private void Redraw()
		{
			mTracks.Redraw(false);
			mCurves.Redraw(false);
		}

		/// <summary>Keys every value at the current frame with its value there, as one undoable step.</summary>
		public void SetKeys()
		{
			TimeValue now = Core.TimeManager.CurrentTime;
			Core.UndoManager.Begin();
			foreach (ElementInfo track in mTracks.Tracks)
			{
				InSocket socket = ((ProcNodeInfoStack)track).Socket;
				socket.SetKey(now, socket.GetValue(now));
			}
			Core.UndoManager.Accept("Set Key");
		}

		private void EditorKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				Core.UndoManager.Begin();
				((Control2D)sender).DeleteSelection();
				Core.UndoManager.Accept("Delete Keys");
			}
		}

		/// <summary>The track whose row is at the location (moved to the row's top), a row per value.</summary>
		private ElementInfo GetTrack(ref int location, out int height, out bool selected)
		{
			height = kTrackHeight;
			int index = location / kTrackHeight;
			if (index < 0 || index >= mTracks.Tracks.Length)
			{
				selected = false;
				return null;
			}
			location = index * kTrackHeight;
			selected = mTracks.Tracks[index].Selected;
			return mTracks.Tracks[index];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Core.UIContextManager.UIContextChangedEvent -= UIContextChanged;
				mStyles.Changed -= StylesChanged;
				mKeysNotifier.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
