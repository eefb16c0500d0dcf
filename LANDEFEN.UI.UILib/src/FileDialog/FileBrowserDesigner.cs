/*
 * Design-time designer for the file browser control: it gives the control focus when attached and
 * reports every point as a hit, so design-time mouse input goes to the control.
 */
namespace LANDEFEN.UI.UILib.FileDialog
{
   using System.Windows.Forms.Design;

   /// <summary>
   /// Designer for the file browser control
   /// </summary>
   internal class FileBrowserDesigner : ParentControlDesigner
   {
      public override void Initialize(System.ComponentModel.IComponent component)
      {
         ((System.Windows.Forms.Control)component).Focus();
         base.Initialize(component);
      }

      protected override bool GetHitTest(System.Drawing.Point point)
      {
         return true;
      }
   }
}
