namespace GameStorage
{
    /// <summary>
    /// Tracks how many lottery tickets of LotteryID the bag holds and broadcasts when that count
    /// goes up.
    /// </summary>
    public class YearSummaryBusiness
    {
        public const ulong LotteryID = 800001;
        /// <summary>
        /// Count from the last load or update; a drop lowers it too, so a ticket gained after a
        /// spend is announced.
        /// </summary>
        int LastHalfLotteryNum = 0;
        GameStoragePlugin _plugin;

        internal void Init(GameStoragePlugin plugin)
        {
            _plugin = plugin;
            MessageHelper.AddListener("BS.PubStruct.StoreSystem.UPDATE_ITEMS", new MessageHandler(PackageUpdate));
            MessageHelper.AddListener("BS.PubStruct.StoreSystem.STORE_ITEM_LOADED", new MessageHandler(OnPackageLoad));
        }

        /// <summary>
        /// Removal builds new delegates over the same methods; these compare equal to the ones
        /// added in Init.
        /// </summary>
        internal void Quit()
        {
            MessageHelper.RemoveListener("BS.PubStruct.StoreSystem.STORE_ITEM_LOADED", new MessageHandler(OnPackageLoad));
            MessageHelper.RemoveListener("BS.PubStruct.StoreSystem.UPDATE_ITEMS", new MessageHandler(PackageUpdate));
            _plugin = null;
        }
        /// <summary>
        /// Unlike PackageUpdate this has no null check, so a load message after Quit would fail.
        /// </summary>
        void OnPackageLoad()
        {
            LastHalfLotteryNum = _plugin.ViewData.GetStoreItemCountByItemType(LotteryID);
        }

        void PackageUpdate()
        {
            if (_plugin == null) return;
            int num =  _plugin.ViewData.GetStoreItemCountByItemType(LotteryID);
            // Only a rise is announced; e.g. going from 1 to 2 broadcasts 2, going from 3 to 1
            // only lowers the count.
            int lastNum = LastHalfLotteryNum;
            LastHalfLotteryNum = num;
            if (lastNum < num) //获取
            {
                MessageHelper.BroadcastMsg("GameTasks.YearLotteryProcess.Msg_GetNewLottery", num);
            }
        }
    }
}
