/*
 * Defines the JSON message classes for the bag item HTTP endpoints. Each request class fixes its
 * route and HTTP method in its constructor and writes its fields through JsonHelper, and each
 * response class reads the server's reply back into fields and lists. ItemInfo is the shared item
 * record. BaseItemResponse carries the insert, update and delete lists that the drop, move,
 * exchange, split and merge responses inherit unchanged, while ItemUseResult and
 * UseItemTimesResult are the per-entry records of the use and use-count replies. Each Serialize
 * writes the same JSON keys its DeSerialize reads, so a key renamed in one method must be renamed
 * in the other.
 */
using GameNetClient;
using LitJson;
using System.Collections.Generic;

namespace IxteDex.Store
{
    #region 物品信息结构体
    /// <summary>
    /// Item record used by the list and change replies; StoreItem's constructor copies it into a
    /// bindable entity, taking tag as the container index and out_of_time as the item status.
    /// </summary>
    public class ItemInfo : MsgBase
    {
        public ulong id;
        public int	store_type; //仓库类型
        public int	tag; //放置的位置
        public int	num; //物品数量
        public ulong owner;  //userid
        public ulong item_type; //物品类型
        /// <summary>
        /// Kept as the raw string; StoreItem turns an empty, "0" or unparsable value into
        /// DateTime.MaxValue.
        /// </summary>
        public string expireTime; //过期的时间戳
        /// <summary>
        /// out_of_time and outTime come from two separate keys, out_of_time and out_time; StoreItem
        /// casts the first to an item status and copies the second into OutTime.
        /// </summary>
        public int out_of_time;
        public int outTime;
        public string createdTime;
        public string ownerType;

