// The host's widgets for the generated panels; stands in for the host program's widget plug-in; not part of the product.
using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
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

		public event EventHandler TargetChanged;

		public ValueWidget(object target, IWidgetDescriptor descriptor, string name, Control editor)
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
			Controls.Add(editor);
			Controls.Add(label);
			Height = UIInfo.RowHeight(1);
		}

		public object Target { get { return mTarget; } }
		public IWidgetDescriptor Descriptor { get { return mDescriptor; } }
		public AutoLayoutPanel OwningPanel { get { return mOwningPanel; } set { mOwningPanel = value; } }
		public Control Control { get { return this; } }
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
