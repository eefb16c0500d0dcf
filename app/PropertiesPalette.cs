// The host's properties palette and entity properties; stands in for the host program's palette plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ElementPropertyManager;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Shows the properties of the selected entities that the element property manager finds (a
	/// compound property by its parts), grouped in its categories (in their priority order), each
	/// edited by its widget.
	/// </summary>
	public class PropertiesPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.Properties";

		private readonly ISelectionSet mSelection;
		private readonly List<DependencyNotifier> mNotifiers = new List<DependencyNotifier>();
		private readonly List<Control> mRows = new List<Control>();
		private readonly List<AElementProperty> mProperties = new List<AElementProperty>();

		public PropertiesPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Properties";
			MinimumWidth = 200;
			MinimumHeight = 60;
			mSelection = Core.ActiveUIContext.SelectionSet;
			mSelection.SelectionChangedEvent += SelectionChanged;
			BuildUI();
		}

		/// <summary>A change of a selected entity (an undo, say) may change the values shown.</summary>
		private NotificationResult EntityChanged(ref NotificationPackage np)
		{
			foreach (AElementProperty property in mProperties)
			{
				property.UpdateUI();
			}
			return NotificationResult.ContinueProcessingPackage;
		}

		private void SelectionChanged(AEntityNode entity, SceneSelectionChangedEventArgs msg)
		{
			BuildUI();
		}

		private void BuildUI()
		{
			ClearUI();
			List<object> nodes = new List<object>();
			foreach (AEntityNode node in mSelection)
			{
				nodes.Add(node);
				mNotifiers.Add(DependencyNotifier.MakeNotifier(node, new DependencyCallback(EntityChanged)));
			}
			if (nodes.Count == 0)
			{
				return;
			}
			// A compound property is shown by the simple properties it is made of.
			foreach (SimpleElementProperty property in ElementPropertyManager.GetSimpleProperties(ElementPropertyManager.GetProperties(nodes)))
			{
				mProperties.Add(property);
			}
			mProperties.Sort();
			List<CategoryInfo> categories = new List<CategoryInfo>();
			foreach (AElementProperty property in mProperties)
			{
				CategoryInfo category = ElementPropertyManager.GetPropertyCategoryInfo(property.Category);
				if (!categories.Contains(category))
				{
					categories.Add(category);
				}
			}
			categories.Sort();
			foreach (CategoryInfo category in categories)
			{
				CollapsiblePanel panel = category.CategoryPanel;
				panel.Text = category.UIName;
				int height = 0;
				foreach (AElementProperty property in mProperties)
				{
					if (property.Category == category.Category)
					{
						Control widget = UIManager.GenerateElementPropertyUI(panel, property).Control;
						mRows.Add((Control)panel.AddControlLeftRightTop(widget, widget.Height));
						height += widget.Height;
					}
				}
				AddControlLeftRightTop(panel, height + UIInfo.RollupMargin + UIInfo.RowHeight(1));
			}
		}

		/// <summary>The category panels are the manager's and outlive this palette; only the widgets go.</summary>
		private void ClearUI()
		{
			foreach (CategoryInfo category in ElementPropertyManager.GetPropertyCategoryInfo().Values)
			{
				Controls.Remove(category.CategoryPanel);
			}
			foreach (Control row in mRows)
			{
				row.Dispose();
			}
			mRows.Clear();
			foreach (AElementProperty property in mProperties)
			{
				property.Dispose();
			}
			mProperties.Clear();
			foreach (DependencyNotifier notifier in mNotifiers)
			{
				notifier.Dispose();
			}
			mNotifiers.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mSelection.SelectionChangedEvent -= SelectionChanged;
				ClearUI();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>An entity property: the value is that of the selected entities, blank when they differ.</summary>
	public abstract class EntityProperty : SimpleElementProperty
	{
		protected abstract object Read(AEntityNode node);

		protected virtual void Write(AEntityNode node, object value)
		{
		}

		public override object Value
		{
			get { return GetValue(RelatedObjects); }
			set { SetValue(value, RelatedObjects); }
		}

		public override object GetValue(List<object> nodeList)
		{
			object value = null;
			IsVaries = false;
			bool first = true;
			foreach (AEntityNode node in nodeList)
			{
				object v = Read(node);
				if (!first && !Equals(value, v))
				{
					IsVaries = true;
				}
				value = v;
				first = false;
			}
			return value;
		}

		/// <summary>Sets the value of every entity as one undoable step.</summary>
		public override void SetValue(object value, List<object> nodeList)
		{
			if (IsReadOnly || Equals(value, GetValue(nodeList)))
			{
				return;
			}
			Core.UndoManager.Begin();
			foreach (AEntityNode node in nodeList)
			{
				Write(node, value);
			}
			Core.UndoManager.Accept("Change " + UIName);
			UpdateUI();
		}
	}

	/// <summary>The name of the selected entities.</summary>
	public class NameProperty : EntityProperty
	{
		public static readonly ClassDesc msCD = new Desc();

		public NameProperty()
		{
			UIName = "Name";
			Category = "General";
			UIPriority = 1;
			PropertyType = typeof(string);
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		protected override object Read(AEntityNode node)
		{
			return node.Name;
		}

		protected override void Write(AEntityNode node, object value)
		{
			node.Name = (string)value;
		}

		/// <summary>Names the entities unless the name typed is blank or holds a character names may not have; the user is told why and the name shown again.</summary>
		public override void SetValue(object value, List<object> nodeList)
		{
			if (CharactersChecker.ValidateInvalidCharacters((string)value, App.TopLevelForm, "An object's name cannot be blank.",
				"An object's name cannot contain any of these characters: > < \\ \" / : ; ? * | , = `") != CharacterTypes.Valid)
			{
				UpdateUI();
				return;
			}
			base.SetValue(value, nodeList);
		}

		private class Desc : APropertyClassDesc
		{
			public override Type HandlerFor { get { return typeof(AEntityNode); } }
			public override AElementProperty CreateProperty() { return new NameProperty(); }
		}
	}

	/// <summary>The layer of the selected entities (read only).</summary>
	public class LayerProperty : EntityProperty
	{
		public static readonly ClassDesc msCD = new Desc();

		public LayerProperty()
		{
			UIName = "Layer";
			Category = "General";
			UIPriority = 2;
			PropertyType = typeof(string);
			IsReadOnly = true;
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		protected override object Read(AEntityNode node)
		{
			return node.Layer == null ? null : node.Layer.Name;
		}

		private class Desc : APropertyClassDesc
		{
			public override Type HandlerFor { get { return typeof(AEntityNode); } }
			public override AElementProperty CreateProperty() { return new LayerProperty(); }
		}
	}

	/// <summary>
	/// The position and size of the selected entities, as one compound property: the X and Y of
	/// each entity's lower left corner, and its width and height as a dual value, in the
	/// document's length unit.
	/// </summary>
	public class PlacementProperty : CompoundElementProperty
	{
		public static readonly ClassDesc msCD = new Desc();

		private readonly List<SimpleElementProperty> mProperties = new List<SimpleElementProperty>();

		public PlacementProperty()
		{
			UIName = "Placement";
			Category = "Location";
			UIPriority = 3;
			mProperties.Add(new CornerProperty("X", 0, 3));
			mProperties.Add(new CornerProperty("Y", 1, 4));
			mProperties.Add(new SizeProperty());
			foreach (SimpleElementProperty property in mProperties)
			{
				property.Parent = this;
			}
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		public override List<SimpleElementProperty> ElementPropertyList
		{
			get { return mProperties; }
		}

		protected override void SetRelatedObjects(List<object> selectedobject)
		{
			foreach (SimpleElementProperty property in mProperties)
			{
				property.RelatedObjects = selectedobject;
			}
		}

		/// <summary>The entity's extents in its figure.</summary>
		internal static Box3 Bounds(AEntityNode node)
		{
			return node.GetBoundingBox() * node.Transform;
		}

		/// <summary>A length in the document's unit, to the places the unit is shown with.</summary>
		internal static float Shown(float length)
		{
			AUnitsConverter units = Core.ActiveUIContext.Document.LengthConverter;
			return (float)Math.Round(units.ConvertTo(length), units.DecimalPlaces);
		}

		private class Desc : APropertyClassDesc
		{
			public override Type HandlerFor { get { return typeof(AEntityNode); } }
			public override AElementProperty CreateProperty() { return new PlacementProperty(); }
		}
	}

	/// <summary>A coordinate of the entities' lower left corners; setting it moves each entity there (one undo step).</summary>
	public class CornerProperty : EntityProperty
	{
		private readonly int mAxis;

		public CornerProperty(string name, int axis, int priority)
		{
			UIName = name;
			Category = "Location";
			UIPriority = priority;
			PropertyType = typeof(float);
			mAxis = axis;
		}

		public override ClassDesc ClassDesc
		{
			get { return PlacementProperty.msCD; }
		}

		protected override object Read(AEntityNode node)
		{
			Box3 bounds = PlacementProperty.Bounds(node);
			return PlacementProperty.Shown(mAxis == 0 ? bounds.Min.X : bounds.Min.Y);
		}

		protected override void Write(AEntityNode node, object value)
		{
			Box3 bounds = PlacementProperty.Bounds(node);
			float move = Core.ActiveUIContext.Document.LengthConverter.ConvertFrom((float)value) - (mAxis == 0 ? bounds.Min.X : bounds.Min.Y);
			Matrix3 transform = (Matrix3)node.Transform.Clone();
			transform.Translation += mAxis == 0 ? new Vector3(move, 0, 0) : new Vector3(0, move, 0);
			node.ChangeTransform(transform, true);
		}

		/// <summary>The box's text is taken as a number; anything else leaves the entities where they are.</summary>
		public override void SetValue(object value, List<object> nodeList)
		{
			float number;
			if (float.TryParse(Convert.ToString(value), out number))
			{
				base.SetValue(number, nodeList);
			}
			else
			{
				UpdateUI();
			}
		}
	}

	/// <summary>
	/// The width and height of the entities as a dual value, each one varying when the entities'
	/// differ; setting them scales each entity to the size through the entity transform helper
	/// (one undo step), keeping the ratio while the value's ratio is locked.
	/// </summary>
	public class SizeProperty : SimpleElementProperty
	{
		public SizeProperty()
		{
			UIName = "Size";
			Category = "Size";
			UIPriority = 5;
			PropertyType = typeof(DualValue);
		}

		public override ClassDesc ClassDesc
		{
			get { return PlacementProperty.msCD; }
		}

		public override object Value
		{
			get { return GetValue(RelatedObjects); }
			set { SetValue(value, RelatedObjects); }
		}

		public override object GetValue(List<object> nodeList)
		{
			DualValue size = null;
			foreach (AEntityNode node in nodeList)
			{
				Vector3 extent = PlacementProperty.Bounds(node).Width;
				float width = PlacementProperty.Shown(extent.X);
				float height = PlacementProperty.Shown(extent.Y);
				if (size == null)
				{
					size = new DualValue(width, height, false, false);
				}
				else
				{
					size.WidthVaries |= size.Width != width;
					size.HeightVaries |= size.Height != height;
				}
			}
			IsVaries = size != null && (size.WidthVaries || size.HeightVaries);
			return size;
		}

		public override void SetValue(object value, List<object> nodeList)
		{
			DualValue size = (DualValue)value;
			AUnitsConverter units = Core.ActiveUIContext.Document.LengthConverter;
			Core.UndoManager.Begin();
			foreach (AEntityNode node in nodeList)
			{
				Vector3 extent = PlacementProperty.Bounds(node).Width;
				float x = size.WidthChanged && extent.X != 0 ? units.ConvertFrom(size.Width) / extent.X : 1f;
				float y = size.HeightChanged && extent.Y != 0 ? units.ConvertFrom(size.Height) / extent.Y : 1f;
				if (size.LockRatio && size.WidthChanged != size.HeightChanged)
				{
					x = y = size.WidthChanged ? x : y;
				}
				EntityTransformHelper.ScaleSelectionSet(new Vector3(x, y, 1f), new List<object> { node });
			}
			Core.UndoManager.Accept("Change " + UIName);
			UpdateUI();
		}
	}

	/// <summary>
	/// A width box and a height box for the size, with the lock that keeps their ratio between
	/// them; Enter or leaving a box sets the value typed (a blank box over differing values
	/// leaves them).
	/// </summary>
	public class DualValueWidgetGenerator : AWidgetGenerator
	{
		public override Type HandlerFor { get { return typeof(SizeProperty); } }

		public override IWidget CreateWidget(object target, IWidgetDescriptor descriptor)
		{
			SimpleElementProperty p = (SimpleElementProperty)descriptor;
			V12TextBox width = new V12TextBox();
			V12TextBox height = new V12TextBox();
			HorizontalLockPanel ratio = new HorizontalLockPanel();
			ratio.Locked = true;
			Panel editor = new Panel();
			width.Dock = DockStyle.Left;
			ratio.Dock = DockStyle.Left;
			ratio.Width = 20;
			height.Dock = DockStyle.Fill;
			editor.Controls.Add(height);
			editor.Controls.Add(ratio);
			editor.Controls.Add(width);
			editor.Resize += delegate { width.Width = (editor.Width - ratio.Width) / 2; };
			EventHandler show = delegate
			{
				DualValue size = (DualValue)p.Value;
				width.Text = size == null || size.WidthVaries ? "" : size.Width.ToString();
				height.Text = size == null || size.HeightVaries ? "" : size.Height.ToString();
			};
			Action<V12TextBox> commit = delegate(V12TextBox box)
			{
				DualValue size = (DualValue)p.Value;
				float typed;
				if (size != null && float.TryParse(box.Text, out typed) && typed != (box == width ? size.Width : size.Height))
				{
					size.LockRatio = ratio.Locked;
					size.WidthChanged = box == width;
					size.HeightChanged = box == height;
					size.Width = box == width ? typed : size.Width;
					size.Height = box == height ? typed : size.Height;
					p.Value = size;
				}
				else
				{
					show(null, EventArgs.Empty);
				}
			};
			foreach (V12TextBox box in new[] { width, height })
			{
				V12TextBox b = box;
				b.Leave += delegate { commit(b); };
				b.KeyDown += delegate(object sender, KeyEventArgs e)
				{
					if (e.KeyCode == Keys.Enter)
						commit(b);
				};
			}
			p.ValueChanged += show;
			show(null, EventArgs.Empty);
			return new ValueWidget(target, descriptor, p.UIName, editor);
		}
	}
}
