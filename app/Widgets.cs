// The host's widgets for the generated panels; stands in for the host program's widget plug-in; not part of the product.
using System;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.DeviceManager;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ElementPropertyManager;

namespace LANDEFEN.Host
{
	/// <summary>
	/// A row of a generated panel: the value's name and an editor for it. Socket editors are bound
	/// by the UI library's pipeline helpers; other editors read and write through the descriptor.
	/// </summary>
	public class ValueWidget : Panel, IWidget
	{
		private readonly object mTarget;
		private readonly IWidgetDescriptor mDescriptor;
		private readonly Control mEditor;
		private AutoLayoutPanel mOwningPanel;
		private WidgetPanel mHolder;

		public event EventHandler TargetChanged;

		public ValueWidget(object target, IWidgetDescriptor descriptor, string name, Control editor)
			: this(target, descriptor, name, editor, UIInfo.RowHeight(1))
		{
		}

		/// <summary>
		/// A row as high as given: its editor is made that high and docked at the top, so a slider
		/// that keeps a height of its own keeps it (filling the row, it would fight the layout for
		/// its height); a row higher than one line is held in a widget panel of its height.
		/// </summary>
		public ValueWidget(object target, IWidgetDescriptor descriptor, string name, Control editor, int height)
		{
			mTarget = target;
			mDescriptor = descriptor;
			mEditor = editor;
			Label label = new V12Label();
			string text = name != null && name.StartsWith("Resource.") ? Core.ResourceManager.GetString(name) : name;
			label.Text = text ?? name;
			label.Dock = DockStyle.Left;
			label.Width = 130;
			// Across the row at its own height: a number slider keeps the height of its entry box,
			// and filling the row would make the two resize each other without end under Mono.
			editor.Dock = DockStyle.Top;
			editor.Height = height;
			Controls.Add(editor);
			Controls.Add(label);
			Height = height;
			if (height > UIInfo.RowHeight(1))
			{
				mHolder = new WidgetPanel();
				mHolder.AddControlLeftRightTop(this, height);
			}
		}

		public object Target { get { return mTarget; } }
		public IWidgetDescriptor Descriptor { get { return mDescriptor; } }
		public AutoLayoutPanel OwningPanel { get { return mOwningPanel; } set { mOwningPanel = value; } }
		/// <summary>The row, or the widget panel holding it when it is higher than one line.</summary>
		public Control Control { get { return mHolder != null ? mHolder : (Control)this; } }
		public Control Editor { get { return mEditor; } }
		public bool DoubleWidth { get { return true; } }

		public void UnitsChanged()
		{
		}

		/// <summary>Writes the editor's value to the target (not for socket editors, which the pipeline helpers bind).</summary>
		public void Bind(Func<object> read, Action<object> write)
		{
			Load(read);
			Subscribe(delegate
			{
				write(Value);
				if (TargetChanged != null)
					TargetChanged(this, EventArgs.Empty);
			});
		}

		/// <summary>Raises TargetChanged when a socket editor changes.</summary>
		public void Watch(Action<EventHandler> changed)
		{
			changed(delegate
			{
				if (TargetChanged != null)
					TargetChanged(this, EventArgs.Empty);
			});
		}

		/// <summary>Runs update whenever the socket's value changes, until the control is disposed.</summary>
		public static void Follow(InSocket socket, Control control, MethodInvoker update)
		{
			DependencyNotifier notifier = DependencyNotifier.MakeNotifier(socket, delegate(ref NotificationPackage np)
			{
				if (np.IsChangeMessage)
					update();
				return NotificationResult.Success;
			});
			control.Disposed += delegate { notifier.Dispose(); };
		}

		internal void Load(Func<object> read)
		{
			object value = read();
			if (mEditor is CheckBox)
				((CheckBox)mEditor).Checked = (bool)value;
			else if (mEditor is NumericSlider)
				((NumericSlider)mEditor).Value = Convert.ToDecimal(value);
			else
				mEditor.Text = Convert.ToString(value);
		}

		private object Value
		{
			get
			{
				if (mEditor is CheckBox)
					return ((CheckBox)mEditor).Checked;
				if (mEditor is NumericSlider)
				{
					decimal v = ((NumericSlider)mEditor).Value;
					return mDescriptor is FloatPropertyAttribute ? (object)(float)v : (object)(int)v;
				}
				return mEditor.Text;
			}
		}

		private void Subscribe(EventHandler handler)
		{
			if (mEditor is CheckBox)
				((CheckBox)mEditor).CheckedChanged += handler;
			else if (mEditor is NumericSlider)
				((NumericSlider)mEditor).ValueChanged += handler;
			else
			{
				mEditor.Leave += handler;
				// Enter ends the typing as leaving the box does.
				mEditor.KeyDown += delegate(object sender, KeyEventArgs e)
				{
					if (e.KeyCode == Keys.Enter)
						handler(sender, e);
				};
			}
		}
	}

