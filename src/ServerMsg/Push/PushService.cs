/*
 * Lets callers subscribe and unsubscribe handlers for the bag-change push through the game client,
 * and defines the messages that push is read into. OnBagChgPush reads its JSON "list" object into
 * BagItems. BagItems reads three arrays of ItemInfo for updated, deleted and inserted entries.
 * Each ItemInfo reads its fields by JSON key, and Serialize writes the same keys back.
 */
namespace ServerMsg.Push
{
    using GameNetClient;
    using System;

    public class PushService
    {
        /// <summary>
        /// Every call is passed to this client; the constructor does not check it for null.
        /// </summary>
        private GameNetClient.INDGameClient client;

        public PushService(GameNetClient.INDGameClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Passes the handler and optional route straight to the client, with the message type
        /// fixed to OnBagChgPush.
        /// </summary>
        public void UnSubscribeOnBagChg(System.Action<OnBagChgPush> handler, string route = null)
        {
            client.UnSubscribe<OnBagChgPush>(handler, route);
        }

        public void SubscribeOnBagChg(System.Action<OnBagChgPush> handler, string route = null)
        {
            client.Subscribe<OnBagChgPush>(handler, route);
        }
    }

    public class ItemInfo : MsgBase
    {
        public ulong id;               // 包裹id, 
        public int storetype;          // 包裹类型
        /// <summary>
        /// Nullable, and read with the nullable reader, unlike the other fields.
        /// </summary>
        public int ? tag;               // 包裹标签
        public int num;                // 包裹数量
        public ulong owner;            // 持有者roleID 
        public int itemType;        // 道具类型
        /// <summary>
        /// Kept as the raw JSON string; no date parsing happens here.
        /// </summary>
        public string expireTime;
        public int isouttime;
        public int outTime;
        public string createdTime;
        public string ownerType;

        #region implemented abstract members of MsgBase

        #region implemented abstract members of MsgBase

        public override void DeSerialize(LitJson.JsonData json)
        {
            id = JsonHelper.ReadBaseType<ulong>(json, "id");         
            // Some field names differ from their JSON keys: storetype is read from "storeType" and
            // isouttime from "outOfTime".
            storetype = JsonHelper.ReadBaseType<int>(json, "storeType");
            tag = JsonHelper.ReadNullableBaseType<int>(json, "tag");
            num = JsonHelper.ReadBaseType<int>(json, "num");         
            owner = JsonHelper.ReadBaseType<ulong>(json, "owner");
            itemType = JsonHelper.ReadBaseType<int>(json, "itemType");
            expireTime = JsonHelper.ReadBaseType<string>(json, "expireTime");
            isouttime = JsonHelper.ReadBaseType<int>(json, "outOfTime");
            outTime = JsonHelper.ReadBaseType<int>(json, "outTime");
            createdTime = JsonHelper.ReadBaseType<string>(json, "createdTime");
            ownerType = JsonHelper.ReadBaseType<string>(json, "ownerType");
        }

        /// <summary>
        /// Writes each field under the same key DeSerialize reads, in the same order.
        /// </summary>
        public override void Serialize(LitJson.JsonData json)
        {
            JsonHelper.WriteBaseType(json, "id", id);
            JsonHelper.WriteBaseType(json, "storeType", storetype);
            JsonHelper.WriteBaseType(json, "tag", tag);
            JsonHelper.WriteBaseType(json, "num", num);
            JsonHelper.WriteBaseType(json, "owner", owner);
            JsonHelper.WriteBaseType(json, "itemType", itemType);
            JsonHelper.WriteBaseType(json, "expireTime", expireTime);
            JsonHelper.WriteBaseType(json, "outOfTime", isouttime);
            JsonHelper.WriteBaseType(json, "outTime", outTime);
            JsonHelper.WriteBaseType(json, "createdTime", createdTime);
            JsonHelper.WriteBaseType(json, "ownerType", ownerType);
        }
        #endregion

        #endregion
    }

    public class BagItems : MsgBase
    {
        /// <summary>
        /// These initial empty lists are replaced by whatever DeSerialize reads, so they hold only
        /// for a message built locally.
        /// </summary>
        public System.Collections.Generic.List<ItemInfo> updateData = new System.Collections.Generic.List<ItemInfo>();
        public System.Collections.Generic.List<ItemInfo> deleteData = new System.Collections.Generic.List<ItemInfo>();
        public System.Collections.Generic.List<ItemInfo> insertData = new System.Collections.Generic.List<ItemInfo>();

        #region implemented abstract members of MsgBase

        public override void DeSerialize(LitJson.JsonData json)
        {
            updateData = JsonHelper.ReadArrayClass<ItemInfo>(json, "updateData");
            deleteData = JsonHelper.ReadArrayClass<ItemInfo>(json, "deleteData");
            insertData = JsonHelper.ReadArrayClass<ItemInfo>(json, "insertData");
        }

        public override void Serialize(LitJson.JsonData json)
        {
            JsonHelper.WriteArrayClass<ItemInfo>(json, "updateData", updateData);//我的道具列表
            JsonHelper.WriteArrayClass<ItemInfo>(json, "deleteData", deleteData);
            JsonHelper.WriteArrayClass<ItemInfo>(json, "insertData", insertData);
        }
        #endregion
    }

    public class OnBagChgPush : MsgBaseResponse
    {
        public BagItems data;
        public OnBagChgPush() : base()
        {
            this.route = "";
        }
        #region implemented abstract members of MsgBase

        public override void DeSerialize(LitJson.JsonData json)
        {
            // The payload sits under the "list" key, not "data", though it is stored in the data
            // field.
            data = JsonHelper.ReadClass<BagItems>(json, "list");
        }

        public override void Serialize(LitJson.JsonData json)
        {
            JsonHelper.WriteClass<BagItems>(json, "list", data);
        }
        #endregion
    }


}
