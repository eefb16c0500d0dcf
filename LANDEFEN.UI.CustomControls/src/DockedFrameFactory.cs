/*
 * Factory contract for DockedFrame objects in a given dock state. Its overloads add an ID, a
 * proportion and a master-group flag, and it declares an event for frame creation that passes
 * FrameCreatedEventArgs.
 */
namespace LANDEFEN.UI.CustomControls
{
    public delegate void FrameCreatedEventHandler(FrameCreatedEventArgs e);

    public interface IDockedFrameFactory
    {
        DockedFrame CreateDockedFrame(DockState dockState);
        DockedFrame CreateDockedFrame(DockState dockState, int id);
        DockedFrame CreateDockedFrame(DockState dockState, int id, float proportion);
        DockedFrame CreateDockedFrame(DockState dockState, int id, float proportion, bool isMasterGroup);

        event FrameCreatedEventHandler FrameCreated;
    }

}
