/*
 * A contract for closing, toggling, hiding and restoring the bag window and its UI.
 */
namespace IxteDex.Store
{
    public interface IStoreViewManager
    {
        void CloseBagWindow();

        void HideUI();

        void ResumeUI();

        void ToggleBagWindow();
    }
}
