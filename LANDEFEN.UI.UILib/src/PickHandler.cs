/*
 * Shows a context menu that lets the user change the entity chosen by a pick command mode. The
 * menu's top item names the current pick and holds two sub-items: picking in the viewport pushes
 * the mode as the base command mode, and choosing opens a dialog listing the eligible entities in
 * the scene. The Clear item and a confirmed dialog both report their result through OnPick. Every
 * handler returns without doing anything when no pick mode was supplied.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib {
  // ------------------------------------------------------------------------------
  public class PickHandler {
    /// <summary>
    /// Shared by all handlers and the nested visitor; it may be null.
    /// </summary>
    protected PickCMode mPickMode;

    // ------------------------------------------------------------------------------
    public PickHandler(PickCMode pickMode) {
      this.mPickMode = pickMode;
    }

    // ------------------------------------------------------------------------------
    public virtual void Invoke(object sender, EventArgs args) {
      if(null == mPickMode) {
        return; // button wasn't setup with the required instance data
      }

      Entity current = mPickMode.Current;
      ContextMenu context = new ContextMenu();
      // The current entity is cast to AEntityNode to read its name, which is shown in quotes as
      // the menu's top item.
      MenuItem currentMod = new MenuItem((null == current) ? StringTable.GetString("PickHandlerMenuNone") : "\"" + ((AEntityNode)current).Name + "\"");
      MenuItem pickMod = new MenuItem(StringTable.GetString("PickHandlerMenuPickInVP"), new EventHandler(this.Pick));
      currentMod.MenuItems.Add(pickMod);
      MenuItem chooseMod = new MenuItem(StringTable.GetString("PickHandlerMenuPickInDialog"), new EventHandler(this.Choose));
      currentMod.MenuItems.Add(chooseMod);
      context.MenuItems.Add(currentMod);
      MenuItem clearMod = new MenuItem(StringTable.GetString("PickHandlerMenuClear"), new EventHandler(this.Clear));
      // Clear is greyed out when nothing is picked yet.
      clearMod.Enabled = (null != current);
      context.MenuItems.Add(clearMod);
      // The cursor's screen position is converted to the top-level form's client coordinates, so
      // the menu opens under the mouse.
      context.Show(App.TopLevelForm, App.TopLevelForm.PointToClient(Cursor.Position));
    }

    // ------------------------------------------------------------------------------
    public virtual void Clear(object sender, EventArgs args) {
      if(null == mPickMode) {
        return; // button wasn't setup with the required instance data
      }
      // Passing null to OnPick clears the pick.
      mPickMode.OnPick(null);
    }

    // ------------------------------------------------------------------------------
    public virtual void Pick(object sender, EventArgs args) {
      if(null == mPickMode) {
        return; // button wasn't setup with the required instance data
      }
      // No entity is chosen here; the pick happens later through the pushed mode in the viewport.
      App.CommandModeManager.PushBaseMode(mPickMode);
    }

    // ------------------------------------------------------------------------------
    public virtual void Choose(object sender, EventArgs args) {
      if(null == mPickMode) {
        return; // button wasn't setup with the required instance data
      }

      // this is fast, but non-ideal, as it pops up all eligible nodes in a dialog
      // a more ideal solution would be to traverse the tree, allow user to
      // expand/collapse nodes to control what they see, 
      NodePicker picker = new NodePicker();
      picker.Text = mPickMode.Text;
      picker.ButtonText = StringTable.GetString("NodePickerButtonText");
      picker.Multiple = false;
      // Walks the whole document to fill the picker before it is shown, so the list only has
      // entries that IsEligibleNode accepts.
      ForwardTraverser.Traverse(Core.Scene.Document,
                                new PickPopVisitor(picker, mPickMode));
      // If the dialog is cancelled, the current pick stays unchanged.
      if(!picker.RunModal()) {
        return;
      }
      System.Collections.ArrayList selected = picker.GetSelected();
      // A selection that is not exactly one item, or an item that is not an Entity, yields null,
      // which clears the pick just as Clear does.
      Entity entity = (null != selected && 1 == selected.Count) ? selected[0] as Entity : null;
      mPickMode.OnPick(entity);
    }
    // ------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------
    private class PickPopVisitor : SceneGraphVisitor {
      private NodePicker mPick;
      private PickCMode mPickMode;

      // ------------------------------------------------------------------------------
      public PickPopVisitor(NodePicker np, PickCMode pickMode) {
        mPick = np;
        mPickMode = pickMode;
      }
      // ------------------------------------------------------------------------------
      public override TraversalAction VisitEntity(Entity entity) {
        if(mPickMode.IsEligibleNode(entity)) {
          // The second argument preselects the entry that is already the current pick.
          mPick.Add(entity, (entity == mPickMode.Current));
        }
        // Continue is returned for every entity, so the traversal reaches the whole scene.
        return TraversalAction.Continue;
      }
    }
    // ------------------------------------------------------------------------------
  }
}
// ------------------------------------------------------------------------------