        public override void DeSerialize(JsonData json)
        {
            // The JSON keys are snake_case while expireTime, outTime, createdTime and ownerType
            // are camelCase, so the key strings here, not the field names, define the wire format.
            id = JsonHelper.ReadBaseType<ulong>(json, "id");
            store_type = JsonHelper.ReadBaseType<int>(json, "store_type");
            tag = JsonHelper.ReadBaseType<int>(json, "tag");
            num = JsonHelper.ReadBaseType<int>(json, "num");
            owner = JsonHelper.ReadBaseType<ulong>(json, "owner");
            item_type = JsonHelper.ReadBaseType<ulong>(json, "item_type");
            expireTime = JsonHelper.ReadBaseType<string>(json, "expire_time");
            out_of_time = JsonHelper.ReadBaseType<int>(json, "out_of_time");
            outTime = JsonHelper.ReadBaseType<int>(json, "out_time");
            createdTime = JsonHelper.ReadBaseType<string>(json, "created_time");
            ownerType = JsonHelper.ReadBaseType<string>(json, "owner_type");
        }

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "id", id);
            JsonHelper.WriteBaseType(json, "store_type", store_type);
            JsonHelper.WriteBaseType(json, "tag", tag);
            JsonHelper.WriteBaseType(json, "num", num);
            JsonHelper.WriteBaseType(json, "owner", owner);
            JsonHelper.WriteBaseType(json, "item_type", item_type);
            JsonHelper.WriteBaseType(json, "expire_time", expireTime);
            JsonHelper.WriteBaseType(json, "out_of_time", out_of_time);
            JsonHelper.WriteBaseType(json, "out_time", outTime);
            JsonHelper.WriteBaseType(json, "created_time", createdTime);
            JsonHelper.WriteBaseType(json, "owner_type", ownerType);
        }
    }
	#endregion

	#region 物品变动返回结构体
	/// <summary>
	/// Shared reply shape for item-changing actions, with the changes returned as three ItemInfo
	/// lists; DropItemResponse, DropMoreItemResponse, MoveItemResponse, ExchangeItemResponse,
	/// SplitItemResponse and MergeItemResponse inherit it with no members of their own.
	/// </summary>
	public class BaseItemResponse : HttpMsgResponse
	{
		public List<ItemInfo> updateData = new List<ItemInfo>();
		public List<ItemInfo> deleteData = new List<ItemInfo>();
		public List<ItemInfo> insertData = new List<ItemInfo>();

		public override void DeSerialize(JsonData json)
		{
			// Replaces the lists created by the field initialisers with whatever ReadArrayClass
			// returns for each key.
			updateData = JsonHelper.ReadArrayClass<ItemInfo>(json, "update_data");
			deleteData = JsonHelper.ReadArrayClass<ItemInfo>(json, "delete_data");
			insertData = JsonHelper.ReadArrayClass<ItemInfo>(json, "insert_data");
		}
		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteArrayClass<ItemInfo>(json, "update_data", updateData);
			JsonHelper.WriteArrayClass<ItemInfo>(json, "delete_data", deleteData);
			JsonHelper.WriteArrayClass<ItemInfo>(json, "insert_data", insertData);
		}
	}
	#endregion

	#region //获取背包全部物品
	/// <summary>
	/// 获取背包中的所有道具
	/// </summary>
	public class GetMyItemsRequest : HttpMsgRequest
	{
		public ulong role_id;
		public string app_id;

		public GetMyItemsRequest()
		{
			route = "v0.1/api/bag/bag/actions/get_all";
			// The only request in this file sent with GET; every other request here uses POST.
			method = HTTPModule.HTTPMethods.Get;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			app_id = JsonHelper.ReadBaseType<string>(json, "app_id");
		}

		public override void Serialize(JsonData json)
		{
            JsonHelper.WriteBaseType(json, "role_id", role_id);
            JsonHelper.WriteBaseType(json, "app_id", app_id);
        }
	}

	public class GetMyItemsResponse : HttpMsgResponse
	{
		public List<ItemInfo> data;
		public string serverTime;

		/// <summary>
		/// The response carries the same route as GetMyItemsRequest; data starts as an empty list
		/// and is replaced on DeSerialize.
		/// </summary>
		public GetMyItemsResponse()
		{
			data = new List<ItemInfo>();
			route = "v0.1/api/bag/bag/actions/get_all";
		}

		public override void DeSerialize(JsonData json)
		{
			// The item array arrives under the key "list", not "data".
			data = JsonHelper.ReadArrayClass<ItemInfo>(json, "list");
			// server_time is kept as the raw string and is not parsed here.
			serverTime = JsonHelper.ReadBaseType<string>(json, "server_time");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteArrayClass<ItemInfo>(json, "list", data);
            JsonHelper.WriteBaseType(json, "server_time", serverTime);
		}
	}
	#endregion

	#region 丢弃物品
	/// <summary>
	/// 丢弃道具
	/// </summary>
	public class DropItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong item_id;

		public DropItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/drop_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_id = JsonHelper.ReadBaseType<ulong>(json, "item_id");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_id", item_id);
		}
	}

    public class DropItemResponse : BaseItemResponse
    {
    }
	#endregion

	#region 丢弃物品
	/// <summary>
	/// 丢弃些许道具
	/// </summary>
	public class DropMoreItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong item_id;
		/// <summary>
		/// Adds num to the role_id and item_id pair that DropItemRequest sends, and is posted to
		/// its own drop_more_item route.
		/// </summary>
		public int	num;

		public DropMoreItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/drop_more_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_id = JsonHelper.ReadBaseType<ulong>(json, "item_id");
			num = JsonHelper.ReadBaseType<int>(json, "num");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_id", item_id);
			JsonHelper.WriteBaseType(json, "num", num);
		}
	}

	public class DropMoreItemResponse : BaseItemResponse
	{
	}

	#endregion

	#region 移动物品
	/// <summary>
	/// 移动道具
	/// </summary>
	public class MoveItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong item_id;
		/// <summary>
		/// Same tag value that ItemInfo carries and StoreItem stores as StoreIndex.
		/// </summary>
		public int	tag;  //放置的位置

		public MoveItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/move_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_id = JsonHelper.ReadBaseType<ulong>(json, "item_id");
			tag = JsonHelper.ReadBaseType<int>(json, "tag");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_id", item_id);
			JsonHelper.WriteBaseType(json, "tag", tag);
		}
	}

	public class MoveItemResponse : BaseItemResponse
	{
	}
	#endregion

	#region 交换物品
	/// <summary>
	/// 交换道具
	/// </summary>
	public class ExchangeItemResponse : BaseItemResponse
	{
	}

	public class ExchangeItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		/// <summary>
		/// The from_item_id and to_item_id keys are the same ones MergeItemRequest uses; only the
		/// route differs.
		/// </summary>
		public ulong from_item_id;	//老物品的id
		public ulong to_item_id;   //新物品的id

		public ExchangeItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/exchange_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			from_item_id = JsonHelper.ReadBaseType<ulong>(json, "from_item_id");
			to_item_id = JsonHelper.ReadBaseType<ulong>(json, "to_item_id");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "from_item_id", from_item_id);
			JsonHelper.WriteBaseType(json, "to_item_id", to_item_id);
		}
	}
	#endregion

	#region 拆分物品
	/// <summary>
	/// 拆分物品
	/// </summary>
	public class SplitItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong item_id;
		/// <summary>
		/// Sent under the key split_num, not num.
		/// </summary>
		public int split_num;

		public SplitItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/split_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_id = JsonHelper.ReadBaseType<ulong>(json, "item_id");
			split_num = JsonHelper.ReadBaseType<int>(json, "split_num");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_id", item_id);
			JsonHelper.WriteBaseType(json, "split_num", split_num);
		}
	}

	public class SplitItemResponse : BaseItemResponse
	{
	}
	#endregion

	#region 合并物品
	/// <summary>
	/// 合并道具
	/// </summary>
	public class MergeItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong from_item_id;
		public ulong to_item_id;

		public MergeItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/merge_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			from_item_id = JsonHelper.ReadBaseType<ulong>(json, "from_item_id");
			to_item_id = JsonHelper.ReadBaseType<ulong>(json, "to_item_id");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "from_item_id", from_item_id);
			JsonHelper.WriteBaseType(json, "to_item_id", to_item_id);
		}
	}

	public class MergeItemResponse : BaseItemResponse
	{
	}
	#endregion

	#region //使用道具
    /// <summary>
    /// One entry of the "list" array in the use-item replies.
    /// </summary>
    public class ItemUseResult : MsgBase
    {
        public int	code;
        public ulong id;
        public ulong typeid;
        public ulong include_id;
        public List<string> msgParam = new List<string>();
		public int num;

        public override void DeSerialize(JsonData json)
        {
            // code passes -1 as the third argument, while id, typeid and include_id pass their own
            // current field values.
            code = JsonHelper.ReadBaseType<int>(json, "code", -1);
            id = JsonHelper.ReadBaseType<ulong>(json, "id", id);
            typeid = JsonHelper.ReadBaseType<ulong>(json, "typeid", typeid);
			// num is not read from the JSON: each DeSerialize sets it to 1, and Serialize does not
			// write it.
			num = 1;
            include_id = JsonHelper.ReadBaseType<ulong>(json, "include_id", include_id);
            // Read only when the key is present; otherwise msgParam keeps its current list, which
            // is empty on a fresh instance.
            if (json.ContainsKey("msg_param"))
                msgParam = JsonHelper.ReadArrayBaseType<string>(json, "msg_param");
        }

        public override void Serialize(JsonData json)
        {
            JsonHelper.WriteBaseType(json, "code", code);
            JsonHelper.WriteBaseType(json, "id", id);
            JsonHelper.WriteBaseType(json, "typeid", typeid);
            JsonHelper.WriteBaseType(json, "include_id", include_id);
            // msg_param is written only when the list is non-null.
            if (msgParam != null)
                JsonHelper.WriteArrayBaseType(json, "msg_param", msgParam);
        }
    }

	public class UseItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong item_id;
		public ulong target_id;

		public UseItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/use_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_id = JsonHelper.ReadBaseType<ulong>(json, "item_id");
			target_id = JsonHelper.ReadBaseType<ulong>(json, "target_id");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_id", item_id);
			JsonHelper.WriteBaseType(json, "target_id", target_id);
		}
	}
	
	public class UseItemResponse : HttpMsgResponse
	{
		/// <summary>
		/// No initializer, so includeData stays null until DeSerialize runs.
		/// </summary>
		public List<ItemUseResult> includeData;

		public UseItemResponse()
		{
			// Route is left empty, unlike GetMyItemsResponse and UseItemTimesResponse, which
			// repeat their request's route.
			route = "";
		}

		public override void DeSerialize(JsonData json)
		{
			includeData = JsonHelper.ReadArrayClass<ItemUseResult>(json, "list");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteArrayClass<ItemUseResult>(json, "list", includeData);
		}
	}
	#endregion

	#region //批量使用道具
	
	public class UseMoreItemRequest : HttpMsgRequest
	{
		public ulong role_id;
		public ulong item_type;
		/// <summary>
		/// Declared as uint here, while the other counts in this file are int.
		/// </summary>
		public uint num;
		public ulong item_id;
		public ulong targetid;

		public UseMoreItemRequest()
		{
			route = "v0.1/api/bag/bag/actions/use_more_item";
			method = HTTPModule.HTTPMethods.Post;
		}

		public override void DeSerialize(JsonData json)
		{
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_type = JsonHelper.ReadBaseType<ulong>(json, "item_type");
			num = JsonHelper.ReadBaseType<uint>(json, "num");
			item_id = JsonHelper.ReadBaseType<ulong>(json, "item_id");
			// The key is camelCase "targetId", unlike every other key in this file, and it must
			// keep that spelling in both methods.
			targetid = JsonHelper.ReadBaseType<ulong>(json, "targetId");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_type", item_type);
			JsonHelper.WriteBaseType(json, "num", num);
			JsonHelper.WriteBaseType(json, "item_id", item_id);
			JsonHelper.WriteBaseType(json, "targetId", targetid);
		}
	}
	
	public class UseMoreItemResponse : HttpMsgResponse
	{
		/// <summary>
		/// Same list shape as UseItemResponse, read from "list" into ItemUseResult entries.
		/// </summary>
		public List<ItemUseResult> includeData;

		public UseMoreItemResponse()
		{
			route = "";
		}

		public override void DeSerialize(JsonData json)
		{
			includeData = JsonHelper.ReadArrayClass<ItemUseResult>(json, "list");
		}

		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteArrayClass<ItemUseResult>(json, "list", includeData);
		}
	}	
	#endregion

	#region //用户道具使用的总量
    public class UseItemTimesRequest : HttpMsgRequest
    {
        public ulong role_id;
		public ulong item_type_id;

        public UseItemTimesRequest()
        {
            route = "v0.1/api/bag/bag/actions/item_use_times";
            method = HTTPModule.HTTPMethods.Post;
        }

        public override void DeSerialize(JsonData json)
        {
			role_id = JsonHelper.ReadBaseType<ulong>(json, "role_id");
			item_type_id = JsonHelper.ReadBaseType<ulong>(json, "item_type_id");
		}

        public override void Serialize(JsonData json)
        {
			JsonHelper.WriteBaseType(json, "role_id", role_id);
			JsonHelper.WriteBaseType(json, "item_type_id", item_type_id);
		}
    }

    /// <summary>
    /// One entry of the item_use_times reply, a target id with its count.
    /// </summary>
    public class UseItemTimesResult : MsgBase
    {
		public ulong target_id;
		public int count;

        public override void DeSerialize(JsonData json)
        {
			target_id = JsonHelper.ReadBaseType<ulong>(json, "target_id");
			count = JsonHelper.ReadBaseType<int>(json, "count");
		}
		public override void Serialize(JsonData json)
		{
			JsonHelper.WriteBaseType(json, "target_id", target_id);
			JsonHelper.WriteBaseType(json, "count", count);
		}

    }

    public class UseItemTimesResponse : HttpMsgResponse
    {
        public List<UseItemTimesResult> infoList;

        public UseItemTimesResponse()
        {
            route = "v0.1/api/bag/bag/actions/item_use_times";
        }

        public override void DeSerialize(JsonData json)
        {
            // The reply body is itself the array, with no wrapping object, so it is put under a
            // "list" key of a new JsonData, letting ReadArrayClass, which reads an array by key,
            // parse it.
            JsonData jsonData = new JsonData();
            jsonData["list"] = json;
            infoList = JsonHelper.ReadArrayClass<UseItemTimesResult>(jsonData, "list");
        }

        public override void Serialize(JsonData json)
        {
            // Writes nothing, so this response cannot be written back to JSON.
            return;
        }
    }
    #endregion
}
