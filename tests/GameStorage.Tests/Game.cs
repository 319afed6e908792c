using BS.PubStruct.StoreSystem.Model;
using GameNetClient;
using GameServer;
using GameStorage;
using IxteDex.Store;
using SRFramework;
using SRFramework.DataCenter;
using Xunit;

// The framework's singletons are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameStorage.Tests
{
    /// <summary>
    /// The game's part, as the example plays it: the catalogue in the data center, the stand-in bag
    /// server with a seeded bag, the client over it, and the plug-in (or its service and ViewData
    /// joined as the plug-in joins them), loaded after one frame.
    /// </summary>
    sealed class Game : IDisposable
    {
        public const ulong Role = 7, Potion = 100001, Gem = 100002, Lottery = YearSummaryBusiness.LotteryID;
        public const string App = "test";
        public readonly BagServer Server = new BagServer(App);
        public readonly LocalGameClient Client;
        public readonly StoreSystemService Service = new StoreSystemService();
        public readonly ViewData View = new ViewData();
        public readonly GameStoragePlugin Plugin;
        public readonly InitData Data;

        public Game(bool plugin, params (ulong type, int num)[] seed)
        {
            Reset();
            foreach (var (type, num) in seed)
            {
                Server.Grant(Role, type, num);
            }
            Client = new LocalGameClient(Server);
            Data = new InitData { netClient = Client, roleId = Role, appId = App };
            if (plugin)
            {
                Plugin = new GameStoragePlugin();
                Plugin.Initialize(Data);
                View = Plugin.ViewData;
            }
            else
            {
                Service.Init(Data);
                View.Init(Service);
                Service.OnServiceStart(Role, App);
            }
            Client.Update();
        }

        public static DataCenterServer DataCenter => SRSingleton<DataCenterServer>.Instance;

        /// <summary>
        /// The catalogue is loaded once; the use counts that the data center keeps are cleared.
        /// </summary>
        public static void Reset()
        {
            var types = DataCenter.GetCollectionData<IItemType>(null);
            if (types.Count == 0)
            {
                types.AddRange(new[] { Potion, Gem, Lottery }.Select(id => new ItemType { Id = id, Name = "Item" + id }));
                DataCenter.GetCollectionData<IItemCategory>(null).Add(new ItemCategory { Id = 8, Name = "Lottery" });
            }
            DataCenter.GetCollectionData<IItemUseInfo>(null).Clear();
        }

        public int Count(ulong type) => View.GetStoreItemCountByItemType(type);

        public static int Subtotal(ulong type) => DataCenter.GetCollectionData<IItemSubtotalInfo>("MYSELF_ITEM_COUNT_CONSUMEABLE")
            .Where(x => x.TypeId == (long)type).Cast<BaseSubtotalInfo>().Single().Num;

        public StoreItem Held(ulong type) => (StoreItem)Service.StoreItems.First(x => x.ItemTypeId == type);

        /// <summary>
        /// Sends a request, runs one frame and gives what the callback got.
        /// </summary>
        public T Reply<T>(Action<Action<T>> request)
        {
            var replies = new List<T>();
            request(replies.Add);
            Client.Update();
            return Assert.Single(replies);
        }

        public void Dispose()
        {
            if (Plugin != null)
            {
                Plugin.Quit();
                return;
            }
            Service.Quit();
            View.Quit();
        }
    }
}