	/// <summary>Check boxes for yes/no preferences and sockets.</summary>
	public class BoolWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(BoolPropertyAttribute); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			PropertyAttribute p = (PropertyAttribute)descriptor;
			ValueWidget w = new ValueWidget(target, descriptor, p.UIName ?? p.Name, new V12CheckBox());
			w.Bind(delegate { return p.GetValue(TimeValue.Zero, target); }, delegate(object v) { p.SetValue(TimeValue.Zero, target, v); });
			w.Enabled = p.Enabled;
			return w;
		}
	}

	/// <summary>Number sliders for whole-number preferences.</summary>
	public class IntWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(IntPropertyAttribute); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			IntPropertyAttribute p = (IntPropertyAttribute)descriptor;
			NumericSlider slider = new NumericSlider();
			slider.DecimalPlaces = 0;
			slider.Minimum = p.MinValue;
			slider.Maximum = p.MaxValue;
			slider.Increment = p.Increment;
			ValueWidget w = new ValueWidget(target, descriptor, p.UIName ?? p.Name, slider);
			w.Bind(delegate { return p.GetValue(TimeValue.Zero, target); }, delegate(object v) { p.SetValue(TimeValue.Zero, target, v); });
			w.Enabled = p.Enabled;
			return w;
		}
	}

	/// <summary>Number sliders for decimal preferences.</summary>
	public class FloatWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(FloatPropertyAttribute); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			FloatPropertyAttribute p = (FloatPropertyAttribute)descriptor;
			NumericSlider slider = new NumericSlider();
			slider.DecimalPlaces = p.DecimalPlaces;
			slider.Minimum = (decimal)Math.Max(p.MinValue, -1e9f);
			slider.Maximum = (decimal)Math.Min(p.MaxValue, 1e9f);
			slider.Increment = (decimal)p.Increment;
			ValueWidget w = new ValueWidget(target, descriptor, p.UIName ?? p.Name, slider);
			w.Bind(delegate { return p.GetValue(TimeValue.Zero, target); }, delegate(object v) { p.SetValue(TimeValue.Zero, target, v); });
			w.Enabled = p.Enabled;
			return w;
		}
	}

	/// <summary>Text boxes for text and file name preferences.</summary>
	public class StringWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(StringPropertyAttribute); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			PropertyAttribute p = (PropertyAttribute)descriptor;
			ValueWidget w = new ValueWidget(target, descriptor, p.UIName ?? p.Name, new V12TextBox());
			w.Bind(delegate { return p.GetValue(TimeValue.Zero, target); }, delegate(object v) { p.SetValue(TimeValue.Zero, target, v); });
			return w;
		}
	}

	public class FilenameWidgetGenerator : StringWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(FilenamePropertyAttribute); } }
	}

	/// <summary>Number sliders for decimal sockets, bound by the pipeline helpers.</summary>
	public class FloatSocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(FloatInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			NumericSlider slider = new NumericSlider();
			ValueWidget w = new ValueWidget(target, descriptor, ((InSocket)target).Name, slider);
			PipelineUIHelpers.BindToFloatParameter((InSocket)target, slider);
			w.Watch(delegate(EventHandler h) { slider.ValueChanged += h; });
			return w;
		}
	}

	/// <summary>Number sliders for whole-number sockets, bound by the pipeline helpers.</summary>
	public class IntSocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(IntInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			NumericSlider slider = new NumericSlider();
			ValueWidget w = new ValueWidget(target, descriptor, ((InSocket)target).Name, slider);
			PipelineUIHelpers.BindToIntParameter((InSocket)target, slider);
			w.Watch(delegate(EventHandler h) { slider.ValueChanged += h; });
			return w;
		}
	}

	/// <summary>Check boxes for yes/no sockets, bound by the pipeline helpers.</summary>
	public class BoolSocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(BoolInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			V12CheckBox box = new V12CheckBox();
			ValueWidget w = new ValueWidget(target, descriptor, ((InSocket)target).Name, box);
			PipelineUIHelpers.BindToCheckBox((InSocket)target, box);
			w.Watch(delegate(EventHandler h) { box.CheckedChanged += h; });
			return w;
		}
	}

	/// <summary>Colour sliders for colour sockets, bound by the pipeline helpers.</summary>
	public class ColorSocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(ColorInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			RGBSlider slider = new RGBSlider();
			ValueWidget w = new ValueWidget(target, descriptor, ((InSocket)target).Name, slider, slider.Height);
			PipelineUIHelpers.BindToRGBSlider((InSocket)target, slider);
			w.Watch(delegate(EventHandler h) { slider.ColorChanged += h; });
			return w;
		}
	}

	/// <summary>Lists for sockets that take one of a set of values, bound by the pipeline helpers.</summary>
	public class OptionListSocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(OptionListInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			ComboBox box = new ComboBox();
			box.DropDownStyle = ComboBoxStyle.DropDownList;
			ValueWidget w = new ValueWidget(target, descriptor, ((InSocket)target).Name, box);
			PipelineUIHelpers.BindToComboBox((InSocket)target, box);
			w.Watch(delegate(EventHandler h) { box.SelectionChangeCommitted += h; });
			return w;
		}
	}

	/// <summary>Texture buttons for image sockets and the socket of their file, bound by the pipeline helpers.</summary>
	public class TextureSocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(TextureInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			InSocket socket = (InSocket)target;
			TextureButton button = new TextureButton();
			ValueWidget w = new ValueWidget(target, descriptor, socket.Name, button, button.Height);
			PipelineUIHelpers.BindToTextureButton(socket, socket.OwningProcNode.InSockets[((TextureInSocketDesc)descriptor).FilenameSocketName], button);
			w.Watch(delegate(EventHandler h) { button.TextureChanged += h; });
			return w;
		}
	}

	/// <summary>
	/// Buttons for sockets that refer to an object: the button shows the object's name and offers
	/// the pick handler's menu (pick in the view, choose in a list, clear).
	/// </summary>
	public class EntitySocketWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(EntityInSocketDesc); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			InSocket socket = (InSocket)target;
			SocketPickMode mode = new SocketPickMode(socket);
			PickHandler handler = new PickHandler(mode);
			V12Button button = new V12Button();
			button.Tag = handler;
			button.Click += handler.Invoke;
			ValueWidget w = new ValueWidget(target, descriptor, socket.Name, button);
			MethodInvoker show = delegate { button.Text = mode.Current == null ? "None" : mode.Current.Name; };
			show();
			ValueWidget.Follow(socket, button, show);
			return w;
		}
	}

	/// <summary>
	/// Picks the object an object socket refers to: in the view (a click on an object, after which
	/// the earlier mode comes back) or from the pick handler's list; each pick is one undoable step.
	/// </summary>
	public class SocketPickMode : PickCMode
	{
		private static readonly PickModeClassDesc msCD = new PickModeClassDesc();
		private readonly InSocket mSocket;

		public SocketPickMode(InSocket socket)
		{
			mSocket = socket;
		}

		public override Entity Current
		{
			get { return mSocket.GetValue(Core.TimeManager.CurrentTime) as Entity; }
		}

		public override string Text
		{
			get { return mSocket.Name; }
		}

		public override bool IsEligibleNode(Entity entity)
		{
			return entity != null;
		}

		public override void OnPick(Entity entity)
		{
			Core.UndoManager.Begin();
			mSocket.SetValue(Core.TimeManager.CurrentTime, entity);
			Core.UndoManager.Accept(mSocket.Name);
		}

		public override void OnMouseUp(AView3D viewport, MouseEventArgs mea)
		{
			HitItems hits = viewport.HitTestSceneRegion(new HitRegion(HitRegion.HitType.PickBox, HitRegion.HitDirection.Any, true, 4,
				new Point2(mea.X, mea.Y), new Box2(mea.X - 4, mea.Y - 4, mea.X + 4, mea.Y + 4)), false);
			// A hit inside a block reference stands for the outermost reference.
			HitNode hit = hits == null || hits.List.Count == 0 ? null : (HitNode)hits.List[0];
			Entity entity = hit == null ? null : ((hit.BlockReferences != null && hit.BlockReferences.Length > 0) ? hit.BlockReferences[0] : hit.Node) as Entity;
			if (IsEligibleNode(entity))
				OnPick(entity);
			App.CommandModeManager.PopBaseMode();
		}

		public override bool Transparent { get { return false; } }
		public override ClassDesc ClassDesc { get { return msCD; } }
		public override CommandModeCategory Category { get { return CommandModeCategory.Edit; } }
		public override Cursor StandardCursor { get { return Cursors.Hand; } }

		private class PickModeClassDesc : ClassDesc
		{
			public PickModeClassDesc()
			{
				Name = "Pick Object";
			}
		}
	}

	/// <summary>
	/// Puts the UI that the pipeline UI handler registered for a pipeline makes above the
	/// pipeline's generated parameters.
	/// </summary>
	public class PipelineParametersUIHandler : AUIHandler
	{
		public override string Category { get { return "Category.UIHandler.ParameterPanel"; } }

		public override string HandlerFor { get { return typeof(IPipeline).FullName; } }

		public override bool GenerateUI(object obj, AutoLayoutPanel ui)
		{
			APipelineUIHandler handler = UIManager.GetPipelineUIHandler((IPipeline)obj);
			if (handler != null)
			{
				Control c = handler.GenerateUI((IPipeline)obj);
				ui.AddControlLeftRightTop(c, c.Height);
			}
			return false;
		}
	}

	/// <summary>Text boxes for an entity property of the selection (read-only ones are shown greyed).</summary>
	public class ElementPropertyWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(SimpleElementProperty); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			SimpleElementProperty p = (SimpleElementProperty)descriptor;
			V12TextBox box = new V12TextBox();
			box.ReadOnly = p.IsReadOnly;
			ValueWidget w = new ValueWidget(target, descriptor, p.UIName, box);
			// A blank box over differing values leaves them as they are.
			w.Bind(delegate { object v = p.Value; return p.IsVaries ? "" : v; },
				delegate(object v) { if (!(p.IsVaries && (string)v == "")) p.Value = v; });
			p.ValueChanged += delegate { object v = p.Value; box.Text = p.IsVaries ? "" : Convert.ToString(v); };
			return w;
		}
	}
}
