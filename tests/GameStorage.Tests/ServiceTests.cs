/*
 * Exercises StoreSystemService requests through Game with plugin set to false, where the test
 * joins the service and ViewData itself. Each request goes out through the client, Game.Reply runs
 * one frame so the server's answer comes back, and the test checks Success and the bag the service
 * now holds. Other tests cover the error handler, pushes that apply only on a client frame, the
 * countdown of timed items driven by SystemTimer, look-ups by id, and subscribing and
 * unsubscribing through PushService.
 */
using BS.StoreSystem;
using GameNetClient;
using IxteDex.Store;
using ServerMsg.Push;
using Xunit;

namespace GameStorage.Tests
{
    /// <summary>
    /// The store service's requests, over the stand-in server.
    /// </summary>
    public class ServiceTests
    {
        [Fact]
        public void UseMoreItemTakesTheCountAndCountsEachUse()
        {
            using var game = new Game(false, (Game.Potion, 5));
            var item = game.Held(Game.Potion);

            // Using 3 on target 9 takes 5 − 3 = 2 items. Each use counts toward the target, so its
            // count rises to 3.
            var result = game.Reply<RequestResultInfo<ItemUseResultInfo>>(cb => game.Service.UseMoreItem(item, 3, 9, cb));

            Assert.True(result.Success);
            // The result repeats the item id, its item type and the target that were asked for.
            Assert.Equal((item.Id, Game.Potion, 9UL), (result.Result.itemId, result.Result.itemType, result.Result.targetId));
            Assert.Equal(2, game.Count(Game.Potion));
            Assert.Equal(3, game.Service.StoreSystemDataManager.GetItemUseTimes(Game.Potion, 9));
        }

        [Fact]
        public void DropRemovesTheStack()
        {
            using var game = new Game(false, (Game.Potion, 5), (Game.Gem, 1));
            var item = game.Held(Game.Potion);

            // Dropping a stack removes it whole, so it can no longer be found by id. The gem stack
            // is not touched.
            Assert.True(game.Reply<RequestResultInfo>(cb => game.Service.DropStoreCellItem(item, cb)).Success);

            Assert.Null(game.Service.GetDataItemById(item.Id));
            Assert.Equal((0, 1), (game.Count(Game.Potion), game.Count(Game.Gem)));
        }

        [Fact]
        public void DropMoreTakesTheCount()
        {
            using var game = new Game(false, (Game.Potion, 5));

            // Dropping 2 of the 5 potions leaves 3 in the same stack.
            Assert.True(game.Reply<RequestResultInfo>(cb => game.Service.DropMoreItem(game.Held(Game.Potion), 2, cb)).Success);

            Assert.Equal(3, game.Count(Game.Potion));
        }

        [Fact]
        public void MovePutsTheStackOnTheTag()
        {
            using var game = new Game(false, (Game.Potion, 5));

            // The tag given becomes the stack's StoreIndex.
            Assert.True(game.Reply<RequestResultInfo>(cb => game.Service.MoveStoreCellItem(game.Held(Game.Potion), 7, cb)).Success);

            Assert.Equal(7, game.Held(Game.Potion).StoreIndex);
        }

        [Fact]
        public void ExchangeSwapsTheTags()
        {
            using var game = new Game(false, (Game.Potion, 5), (Game.Gem, 1));
            var potion = game.Held(Game.Potion);
            var gem = game.Held(Game.Gem);

            // The two stacks trade their StoreIndex values and end at 1 and 0.
            Assert.True(game.Reply<RequestResultInfo>(cb => game.Service.ExchangeStoreCellItem(potion, gem, cb)).Success);

            Assert.Equal((1, 0), (potion.StoreIndex, gem.StoreIndex));
        }

        [Fact]
        public void SplitMovesTheCountIntoANewStack()
        {
            using var game = new Game(false, (Game.Potion, 5), (Game.Gem, 1));

            // The first stack keeps 3 at index 0. The 2 split off form a new stack at index 2.
            Assert.True(game.Reply<RequestResultInfo>(cb => game.Service.SplitStoreCellItem(game.Held(Game.Potion), 2, cb)).Success);

            var stacks = game.Service.StoreItems.Cast<StoreItem>().Where(x => x.ItemTypeId == Game.Potion);
            Assert.Equal(new[] { (3, 0), (2, 2) }, stacks.Select(x => (x.Count, x.StoreIndex)));
        }

        [Fact]
        public void MergeJoinsTheStacks()
        {
            // Two grants of the same type make two separate stacks, so StoreItems holds two
            // entries to merge.
            using var game = new Game(false, (Game.Potion, 3), (Game.Potion, 2));
            var from = game.Service.StoreItems[0];
            var to = game.Service.StoreItems[1];

            Assert.True(game.Reply<RequestResultInfo>(cb => game.Service.OverlapStoreCellItem(from, to, cb)).Success);

            Assert.Equal(5, Assert.Single(game.Service.StoreItems).Count);
        }

