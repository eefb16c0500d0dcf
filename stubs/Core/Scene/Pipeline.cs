// Stand-in for the application core (LANDEFEN.CoreApi proc nodes, sockets and widget descriptors); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi
{
	/// <summary>Reads and writes the value a widget shows, for a target (a socket, or the objects of a property).</summary>
	public interface IWidgetDescriptor
	{
		object GetValue(TimeValue t, object target);

		object GetValue(TimeValue t, object target, out Interval validity);

		void SetValue(TimeValue t, object target, object value);
	}

	public interface IFloatWidgetDescriptor : IWidgetDescriptor
	{
		AUnitsConverter UnitsConverter { get; }
		int DecimalPlaces { get; }
		float Increment { get; }
		float MinValue { get; }
		float MaxValue { get; }
		float SliderMinValue { get; }
		float SliderMaxValue { get; }
	}

	public interface IIntWidgetDescriptor : IWidgetDescriptor
	{
		int Increment { get; }
		int MinValue { get; }
		int MaxValue { get; }
	}

	public interface IBoolWidgetDescriptor : IWidgetDescriptor
	{
	}

	public interface IColorWidgetDescriptor : IWidgetDescriptor
	{
	}

	/// <summary>A value chosen from a list: Labels[i] is shown for Values[i].</summary>
	public interface IOptionListWidgetDescriptor : IWidgetDescriptor
	{
		object[] Values { get; }
		string[] Labels { get; }
	}

	/// <summary>Maps a key time or value while keys are edited.</summary>
	public interface IValueMap
	{
		double Map(double t, double weight);
	}

	/// <summary>A node of the evaluation graph (proc nodes and their sockets).</summary>
	public abstract class EvalNode : ADependencyNode, ISceneElement
	{
		/// <summary>The nodes this one is evaluated from.</summary>
		public abstract IList<EvalNode> SubElements { get; }
	}

	/// <summary>An input or output of a proc node.</summary>
	public abstract class ASocket : EvalNode
	{
		internal AProcNode mOwner;

		public abstract string Name { get; }

		public AProcNode OwningProcNode
		{
			get { return mOwner; }
		}
	}

	/// <summary>
	/// Describes an input of a proc node: its id, name, default value and whether the parameter
	/// panel shows it. As a widget descriptor it reads and writes the socket given as target.
	/// </summary>
	public abstract class InSocketDesc : IWidgetDescriptor
	{
		private readonly string mID;
		private readonly string mName;
		private readonly object mDefaultValue;
		private bool mAutoUI = true;
		private bool mIsUIRewirable = true;

		protected InSocketDesc(string id, string name, object defaultValue)
		{
			mID = id;
			mName = name;
			mDefaultValue = defaultValue;
		}

		public string ID
		{
			get { return mID; }
		}

		public string Name
		{
			get { return mName; }
		}

		public object DefaultValue
		{
			get { return mDefaultValue; }
		}

		/// <summary>True when the parameter panel makes a widget for the input.</summary>
		public bool AutoUI
		{
			get { return mAutoUI; }
			set { mAutoUI = value; }
		}

		/// <summary>True when the input may be rewired from the panel.</summary>
		public bool IsUIRewirable
		{
			get { return mIsUIRewirable; }
			set { mIsUIRewirable = value; }
		}

		internal virtual AUnitsConverter Units
		{
			get { return null; }
		}

		public object GetValue(TimeValue t, object target)
		{
			return ((InSocket)target).GetValue(t);
		}

		public object GetValue(TimeValue t, object target, out Interval validity)
		{
			validity = new Interval(true);
			return ((InSocket)target).GetValue(t);
		}

		public void SetValue(TimeValue t, object target, object value)
		{
			((InSocket)target).SetValue(t, value);
		}
	}

	public class FloatInSocketDesc : InSocketDesc, IFloatWidgetDescriptor
	{
		private readonly float mMin, mMax, mSliderMin, mSliderMax, mIncrement;
		private readonly int mDecimalPlaces;
		private readonly AUnitsConverter mUnitsConverter;

		public FloatInSocketDesc(string id, string name, float defaultValue, float min, float max, float sliderMin, float sliderMax,
			float increment, int decimalPlaces, AUnitsConverter unitsConverter)
			: base(id, name, defaultValue)
		{
			mMin = min;
			mMax = max;
			mSliderMin = sliderMin;
			mSliderMax = sliderMax;
			mIncrement = increment;
			mDecimalPlaces = decimalPlaces;
			mUnitsConverter = unitsConverter;
		}

		/// <summary>Converts the stored value to the shown one (dimensionless when none was given).</summary>
		public AUnitsConverter UnitsConverter
		{
			get { return mUnitsConverter ?? Core.UnitsManager.DefaultDimensionlessConverter; }
		}

		internal override AUnitsConverter Units
		{
			get { return mUnitsConverter; }
		}

		public int DecimalPlaces { get { return mDecimalPlaces; } }
		public float Increment { get { return mIncrement; } }
		public float MinValue { get { return mMin; } }
		public float MaxValue { get { return mMax; } }
		public float SliderMinValue { get { return mSliderMin; } }
		public float SliderMaxValue { get { return mSliderMax; } }
	}

	public class IntInSocketDesc : InSocketDesc, IIntWidgetDescriptor
	{
		private readonly int mMin, mMax, mIncrement;

		public IntInSocketDesc(string id, string name, int defaultValue, int min, int max, int increment)
			: base(id, name, defaultValue)
		{
			mMin = min;
			mMax = max;
			mIncrement = increment;
		}

		public int Increment { get { return mIncrement; } }
		public int MinValue { get { return mMin; } }
		public int MaxValue { get { return mMax; } }
	}

	public class BoolInSocketDesc : InSocketDesc, IBoolWidgetDescriptor
	{
		public BoolInSocketDesc(string id, string name, bool defaultValue)
			: base(id, name, defaultValue)
		{
		}
	}

	public class ColorInSocketDesc : InSocketDesc, IColorWidgetDescriptor
	{
		public ColorInSocketDesc(string id, string name, FColor defaultValue)
			: base(id, name, defaultValue)
		{
		}
	}

	public class OptionListInSocketDesc : InSocketDesc, IOptionListWidgetDescriptor
	{
		private readonly object[] mValues;
		private readonly string[] mLabels;

		public OptionListInSocketDesc(string id, string name, object defaultValue, object[] values, string[] labels)
			: base(id, name, defaultValue)
		{
			mValues = values;
			mLabels = labels;
		}

		public object[] Values { get { return mValues; } }
		public string[] Labels { get { return mLabels; } }
	}

	public class StringInSocketDesc : InSocketDesc
	{
		public StringInSocketDesc(string id, string name, string defaultValue)
			: base(id, name, defaultValue)
		{
		}
	}

	/// <summary>An image input (a bitmap frame, none at first); the named input holds the file it may be loaded from.</summary>
	public class TextureInSocketDesc : InSocketDesc
	{
		private readonly string mFilenameSocketName;

		public TextureInSocketDesc(string id, string name, string filenameSocketName)
			: base(id, name, null)
		{
			mFilenameSocketName = filenameSocketName;
		}

		public string FilenameSocketName { get { return mFilenameSocketName; } }
	}

	/// <summary>An input that refers to an object of the scene (none at first).</summary>
	public class EntityInSocketDesc : InSocketDesc
	{
		public EntityInSocketDesc(string id, string name)
			: base(id, name, null)
		{
		}
	}

	/// <summary>Describes an output: which inputs it is computed from (null: all of them).</summary>
	public class OutSocketDesc
	{
		private readonly string mName;
		private readonly string mPrimaryInSocketID;
		private readonly string[] mInSocketIDs;

		public OutSocketDesc(string name, string primaryInSocketID, string[] inSocketIDs)
		{
			mName = name;
			mPrimaryInSocketID = primaryInSocketID;
			mInSocketIDs = inSocketIDs;
		}

		public string Name
		{
			get { return mName; }
		}

		/// <summary>The input the output mainly passes on (the chain shown with the node), or null.</summary>
		public string PrimaryInSocketID
		{
			get { return mPrimaryInSocketID; }
		}

		public string[] InSocketIDs
		{
			get { return mInSocketIDs; }
		}
	}

	/// <summary>A key of an animated input: its value, and whether the animation editors have it selected.</summary>
	public class SocketKey
	{
		private object mValue;
		private bool mSelected;

		public SocketKey(object value)
		{
			mValue = value;
		}

		public object Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		/// <summary>Set through InSocket.SelectKey, which tells the socket's dependents.</summary>
		public bool Selected
		{
			get { return mSelected; }
			internal set { mSelected = value; }
		}
	}

	/// <summary>
	/// An input of a proc node: a value, or the output of another proc node wired to it; animated
	/// when it has keys (values at times).
	/// </summary>
	public class InSocket : ASocket
	{
		private readonly InSocketDesc mDesc;
		private object mValue;
		private OutSocket mConnection;
		private readonly SortedList<TimeValue, SocketKey> mKeys = new SortedList<TimeValue, SocketKey>();

		internal InSocket(InSocketDesc desc)
		{
			mDesc = desc;
			mValue = desc.DefaultValue;
		}

		public InSocketDesc InSocketDesc
		{
			get { return mDesc; }
		}

		public string ID
		{
			get { return mDesc.ID; }
		}

		public override string Name
		{
			get { return mDesc.Name; }
		}

		public bool IsUIRewirable
		{
			get { return mDesc.IsUIRewirable; }
		}

		/// <summary>Converts the value for display; values without units get the dimensionless converter.</summary>
		public AUnitsConverter UnitsConverter
		{
			get { return mDesc.Units ?? Core.UnitsManager.DefaultDimensionlessConverter; }
		}

		/// <summary>The output wired to this input, or null.</summary>
		public OutSocket Connection
		{
			get { return mConnection; }
			set
			{
				mConnection = value;
				Targets.Count = 1;
				Targets[0] = value;
				NotifyDependents(new NotificationPackage(NotificationPackage.StructureMessage, this));
			}
		}

		public override IList<EvalNode> SubElements
		{
			get { return mConnection == null ? new EvalNode[0] : new EvalNode[] { mConnection }; }
		}

		/// <summary>
		/// The value at time t: without keys the stored value; with keys a float input goes in a
		/// straight line from key to key, any other the value of the last key at or before t, and
		/// before the first key and after the last the value stays that key's.
		/// </summary>
		public object GetValue(TimeValue t)
		{
			if (mKeys.Count == 0)
				return mValue;
			int after = 0;
			while (after < mKeys.Count && mKeys.Keys[after] <= t)
				after++;
			if (after == 0)
				return mKeys.Values[0].Value;
			SocketKey before = mKeys.Values[after - 1];
			if (after == mKeys.Count || !(before.Value is float))
				return before.Value;
			double t0 = mKeys.Keys[after - 1].Seconds, t1 = mKeys.Keys[after].Seconds;
			float v0 = (float)before.Value, v1 = (float)mKeys.Values[after].Value;
			return (float)(v0 + (v1 - v0) * (t.Seconds - t0) / (t1 - t0));
		}

		/// <summary>
		/// Stores the value (recorded for undo) and tells the dependents; an animated input (one
		/// with keys) takes it as a key at t.
		/// </summary>
		public void SetValue(TimeValue t, object value)
		{
			if (mKeys.Count > 0)
			{
				SetKey(t, value);
				return;
			}
			object old = mValue;
			mValue = value;
			SceneGraph.SceneUndo.Record(delegate { SetValue(t, old); }, delegate { SetValue(t, value); });
			Changed();
		}

		/// <summary>The times of the keys, in order.</summary>
		public IList<TimeValue> KeyTimes
		{
			get { return mKeys.Keys; }
		}

		/// <summary>The key at time t, or null.</summary>
		public SocketKey GetKey(TimeValue t)
		{
			SocketKey key;
			mKeys.TryGetValue(t, out key);
			return key;
		}

		/// <summary>Puts a key of the value at t, or gives the key there the value (recorded for undo).</summary>
		public void SetKey(TimeValue t, object value)
		{
			SocketKey key = GetKey(t);
			if (key == null)
			{
				PutKey(t, new SocketKey(value));
				return;
			}
			object old = key.Value;
			key.Value = value;
			SceneGraph.SceneUndo.Record(delegate { key.Value = old; Changed(); }, delegate { key.Value = value; Changed(); });
			Changed();
		}

		/// <summary>Selects or deselects the key at t for the animation editors and tells the dependents.</summary>
		public void SelectKey(TimeValue t, bool selected)
		{
			SocketKey key = GetKey(t);
			if (key.Selected == selected)
				return;
			key.Selected = selected;
			NotifyDependents(new NotificationPackage(NotificationPackage.ChangeMessage, this));
		}

		/// <summary>Takes the key at t out (recorded for undo).</summary>
		public void RemoveKey(TimeValue t)
		{
			SocketKey key = GetKey(t);
			if (key == null)
				return;
			mKeys.Remove(t);
			SceneGraph.SceneUndo.Record(delegate { mKeys[t] = key; Changed(); }, delegate { mKeys.Remove(t); Changed(); });
			Changed();
		}

		/// <summary>Moves the key at from to to, replacing a key there (recorded for undo).</summary>
		public void MoveKey(TimeValue from, TimeValue to)
		{
			SocketKey key = GetKey(from);
			if (key == null || from == to)
				return;
			RemoveKey(from);
			RemoveKey(to);
			PutKey(to, key);
		}

		private void PutKey(TimeValue t, SocketKey key)
		{
			mKeys[t] = key;
			SceneGraph.SceneUndo.Record(delegate { mKeys.Remove(t); Changed(); }, delegate { mKeys[t] = key; Changed(); });
			Changed();
		}

		private void Changed()
		{
			NotifyDependents(new NotificationPackage(NotificationPackage.ChangeMessage, this));
			if (mOwner != null)
				mOwner.InputChanged(this);
		}
	}

	/// <summary>An input that takes any number of wired outputs.</summary>
	public class InSocketArray : InSocket
	{
		internal InSocketArray(InSocketDesc desc)
			: base(desc)
		{
		}
	}

	/// <summary>An output of a proc node.</summary>
	public class OutSocket : ASocket
	{
		private readonly OutSocketDesc mDesc;

		internal OutSocket(OutSocketDesc desc)
		{
			mDesc = desc;
		}

		public OutSocketDesc OutSocketDesc
		{
			get { return mDesc; }
		}

		public override string Name
		{
			get { return mDesc.Name; }
		}

		public bool DependsOnInSocket(InSocket socket)
		{
			return mDesc.InSocketIDs == null || Array.IndexOf(mDesc.InSocketIDs, socket.ID) >= 0;
		}

		public override IList<EvalNode> SubElements
		{
			get { return mOwner == null ? new EvalNode[0] : new EvalNode[] { mOwner }; }
		}
	}

	/// <summary>The inputs or outputs of a proc node, by index or by name.</summary>
	public class SocketCollection<T> : IEnumerable<T> where T : ASocket
	{
		private readonly List<T> mSockets = new List<T>();

		internal void Add(T socket)
		{
			mSockets.Add(socket);
		}

		public int Count
		{
			get { return mSockets.Count; }
		}

		public T this[int index]
		{
			get { return mSockets[index]; }
		}

		/// <summary>The socket of the name, or null.</summary>
		public T this[string name]
		{
			get { return mSockets.Find(delegate(T s) { return s.Name == name; }); }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return mSockets.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mSockets.GetEnumerator();
		}
	}

	/// <summary>
	/// A processing node: computes its outputs from its inputs. Subclasses add their sockets in
	/// the constructor; the class descriptor comes from the type manager.
	/// </summary>
	public abstract class AProcNode : EvalNode
	{
		/// <summary>Raised (sender: the node) when any proc node is renamed.</summary>
		public static event EventHandler ProcNodeRenameEvent;

		private readonly SocketCollection<InSocket> mInSockets = new SocketCollection<InSocket>();
		private readonly SocketCollection<OutSocket> mOutSockets = new SocketCollection<OutSocket>();
		private string mName;

		public virtual string Name
		{
			get { return mName; }
			set
			{
				if (mName == value)
					return;
				mName = value;
				if (ProcNodeRenameEvent != null)
					ProcNodeRenameEvent(this, EventArgs.Empty);
			}
		}

		internal void SetName(string name)
		{
			mName = name;
		}

		public ClassDesc ClassDesc
		{
			get { return Core.TypeManager.GetClassDesc(GetType()); }
		}

		public SocketCollection<InSocket> InSockets
		{
			get { return mInSockets; }
		}

		public SocketCollection<OutSocket> OutSockets
		{
			get { return mOutSockets; }
		}

		public override IList<EvalNode> SubElements
		{
			get
			{
				List<EvalNode> nodes = new List<EvalNode>();
				foreach (InSocket socket in mInSockets)
					nodes.Add(socket);
				return nodes;
			}
		}

		protected InSocket AddInSocket(InSocketDesc desc)
		{
			InSocket socket = new InSocket(desc);
			socket.mOwner = this;
			mInSockets.Add(socket);
			return socket;
		}

		protected InSocketArray AddInSocketArray(InSocketDesc desc)
		{
			InSocketArray socket = new InSocketArray(desc);
			socket.mOwner = this;
			mInSockets.Add(socket);
			return socket;
		}

		/// <summary>Adds the output; it watches the inputs it is computed from.</summary>
		protected OutSocket AddOutSocket(OutSocketDesc desc)
		{
			OutSocket socket = new OutSocket(desc);
			socket.mOwner = this;
			mOutSockets.Add(socket);
			return socket;
		}

		/// <summary>An input changed: the outputs computed from it tell their dependents.</summary>
		internal virtual void InputChanged(InSocket socket)
		{
			foreach (OutSocket output in mOutSockets)
			{
				if (output.DependsOnInSocket(socket))
					output.NotifyDependents(new NotificationPackage(NotificationPackage.ChangeMessage, output));
			}
			NotifyDependents(new NotificationPackage(NotificationPackage.ChangeMessage, this));
		}
	}

	/// <summary>An input of a style's pipeline as the style panels bind it.</summary>
	public class PipelineParameterInput
	{
		private readonly InSocket mInSocket;

		public PipelineParameterInput(InSocket inSocket)
		{
			mInSocket = inSocket;
		}

		public InSocket InSocket
		{
			get { return mInSocket; }
		}
	}
}
