// The host's properties palette and entity properties; stands in for the host program's palette plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ElementPropertyManager;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Shows the properties of the selected entities that the element property manager finds,
	/// grouped in its categories (in their priority order), each edited by its widget.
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
			mProperties.AddRange(ElementPropertyManager.GetProperties(nodes));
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
}