        [Fact]
        public void ErrorHandlerHearsOnlyRefusedRequests()
        {
            using var game = new Game(false, (Game.Potion, 3), (Game.Gem, 1));
            var errors = new List<RequestResultInfo>();
            // The handler hears only failed requests. Merging potions into a gem is refused with
            // BAG/OTHER_ITEM_TYPE, while the drop that follows works and is not reported.
            game.Service.SetErrorResultHander(errors.Add);

            var refused = game.Reply<RequestResultInfo>(cb => game.Service.OverlapStoreCellItem(game.Held(Game.Potion), game.Held(Game.Gem), cb));
            game.Reply<RequestResultInfo>(cb => game.Service.DropMoreItem(game.Held(Game.Potion), 1, cb));

            Assert.Same(refused, Assert.Single(errors));
            Assert.Equal("BAG/OTHER_ITEM_TYPE", ((HttpRequestResultInfo)refused).HttpErrorInfo.code);
            // The refused merge leaves both stacks as they were. Only the drop acts, taking
            // potions from 3 to 2.
            Assert.Equal((2, 1), (game.Count(Game.Potion), game.Count(Game.Gem)));
        }

        [Fact]
        public void ServerPushUpdatesTheBagAndTellsTheGame()
        {
            using var game = new Game(false, (Game.Potion, 1));
            int updates = 0;
            MessageHandler onUpdate = () => updates++;
            MessageHelper.AddListener("BS.PubStruct.StoreSystem.UPDATE_ITEMS", onUpdate);

            // The push waits at the client until the next frame. Until then the gem count and the
            // message count are both 0.
            game.Server.Grant(Game.Role, Game.Gem, 2);
            Assert.Equal((0, 0), (game.Count(Game.Gem), updates));
            game.Client.Update();
            MessageHelper.RemoveListener("BS.PubStruct.StoreSystem.UPDATE_ITEMS", onUpdate);

            Assert.Equal((2, 1), (game.Count(Game.Gem), updates));
        }

        [Fact]
        public void TimedItemsCountDownWithTheTimer()
        {
            using var game = new Game(false, (Game.Potion, 1));
            // The fourth argument gives the gem a time limit of 10, which arrives by push on the
            // frame.
            game.Server.Grant(Game.Role, Game.Gem, 1, 10);
            game.Client.Update();
            var gem = game.Held(Game.Gem);

            // 3 seconds take 10 to 7. The next two steps of 10 stop at 0 instead of going
            // negative, and the potion, which has no time limit, stays at 0.
            BS_GameCommon.SystemTimer.Update(3f);
            Assert.Equal(7f, gem.OutTime);
            BS_GameCommon.SystemTimer.Update(10f);
            BS_GameCommon.SystemTimer.Update(10f);

            Assert.Equal((0f, 0f), (gem.OutTime, game.Held(Game.Potion).OutTime));
        }

        [Fact]
        public void LookUpsFindTypesItemsAndServerTime()
        {
            using var game = new Game(false, (Game.Potion, 1));
            var item = game.Held(Game.Potion);

            // Game.Reset names each catalogue type "Item" followed by its id. The held item's
            // ItemType is the same object the look-up returns.
            Assert.Equal("Item100001", game.Service.GetItemTypeById(Game.Potion).Name);
            Assert.Same(game.Service.GetItemTypeById(Game.Potion), item.ItemType);
            Assert.Null(game.Service.GetItemTypeById(5));
            Assert.Same(item, game.Service.GetDataItemById(item.Id));
            Assert.Null(game.Service.GetDataItemById(item.Id + 100));
            // The server time is checked only to lie within the last minute of the local clock.
            Assert.InRange(game.Service.GetCurrentServerTime(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void PushServiceSubscribesAndUnsubscribes()
        {
            using var game = new Game(false);
            var pushes = new List<OnBagChgPush>();
            var push = new PushService(game.Client);
            // The route is built from the app id and the role id.
            string route = $"/server/bag/appId/{Game.App}/roleId/{Game.Role}";

            push.SubscribeOnBagChg(pushes.Add, route);
            game.Server.Grant(Game.Role, Game.Gem, 2);
            game.Client.Update();
            // After unsubscribing, this listener gets only the first push. The bag still counts 2
            // + 1 = 3, because the service's own subscription is still in place.
            push.UnSubscribeOnBagChg(pushes.Add, route);
            game.Server.Grant(Game.Role, Game.Gem, 1);
            game.Client.Update();

            var item = Assert.Single(Assert.Single(pushes).data.insertData);
            Assert.Equal(((int)Game.Gem, 2), (item.itemType, item.num));
            Assert.Equal(3, game.Count(Game.Gem));
        }
    }
}
