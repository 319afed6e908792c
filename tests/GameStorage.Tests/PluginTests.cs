/*
 * Drives GameStoragePlugin as the game does, through Game with plugin set to true. Building Game
 * grants the seeded items on the server, initializes the plugin and runs one client frame, so the
 * bag is already loaded when each test starts. Requests go through ViewData, and broadcasts are
 * caught by MessageHelper listeners, each removed again before the test asserts. Disposing Game
 * calls Plugin.Quit.
 */
using BS.StoreSystem;
using Xunit;

namespace GameStorage.Tests
{
    /// <summary>
    /// What the game calls: GameStoragePlugin and its ViewData, over the stand-in server.
    /// </summary>
    public class PluginTests
    {
        [Fact]
        public void StartLoadsTheBag()
        {
            // Two potion grants add up to 7 in both the view count and the subtotal. A type never
            // granted, like the gem, reads 0.
            using var game = new Game(true, (Game.Potion, 5), (Game.Potion, 2), (Game.Lottery, 1));

            Assert.Equal((7, 1, 0), (game.Count(Game.Potion), game.Count(Game.Lottery), game.Count(Game.Gem)));
            Assert.Equal((7, 1), (Game.Subtotal(Game.Potion), Game.Subtotal(Game.Lottery)));
        }

        [Fact]
        public void UseByTypeTakesAnItemWithinTheLimit()
        {
            using var game = new Game(true, (Game.Potion, 5));
            // With a limit of 1, the first use on target 9 works and leaves 4. The second use on
            // the same target is refused and the count stays 4.
            game.Server.SetUseLimit(Game.Potion, 1);

            Assert.Equal(UseItemError.OK, game.Reply<UseItemError>(cb => game.View.UseItemByItemType(Game.Potion, 9, cb)));
            Assert.Equal(4, game.Count(Game.Potion));
            Assert.Equal(UseItemError.UseTimesTooMuch, game.Reply<UseItemError>(cb => game.View.UseItemByItemType(Game.Potion, 9, cb)));
            Assert.Equal(4, game.Count(Game.Potion));

            var none = new List<UseItemError>();
            // No gem is held, so the callback runs at once, before any frame, with ClientItemNull.
            game.View.UseItemByItemType(Game.Gem, 9, none.Add);
            Assert.Equal(UseItemError.ClientItemNull, Assert.Single(none));
        }

        [Fact]
        public void UseCountsComeFromTheCacheOrTheServer()
        {
            using var game = new Game(true, (Game.Potion, 5));
            // One use on target 9 is recorded before the count is asked for.
            game.Reply<UseItemError>(cb => game.View.UseItemByItemType(Game.Potion, 9, cb));
            var counts = new List<int>();

            // The count is answered at once, with no frame, from the counts the use left behind.
            game.View.GetItemUseTimes(Game.Potion, 9, counts.Add);
            Assert.Equal(1, Assert.Single(counts));

            // Reset clears those cached counts, so the answer now needs a frame. The server still
            // reports 1.
            Game.Reset();
            Assert.Equal(1, game.Reply<int>(cb => game.View.GetItemUseTimes(Game.Potion, 9, cb)));

            counts.Clear();
            // A type with no uses is answered at once, without a frame, with 0.
            game.View.GetItemUseTimes(Game.Gem, 9, counts.Add);
            Assert.Equal(0, Assert.Single(counts));
        }

        [Fact]
        public void LotteryGainIsAnnouncedAfterASpend()
        {
            // The two spends leave 1 lottery item and announce nothing. The grant's push then
            // raises the message once with 2, which matches the held count 3 − 2 + 1.
            using var game = new Game(true, (Game.Lottery, 3));
            var gains = new List<int>();
            MessageHandler<int> onGain = gains.Add;
            MessageHelper.AddListener("GameTasks.YearLotteryProcess.Msg_GetNewLottery", onGain);

            game.Reply<UseItemError>(cb => game.View.UseItemByItemType(Game.Lottery, 0, cb));
            game.Reply<UseItemError>(cb => game.View.UseItemByItemType(Game.Lottery, 0, cb));
            Assert.Empty(gains);
            game.Server.Grant(Game.Role, Game.Lottery, 1);
            game.Client.Update();
            MessageHelper.RemoveListener("GameTasks.YearLotteryProcess.Msg_GetNewLottery", onGain);

            Assert.Equal(2, Assert.Single(gains));
        }

        [Fact]
        public void QuitClearsTheBagAndStopsPushes()
        {
            using var game = new Game(true, (Game.Potion, 5));
            int loads = 0;
            MessageHandler onLoad = () => loads++;
            MessageHelper.AddListener("BS.PubStruct.StoreSystem.STORE_ITEM_LOADED", onLoad);
            // A second Initialize on a running plugin reloads the bag once. The potion count stays
            // 5 instead of doubling.
            game.Plugin.Initialize(game.Data);
            game.Client.Update();
            MessageHelper.RemoveListener("BS.PubStruct.StoreSystem.STORE_ITEM_LOADED", onLoad);
            Assert.Equal((1, 5), (loads, game.Count(Game.Potion)));

            // After Quit, the grant's push arrives at the next frame but adds nothing to the bag.
            game.Plugin.Quit();
            game.Server.Grant(Game.Role, Game.Gem, 1);
            game.Client.Update();

            // Both the store-type container and MYSELF_ITEM_ALL are left empty.
            Assert.Empty(StoreSystemManager.Instance.GetContainer("IXTEDEX_STORETYPE").StoreItems);
            Assert.Empty(Game.DataCenter.GetCollectionData<BS.PubStruct.StoreSystem.Model.IStoreItem>("MYSELF_ITEM_ALL"));
        }
    }
}
