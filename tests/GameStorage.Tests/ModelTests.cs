/*
 * Checks how bag models and server messages are read from literal data. CSV rows and JSON records
 * become item types, categories and include infos. JSON replies and pushes become messages through
 * MsgBase.DeSerialize. Each case asserts the fields that result, including defaults for missing
 * keys and how a pushed item merges into a held one.
 */
using BS.PubStruct.Model.Condition;
using BS_GameCommon;
using BS_GameCommon.DataBind;
using GameNetClient;
using IxteDex.Store;
using LitJson;
using ServerMsg.Push;
using Xunit;

namespace GameStorage.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Parses the JSON with LitJson and lets the new message fill itself from the parsed data.
        /// </summary>
        static T Read<T>(string json) where T : MsgBase, new()
        {
            var msg = new T();
            msg.DeSerialize(JsonMapper.ToObject(json));
            return msg;
        }

        [Fact]
        public void ItemTypeFromCsvRecordParsesPropsAndCopies()
        {
            // Column names and values are paired by position. The props cell holds a whole JSON
            // object.
            var record = new CsvRecord(new[] { "id", "name", "rarity", "duration", "props" }, new[] { "800001", "Ticket", "4", "600", "{\"type\":8,\"diy\":1}" });

            var type = (ItemType)record.GetItemType();

            // Rarity 4 reads as the grade "S+". Duration comes from the duration column, and the
            // parsed props fill Property.
            Assert.Equal((800001UL, "Ticket", "S+", 600UL), (type.Id, type.Name, type.RarityDesc, type.Duration));
            Assert.Equal((8, 1), (type.Property.Type, type.Property.Diy));
            // CopyFrom takes over the id, the name and the raw rarity. It shares the same Property
            // object instead of making a new one, as Assert.Same shows.
            var copy = (ItemType)new ItemType().CopyFrom(type);
            Assert.Equal((800001UL, "Ticket", 4), (copy.Id, copy.Name, copy.Rarity));
            Assert.Same(type.Property, copy.Property);
        }

        [Theory]
        [InlineData(3, "S")]
        [InlineData(1, "B")]
        [InlineData(0, "")]
        public void RarityDescGradesRarity(int rarity, string desc)
        {
            // Rarity 0 gives an empty grade, not a letter.
            Assert.Equal(desc, new ItemType { Rarity = rarity }.RarityDesc);
        }

        [Fact]
        public void CatalogueRecordsBindThroughTheirDataMemberKeys()
        {
            // The keys here are camelCase, such as typeId, canDiy and butlertype, unlike the
            // snake_case server replies. The nested props object fills Property.
            var type = JsonMapper.ToObject("{\"id\":100001,\"typeId\":1,\"name\":\"Potion\",\"canDiy\":1,\"props\":{\"type\":2,\"butlertype\":3}}").ToObject<ItemType>();
            Assert.Equal((100001UL, 1UL, "Potion", 1), (type.Id, type.TypeId, type.Name, type.CanDiy));
            Assert.Equal((2, 3), (type.Property.Type, type.Property.ButlerType));

            var category = JsonMapper.ToObject("{\"id\":8,\"name\":\"Lottery\",\"maxNum\":999,\"region\":2}").ToObject<ItemCategory>();
            Assert.Equal((8UL, "Lottery", 999, 2), (category.Id, category.Name, category.MaxNum, category.Region));

            var include = JsonMapper.ToObject("{\"code\":2,\"Id\":5,\"itemtypeid\":800001,\"num\":3,\"typeid\":8}").ToObject<ItemIncludeInfo>();
            Assert.Equal(((ItemAwardCode)2, 5u, 800001u, 3, 8), (include.Code, include.Id, include.ItemTypeId, include.Num, include.TypeId));
        }

        [Fact]
        public void GetAllReplyReadsListAndServerTime()
        {
            // list and server_time fill data and serverTime, and out_time and owner_type map to
            // outTime and ownerType. The server time stays the string it was sent as.
            var reply = Read<GetMyItemsResponse>("{\"list\":[{\"id\":9,\"item_type\":800001,\"num\":3,\"tag\":2,\"out_time\":60,\"owner_type\":\"role\"}],\"server_time\":\"2026-12-14 08:00:00\"}");

            var item = Assert.Single(reply.data);
            Assert.Equal((9UL, 800001UL, 3, 2, 60, "role"), (item.id, item.item_type, item.num, item.tag, item.outTime, item.ownerType));
            Assert.Equal("2026-12-14 08:00:00", reply.serverTime);
        }

        [Fact]
        public void ChangeReplyReadsItsThreeLists()
        {
            // Each of the three snake_case keys fills its own list, and the lists keep their
            // order.
            var reply = Read<SplitItemResponse>("{\"update_data\":[{\"id\":1,\"num\":2}],\"insert_data\":[{\"id\":2},{\"id\":3}],\"delete_data\":[{\"id\":4}]}");

            Assert.Equal(2, Assert.Single(reply.updateData).num);
            Assert.Equal(new ulong[] { 2, 3 }, reply.insertData.Select(x => x.id));
            Assert.Equal(4UL, Assert.Single(reply.deleteData).id);
        }

        [Fact]
        public void UseTimesReplyIsABareArray()
        {
            // The JSON root is a bare array, not an object, yet it still fills infoList.
            var reply = Read<UseItemTimesResponse>("[{\"target_id\":5,\"count\":2},{\"target_id\":6,\"count\":1}]");

            Assert.Equal(new[] { (5UL, 2), (6UL, 1) }, reply.infoList.Select(x => (x.target_id, x.count)));
        }

        [Fact]
        public void ItemUseResultDefaultsMissingKeys()
        {
            // A missing code reads as -1 and a missing num as 1. A missing msg_param gives an
            // empty list, not null.
            var bare = Read<ItemUseResult>("{\"id\":4}");
            Assert.Equal((-1, 4UL, 1), (bare.code, bare.id, bare.num));
            Assert.Empty(bare.msgParam);

            // The entries of a use reply come from its list key and land in includeData.
            var full = Read<UseItemResponse>("{\"list\":[{\"code\":0,\"typeid\":7,\"msg_param\":[\"a\",\"b\"]}]}").includeData[0];
            Assert.Equal((0, 7UL), (full.code, full.typeid));
            Assert.Equal(new[] { "a", "b" }, full.msgParam);
        }

        [Fact]
        public void PushItemWithoutTagKeepsTheHeldSlot()
        {
            // A push nests its lists under list with camelCase keys. This item carries no tag.
            var push = Read<OnBagChgPush>("{\"list\":{\"updateData\":[{\"id\":9,\"itemType\":800001,\"num\":2,\"outOfTime\":1}]}}");
            var pushed = (StoreItem)Assert.Single(push.data.updateData).GetStoreItem();
            var held = (StoreItem)new IxteDex.Store.ItemInfo { id = 9, item_type = 800001, num = 3, tag = 4 }.GetStoreItem();

            // Count 2 and the OutOfTime status, from outOfTime 1, are copied over. The held
            // StoreIndex 4 stays because the push sent no tag.
            held.CopyFrom(pushed);

            Assert.Equal((2, 4, BS.StoreSystem.ItemStatus.OutOfTime), (held.Count, held.StoreIndex, held.Status));
            // A change list missing from the push reads as empty, not null.
            Assert.Empty(push.data.insertData);
        }
    }
}
