/*
 * Tests StoreSystemDataManager on its own, with no server or frame. Each test resets the shared
 * catalogue and use counts, builds a manager over a new StoreSystemService, feeds it item lists or
 * use counts, and reads the results from the data center's shared collections. The manager's
 * ClearData runs in a finally block after every test, whether it passes or fails, because the data
 * center is one singleton that the next test also reads.
 */
using BS.PubStruct.StoreSystem.Model;
using IxteDex.Store;
using IxteDex.StoreSystem.Logic.Data;
using Xunit;

namespace GameStorage.Tests
{
    public class DataManagerTests
    {
        /// <summary>
        /// Builds a bag record with an id, an item type and a stack count. GetStoreItem turns it
        /// into the store item the container holds.
        /// </summary>
        static IxteDex.Store.ItemInfo Info(ulong id, ulong type, int num) => new IxteDex.Store.ItemInfo { id = id, item_type = type, num = num };

        static void With(Action<StoreSystemDataManager> test)
        {
            // Refills the catalogue only if it is empty, and clears the cached use counts left by
            // earlier tests.
            Game.Reset();
            var manager = new StoreSystemDataManager(new StoreSystemService());
            try
            {
                test(manager);
            }
            finally
            {
                manager.ClearData();
            }
        }

        [Fact]
        public void SubtotalsFollowLoadsAndUpdates() => With(manager =>
        {
            // The two potion stacks add to 3 + 2 = 5 and the gem to 1. All three stacks also
            // appear in MYSELF_ITEM_ALL.
            manager.ItemContainer.LoadStoreItems(new[] { Info(1, Game.Potion, 3), Info(2, Game.Potion, 2), Info(3, Game.Gem, 1) }.Select(x => x.GetStoreItem()));
            Assert.Equal((5, 1), (Game.Subtotal(Game.Potion), Game.Subtotal(Game.Gem)));
            Assert.Equal(3, Game.DataCenter.GetCollectionData<IStoreItem>("MYSELF_ITEM_ALL").Count);

            // Item 1 drops from 3 to 1, so potions come to 1 + 2 = 3. Deleting item 3 leaves 0
            // gems, and the inserted lottery stack gives 2.
            manager.UpdateStoreItems(new[] { Info(4, Game.Lottery, 2) }, new[] { Info(1, Game.Potion, 1) }, new[] { Info(3, Game.Gem, 1) });

            Assert.Equal((3, 0, 2), (Game.Subtotal(Game.Potion), Game.Subtotal(Game.Gem), Game.Subtotal(Game.Lottery)));
        });

        [Fact]
        public void UseCountsAreAddedAndReplacedPerTarget() => With(manager =>
        {
            // Counts are kept per item type and per target: two uses on target 5 and one on target
            // 6. An item type with no uses reads 0.
            manager.AddItemUseTimes(Game.Potion, 5);
            manager.AddItemUseTimes(Game.Potion, 5);
            manager.AddItemUseTimes(Game.Potion, 6);
            Assert.Equal((2, 1, 0), (manager.GetItemUseTimes(Game.Potion, 5), manager.GetItemUseTimes(Game.Potion, 6), manager.GetItemUseTimes(Game.Gem, 5)));

            // The reply's list replaces all of that type's counts. Target 5 is gone and reads 0,
            // and target 7 is set to 4.
            manager.UpdateItemUseInfo(Game.Potion, new List<UseItemTimesResult> { new UseItemTimesResult { target_id = 7, count = 4 } });
            Assert.Equal((0, 4), (manager.GetItemUseTimes(Game.Potion, 5), manager.GetItemUseTimes(Game.Potion, 7)));

            // A null list clears the potion counts, so target 7 reads 0. The gem's list is kept
            // apart from it.
            manager.UpdateItemUseInfo(Game.Potion, null);
            manager.UpdateItemUseInfo(Game.Gem, new List<UseItemTimesResult> { new UseItemTimesResult { target_id = 5, count = 3 } });
            Assert.Equal((0, 3), (manager.GetItemUseTimes(Game.Potion, 7), manager.GetItemUseTimes(Game.Gem, 5)));
        });

        [Fact]
        public void CategoryIsFoundById() => With(manager =>
        {
            // Category 8 is the one Game.Reset seeds. Id 9 has no match and gives null.
            Assert.Equal("Lottery", ((ItemCategory)manager.GetItemCatoryByCatoryId(8)).Name);
            Assert.Null(manager.GetItemCatoryByCatoryId(9));
        });
    }
}
