/*
 * Sends bag requests through the game network client for one role, and writes successful replies
 * back into the shared StoreSystemDataManager before passing them to the caller. Each public
 * method builds a request object stamped with the stored role id, sends it, and in the reply
 * lambda treats HTTP 200 as success. On success, the full listing replaces the container's
 * contents, item operations apply the server's insert, update and delete lists, and use requests
 * add to locally recorded use counts. The caller's callback, which may be null, runs after any
 * cache update, so it sees the refreshed data. It also runs when the code is not 200.
 */
using BS.StoreSystem;
using BS_GameCommon;
using GameNetClient;
using HTTPModule;
using IxteDex.StoreSystem.Logic.Data;
using SRFramework.Client;
using SRFramework.MsgCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxteDex.Store
{
    /// <summary>
    /// 背包相关服务端消息处理类
    /// </summary>
    public class StoreSystemNetSender : IStoreSystemController
    {
        /// <summary>
        /// Client used for every request. It is set by InitClient and is null until then.
        /// </summary>
        INDGameClient gameClient;
        /// <summary>
        /// Role id copied into each request. Only GetMyItem also sends mAppId.
        /// </summary>
        private ulong mRoleId;
        string mAppId;
        /// <summary>
        /// Cache shared with the handler built in StoreSystemService.Init. Every success path here
        /// writes into it.
        /// </summary>
        StoreSystemDataManager mDataManager;

        /// <summary>
        /// Takes the client, role and app id from InitData. The data manager has to exist already,
        /// because reply lambdas use it directly.
        /// </summary>
        public StoreSystemNetSender(InitData data, StoreSystemDataManager dataManager)
        {
            mDataManager = dataManager;
            InitClient(data.netClient, data.roleId, data.appId);
        }

        /// <summary>
        /// Can be called again later to switch client or role. Requests sent after that use the new
        /// values, while replies already pending still update the same data manager.
        /// </summary>
        public void InitClient(INDGameClient client, ulong roleId, string appId)
        {
            this.gameClient = client;
            mRoleId = roleId;
            this.mAppId = appId;
        }


        /// <summary>
        /// 查询玩家背包数据
        /// </summary>
        public void GetMyItem(Action< RequestResultInfo<List<IStoreItem>>> callback = null)
        {
            // Only this request sets an explicit HTTP method and route. The other request types
            // are sent with just their fields filled in.
            GetMyItemsRequest request = new GetMyItemsRequest
            {
                method = HTTPMethods.Get,
                role_id = mRoleId,
                app_id = mAppId,
                route = "v0.1/api/bag/bag/actions/get_all"
            };
            // Lambda parameter Msg is the parsed response. Its HttpCode decides between filling
            // the cache and returning an empty list.
            gameClient.SendRequest<GetMyItemsResponse>(request, (Msg) =>
             {

                 if (Msg.HttpCode == 200)
                 {
                     BS_GameCommon.LogUtil.Log(string.Format("GetAllItems.result item count:{0}, time:{1}", Msg.data.Count, Msg.serverTime));

                     // Each server record is wrapped in a StoreItem so the container and callers
                     // see IStoreItem instances.
                     var itemList = new List<IStoreItem>();
                     foreach (var item in Msg.data)
                     {
                         itemList.Add(new StoreItem(item));
                     }

                     // Server time is updated only when the string parses. On a parse failure
                     // TodayServerTime keeps its previous value and the item list is still loaded.
                     if(DateTime.TryParse(Msg.serverTime, out var date))
                     {
                         mDataManager.TodayServerTime = date;
                     }

                     // Replaces the cached bag contents with this full listing. This happens
                     // before the callback, so the callback reads the new state.
                     mDataManager.ItemContainer.LoadStoreItems(itemList);

                     // The result carries both the raw response and the same list object that was
                     // just loaded into the container.
                     var resultInfo = new HttpRequestResultInfo<List<IStoreItem>>(Msg, itemList);
                     callback?.Invoke(resultInfo);
                 }


                 else
                 {
                     // On failure the caller gets an empty list, and the container and server time
                     // are left unchanged.
                     var resultInfo = new HttpRequestResultInfo<List<IStoreItem>>(Msg, new List<IStoreItem>());
                     callback?.Invoke(resultInfo);
                 }
             });
        }

        /// <summary>
        /// 使用单种背包数据
        /// </summary>
        public void UseItem(IStoreItem src_dataItem, ulong targetId, Action<RequestResultInfo<ItemUseResultInfo>> callback = null)
        {
            // Single use sends no count. The server applies one use of item_id to target_id.
            UseItemRequest msg = new UseItemRequest();
            msg.role_id = mRoleId;
            msg.target_id = targetId;
            msg.item_id = src_dataItem.Id;

            gameClient.SendRequest<UseItemResponse>(msg, info =>
            {
                // Logs the result code, HTTP code and number of returned items, with 0 when
                // includeData is null.
                LogUtil.Log(string.Format("Use Item Response:code = {0}, HttpCode = {1}, length={2}", info.code, info.HttpCode, info.includeData == null ? 0 : info.includeData.Count));

                // Default result without a returned item. It is used on failure, and on success
                // when the server returns nothing.
                var result = ModelFactory.GetItemUseResultInfo(src_dataItem.Id, src_dataItem.ItemTypeId, targetId);
                // Only a 200 reply can replace the default result and record a use.
                if (info.HttpCode == 200)
                {
                    // A null includeData makes this comparison false, so null and empty lists both
                    // keep the default result.
                    if (info.includeData?.Count > 0)
                    {
                        // Only the first returned item goes into the result. Any further entries
                        // are ignored.
                        var item = info.includeData.FirstOrDefault();
                        if (item != null)
                        {
                            result = ModelFactory.GetItemUseResultInfo(src_dataItem.Id, src_dataItem.ItemTypeId, targetId, item);
                        }
                    }

                    //记录道具使用次数
                    mDataManager.AddItemUseTimes(src_dataItem.ItemTypeId, targetId);
                }

                callback?.Invoke(new HttpRequestResultInfo<ItemUseResultInfo>(info, result));
            });
        }

        /// <summary>
        /// 使用有次数的元素背包数据
        /// </summary>
        public void UseMoreItem(IStoreItem src_dataItem, uint num, ulong targetId, Action<RequestResultInfo<ItemUseResultInfo>> callback = null)
        {
            // Batch use: the request carries num plus the item's type id, unlike single use.
            UseMoreItemRequest msg = new UseMoreItemRequest();
            msg.role_id = mRoleId;
            msg.targetid = targetId;
            msg.item_id = src_dataItem.Id;
            msg.num = num;
            msg.item_type = src_dataItem.ItemType.Id;
            gameClient.SendRequest<UseMoreItemResponse>(msg, info =>
            {
                LogUtil.Log(string.Format("Use Item Response:code = {0}, HttpCode = {1}, length={2}",
                    info.code, info.HttpCode, info.includeData == null ? 0 : info.includeData.Count));

                // Same default-then-first-item result rule as UseItem.
                var result = ModelFactory.GetItemUseResultInfo(src_dataItem.Id, src_dataItem.ItemTypeId, targetId);
                if (info.HttpCode == 200)
                {
                    if (info.includeData?.Count > 0)
                    {
                        var item = info.includeData.FirstOrDefault();
                        if (item != null)
                        {
                            result = ModelFactory.GetItemUseResultInfo(src_dataItem.Id, src_dataItem.ItemTypeId, targetId, item);
                        }
                    }

                    //记录道具使用次数
                    for (int i = 0; i < num; i++)
                    {
                        // The use count goes up once per unit. For num = 3 this runs three times,
                        // and for num = 0 nothing is recorded even on success.
                        mDataManager.AddItemUseTimes(src_dataItem.ItemTypeId, targetId);
                    }
                }

                // The callback runs whether or not the code was 200. Failure shows up only through
                // the wrapped response.
                callback?.Invoke(new HttpRequestResultInfo<ItemUseResultInfo>(info, result));
            });
        }


        /// <summary>
        /// Swaps the contents of two cells, identified by the source and target item ids.
        /// </summary>
        public void ExchangeStoreCellItem(IStoreItem src_dataItem, IStoreItem tag_dataItem, Action<RequestResultInfo> callback = null)
        {
            ExchangeItemRequest msg = new ExchangeItemRequest();
            msg.role_id = mRoleId;
            msg.from_item_id = src_dataItem.Id;
            msg.to_item_id = tag_dataItem.Id;
            gameClient.SendRequest<ExchangeItemResponse>(msg, (info) =>
            {
                //更新背包数据
                if (info.HttpCode == 200)
                {
                    // The server replies with change lists rather than a full bag. Applying them
                    // keeps the cache in step without another GetMyItem call.
                    mDataManager.UpdateStoreItems(info.insertData, info.updateData, info.deleteData);
                }
                // Non-generic result: callers of cell operations get only the status, not the
                // changed items.
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }


        /// <summary>
        /// Splits num units off the given stack. The server decides where the new stack goes and
        /// reports it in insertData.
        /// </summary>
        public void SplitStoreCellItem(IStoreItem item, int num, Action<RequestResultInfo> callback = null)
        {
            SplitItemRequest msg = new SplitItemRequest();
            msg.role_id = mRoleId;
            msg.item_id = item.Id;
            msg.split_num = num;
            gameClient.SendRequest<SplitItemResponse>(msg, (info) =>
            {
                //更新背包数据
                if (info.HttpCode == 200)
                {
                    mDataManager.UpdateStoreItems(info.insertData, info.updateData, info.deleteData);
                }
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }

        /// <summary>
        /// Merges the source stack into the target stack. The reply lists which items changed or
        /// were removed.
        /// </summary>
        public void OverlapStoreCellItem(IStoreItem src_dataItem, IStoreItem tar_dataItem, Action<RequestResultInfo> callback = null)
        {
            MergeItemRequest msg = new MergeItemRequest();
            msg.role_id = mRoleId;
            msg.from_item_id = src_dataItem.Id;
            msg.to_item_id = tar_dataItem.Id;
            gameClient.SendRequest<MergeItemResponse>(msg, (info) =>
            {
                //更新背包数据
                if (info.HttpCode == 200)
                {
                    mDataManager.UpdateStoreItems(info.insertData, info.updateData, info.deleteData);
                }
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }


        /// <summary>
        /// Moves an item to the cell given by targetTag. The server reports any displaced items
        /// through the same change lists.
        /// </summary>
        public void MoveStoreCellItem(IStoreItem src_dataItem, int targetTag, Action<RequestResultInfo> callback = null)
        {
            MoveItemRequest msg = new MoveItemRequest();
            msg.role_id = mRoleId;
            msg.item_id = src_dataItem.Id;
            msg.tag = targetTag;
            gameClient.SendRequest<MoveItemResponse>(msg, (info) =>
            {

                //更新背包数据
                if (info.HttpCode == 200)
                {
                    mDataManager.UpdateStoreItems(info.insertData, info.updateData, info.deleteData);
                }
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }

        /// <summary>
        /// 物品丢弃
        /// </summary>
        public void DropStoreCellItem(IStoreItem dataItem, Action<RequestResultInfo> callback = null)
        {
            // Discards the whole stack by id. The server's deleteData is what removes it from the
            // cache.
            DropItemRequest msg = new DropItemRequest();
            msg.role_id = mRoleId;
            msg.item_id = dataItem.Id;
            gameClient.SendRequest<DropItemResponse>(msg, (info) =>
            {

                //更新背包数据
                if (info.HttpCode == 200)
                {
                    mDataManager.UpdateStoreItems(info.insertData, info.updateData, info.deleteData);
                }
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }


        /// <summary>
        /// 批量丢弃
        /// </summary>
        public void DropMoreItem(IStoreItem dataItem, int num, Action<RequestResultInfo> callback = null)
        {
            // Discards num units of one stack. Whether the stack shrinks or disappears depends on
            // the update or delete lists returned.
            DropMoreItemRequest msg = new DropMoreItemRequest();
            msg.role_id = mRoleId;
            msg.item_id = dataItem.Id;
            msg.num = num;//批量丢弃数量
            gameClient.SendRequest<DropMoreItemResponse>(msg, (info) =>
            {

                //更新背包数据
                if (info.HttpCode == 200)
                {
                    mDataManager.UpdateStoreItems(info.insertData, info.updateData, info.deleteData);
                }
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }

        /// <summary>
        /// 获取道具的可使用次数
        /// </summary>
        public void GetUseItemTimes(IStoreItem dataItem, Action<RequestResultInfo> callback = null)
        {
            // Asks by item type id, not instance id, so all stacks of one type share the same use
            // information.
            UseItemTimesRequest msg = new UseItemTimesRequest();
            msg.role_id = mRoleId;
            msg.item_type_id = dataItem.ItemTypeId;

            gameClient.SendRequest<UseItemTimesResponse>(msg, (info) =>
            {
                //更新道具使用次数
                if (info.HttpCode == 200)
                {
                    // Stores the returned limits under the type id of the item passed in, not
                    // under any id taken from the reply.
                    mDataManager.UpdateItemUseInfo(dataItem.ItemTypeId, info.infoList);
                }
                // As with the other cell operations, the caller learns only success or failure.
                // The counts are read from the data manager.
                callback?.Invoke(new HttpRequestResultInfo(info));
            });
        }


   
    }
}
