/*
 * Starts and stops the store service, the view wrapper around it and the year-summary listener as
 * one unit; Initialize first runs Quit, so a repeat call detaches earlier handlers before
 * attaching them again.
 */
using IxteDex.Store;


namespace GameStorage
{
    public class GameStoragePlugin
    {
        YearSummaryBusiness _yearBusiness = new YearSummaryBusiness();
        IxteDex.Store.StoreSystemService Service = new IxteDex.Store.StoreSystemService();
        public ViewData ViewData = new ViewData();

        public void Initialize(IxteDex.Store.InitData data)
        {
            Quit();
            Service.Init(data);
            this.ViewData.Init(Service);
            Service.OnServiceStart(data.roleId, data.appId);
            _yearBusiness?.Init(this);
        }

        public void Quit()
        {
            Service?.Quit();
            this.ViewData?.Quit();
            _yearBusiness?.Quit();
        }
    }
}
