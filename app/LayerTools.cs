// The host's layer tools; stand in for the host program's layer plug-in; not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Layer tools that work on the layers of objects clicked in the viewport: turn a layer off
	/// (each click, until Enter or Esc), make a layer current (one click), isolate the layers of the
	/// objects clicked or windowed (Enter ends) and show the isolated layers' neighbours again.
	/// </summary>
	public static class LayerTools
	{
		public static void ClassInit(Type thisType)
		{
			SpecialSelectionManager.InstallMessageFilter();
		}

		[ActionDesc(ID = "Action.Tools.TurnLayerOffTool", UIName = "Turn Layer Off",
			Description = "Turns off the layer of each object you click; Enter or Esc ends", CategoryID = "Category.Actions.Layers")]
		public static void TurnLayerOff()
		{
			Run(LayerToolsType.TurnLayerOff);
		}

		[ActionDesc(ID = "Action.Tools.MakeLayerCurrentTool", UIName = "Make Object's Layer Current",
			Description = "Makes the layer of the object you click the active layer", CategoryID = "Category.Actions.Layers")]
		public static void MakeLayerCurrent()
		{
			Run(LayerToolsType.MakeLayerCurrent);
		}

		[ActionDesc(ID = "Action.Tools.IsolateLayerTool", UIName = "Isolate Layers",
			Description = "Hides every layer but those of the objects you click or window; Enter ends", CategoryID = "Category.Actions.Layers")]
		public static void IsolateLayer()
		{
			Run(LayerToolsType.IsolateLayer);
		}

		[ActionDesc(ID = "Action.Tools.UnIsolateLayerTool", UIName = "Unisolate Layers",
			Description = "Shows the layers the last isolation hid", CategoryID = "Category.Actions.Layers")]
		public static void UnIsolateLayer()
		{
			if (!SpecialSelectionManager.IsolateStackValid)
			{
				return;
			}
			Core.UndoManager.Begin();
			foreach (DictionaryEntry entry in SpecialSelectionManager.PopIsolateStack())
			{
				((Layer)entry.Key).Visibility = (bool)entry.Value;
			}
			Core.UndoManager.Accept("Unisolate Layers");
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
		}

		/// <summary>
		/// The stand-in host has no block editor; the action of its toolbar, which the layer tools
		/// leave enabled, is there but never enabled.
		/// </summary>
		[ActionDesc(ID = "Action.Palettes.BlockEditorToolbar", UIName = "Block Editor Toolbar",
			Description = "Shows the block editor's toolbar", CategoryID = "Category.Actions.Palettes", InitEnabled = false)]
		public static void BlockEditorToolbar()
		{
		}

		/// <summary>Lets the user pick objects until the tool ends, and applies it to their layers.</summary>
		private static void Run(LayerToolsType type)
		{
			List<Layer> layers = new List<Layer>();
			LayerToolsStatus status;
			SpecialSelectionManager.EnterSelection(type);
			try
			{
				do
				{
					status = SpecialSelectionManager.StartSelection();
					foreach (AEntityNode entity in SpecialSelectionManager.SelectedNodes)
					{
						if (!layers.Contains(entity.Layer))
						{
							layers.Add(entity.Layer);
						}
					}
					SpecialSelectionManager.SelectedNodes.Clear();
					if (type == LayerToolsType.TurnLayerOff && status != LayerToolsStatus.Cancel)
					{
						Apply(type, layers);
						layers.Clear();
					}
				}
				while (status == LayerToolsStatus.Continue);
			}
			finally
			{
				SpecialSelectionManager.ExitSelection();
			}
			if (status == LayerToolsStatus.Finish && type != LayerToolsType.TurnLayerOff)
			{
				Apply(type, layers);
			}
		}

		private static void Apply(LayerToolsType type, List<Layer> layers)
		{
			if (layers.Count == 0)
			{
				return;
			}
			Core.UndoManager.Begin();
			switch (type)
			{
				case LayerToolsType.TurnLayerOff:
					foreach (Layer layer in layers)
					{
						layer.Visibility = false;
					}
					break;
				case LayerToolsType.MakeLayerCurrent:
					Core.ActiveUIContext.ActiveLayer = layers[0];
					break;
				case LayerToolsType.IsolateLayer:
					Hashtable hidden = new Hashtable();
					ForwardTraverser.Traverse(Core.ActiveUIContext.Document, new HideOthersVisitor(layers, hidden));
					SpecialSelectionManager.PushIsolateStack(hidden);
					break;
			}
			Core.UndoManager.Accept("Layer Tool");
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
		}

		/// <summary>Hides the shown layers not kept, noting each one's visibility.</summary>
		private class HideOthersVisitor : SceneGraphVisitor
		{
			private readonly List<Layer> mKeep;
			private readonly Hashtable mHidden;

			public HideOthersVisitor(List<Layer> keep, Hashtable hidden)
			{
				mKeep = keep;
				mHidden = hidden;
			}

			public override TraversalAction PreVisitLayer(Layer layer)
			{
				if (!mKeep.Contains(layer) && layer.Visibility)
				{
					mHidden[layer] = true;
					layer.Visibility = false;
				}
				return TraversalAction.Skip;
			}
		}
	}
}
