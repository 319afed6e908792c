/*
 * Entry point of the bag system. Init builds one StoreSystemDataManager and gives it to both the
 * sender and the handler, so replies and pushed messages update the same cache. Most item
 * operations go to the sender after GetCallbackWithErrorProcess may wrap the caller's callback
 * with a shared failure handler, while the full listing and item use pass their callback through
 * unwrapped. StoreItems, TodayServerTime and the id lookups read straight from the data manager.
 * Init has to run before any other member except Quit, since the three component properties stay
 * null until then.
 */
using BS.StoreSystem;
using BS_GameCommon;
using BS_GameCommon.DataBind;
using GameNetClient;
using IxteDex.StoreSystem.Logic.Data;
using SRFramework.Client;
using SRFramework.MsgCenter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxteDex.Store
{
    /// <summary>
    /// 背包系統服務
    /// </summary>
    public class StoreSystemService
    {
        /// <summary>
        /// 消息服务处理器
        /// </summary>
        public StoreSystemNetHandler StoreSystemNetHandler
        {
            get;
            private set;
        }

        /// <summary>
        /// 消息服务发送器
        /// </summary>
        public StoreSystemNetSender StoreSystemNetSender
        {
            get;
            private set;
        }

        /// <summary>
        /// 数据管理器
        /// </summary>
        public StoreSystemDataManager StoreSystemDataManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Set only by OnServiceStart. The sender keeps its own role id taken from InitData.
        /// </summary>
        public ulong mRoleId
        {
            get; private set;
        }

        public string mAppId
        {
            get;
            private set;
        }

        public const string IXTEDEX_STORETYPE = "IXTEDEX_STORETYPE";


        /// <summary>
        /// 是否正在发送道具请求
        /// </summary>
        public bool IsTaking
        {
            get;
            internal set;
        }


        /// <summary>
        /// 背包物品的单例集合
        /// </summary>
        public ObservableCollection<IStoreItem> StoreItems
        {
            get
            {
                // With `as`, this yields null rather than throwing if the container's collection
                // is not an ObservableCollection<IStoreItem>.
                return (this.StoreSystemDataManager.ItemContainer.StoreItems as ObservableCollection<IStoreItem>);
            }
        }


        /// <summary>
        /// 本地物品时间（服务器时间）
        /// </summary>
        public DateTime TodayServerTime
        {
            get
            {

                // Holds the last server time that GetMyItem parsed successfully.
                return StoreSystemDataManager.TodayServerTime;
            }
        }


        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(InitData data)
        {
            // The data manager is created first because the sender and handler constructors both
            // take it.
            StoreSystemDataManager = new StoreSystemDataManager(this);
            this.StoreSystemNetSender = new StoreSystemNetSender(data, StoreSystemDataManager);
            StoreSystemNetHandler = new StoreSystemNetHandler(data, StoreSystemDataManager);
        }


        /// <summary>
        /// 服务關閉
        /// </summary>
        public void Quit()
        {
            // Null-conditional calls let Quit run before Init without throwing.
            StoreSystemDataManager?.ClearData();
            StoreSystemNetHandler?.RemoveListener();
        }

        /// <summary>
        /// 背包启动
        /// </summary>
        public void OnServiceStart(ulong roleId, string appId)
        {
            // Records the ids, then immediately requests the full bag with no callback, so the
            // only effect is the cache refresh.
            BS_GameCommon.LogUtil.Log(string.Format("Store Service Start, roleId:{0}, appId:{1}", roleId, appId));
            this.mRoleId = roleId;
            this.mAppId = appId;

            this.GetAll();
        }

        /// <summary>
        /// 获取当前服务器同步的时间
        /// </summary>
        public DateTime GetCurrentServerTime()
        {
            return TodayServerTime;
        }








        /// <summary>
        /// 设置发送请求是的错误处理函数
        /// </summary>
        public void SetErrorResultHander(Action<RequestResultInfo> handler)
        {
            // A single handler is kept, and each call replaces the previous one. It applies only
            // to callbacks wrapped after it is set.
            mErrorHandler = handler;
        }



        /// <summary>
        /// 请求背包系统数据，更新缓存同时返回对应数据，
        /// </summary>
        public void GetAll( Action<RequestResultInfo<List<IStoreItem>>> callback = null)
        {
            // The callback is passed through unwrapped, so the shared error handler does not run
            // for the full listing.
            StoreSystemNetSender.GetMyItem( callback);
        }




        public void ExchangeStoreCellItem(IStoreItem src_dataItem, IStoreItem tag_dataItem, Action<RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.ExchangeStoreCellItem(src_dataItem, tag_dataItem, GetCallbackWithErrorProcess(callback));
        }





        public void SplitStoreCellItem(IStoreItem item, int num, Action<RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.SplitStoreCellItem(item, num, GetCallbackWithErrorProcess(callback));
        }

        /// <summary>
        /// 将src叠加到tar
        /// </summary>
        public void OverlapStoreCellItem(IStoreItem src_dataItem, IStoreItem to_dataItem, Action<RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.OverlapStoreCellItem(src_dataItem, to_dataItem, GetCallbackWithErrorProcess(callback));
        }


        /// <summary>
        /// 将物品移到指定格子 
        /// </summary>
        public void MoveStoreCellItem(IStoreItem src_dataItem, int targetTag, Action<RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.MoveStoreCellItem(src_dataItem, targetTag, GetCallbackWithErrorProcess(callback));
        }


        /// <summary>
        /// 一次性丢弃物品
        /// </summary>
        public void DropStoreCellItem(IStoreItem dataItem, Action<RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.DropStoreCellItem(dataItem, GetCallbackWithErrorProcess(callback));
        }

        /// <summary>
        /// 批量（输入丢弃数量）丢弃物品
        /// </summary>
        public void DropMoreItem(IStoreItem dataItem, int num, Action<RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.DropMoreItem(dataItem, num, GetCallbackWithErrorProcess(callback));
        }

        /// <summary>
        /// 获取当前可使用道具的次数
        /// </summary>
        public void GetUseItemTimes(IStoreItem dataItem, Action< RequestResultInfo> callback = null)
        {
            StoreSystemNetSender.GetUseItemTimes(dataItem, GetCallbackWithErrorProcess(callback));
        }


        /// <summary>
        /// 使用道具
        /// </summary>
        public void UseStoreCellItem(IStoreItem dataItem, ulong targetId = 0, Action<RequestResultInfo<ItemUseResultInfo>> callback = null)
        {
            // Use requests skip GetCallbackWithErrorProcess. Failures reach only the caller's
            // callback.
            StoreSystemNetSender.UseItem(dataItem, targetId, callback);
        }

        public void UseMoreItem(IStoreItem dataItem, uint num, ulong targetId = 0, Action<RequestResultInfo<ItemUseResultInfo>> callback = null)
        {
            StoreSystemNetSender.UseMoreItem(dataItem, num, targetId, callback);
        }

        private Action<RequestResultInfo> mErrorHandler = null;

        /// <summary>
        /// Whether to wrap is decided when the request is sent. With no handler, the callback is
        /// returned unchanged, which may be null.
        /// </summary>
        public Action<RequestResultInfo> GetCallbackWithErrorProcess(Action<RequestResultInfo> callback)
        {
            if (mErrorHandler != null)
            {
                return (x) =>
                {
                    // A null result gives null == false, which is false, so the handler is skipped
                    // but the callback still runs with null.
                    if (x?.Success == false)
                    {
                        mErrorHandler.Invoke(x);
                    }
                    // The shared handler runs before the caller's callback, so any global error
                    // display comes first.
                    callback?.Invoke(x);
                };
            }
            return callback;
        }




        /// <summary>
        /// 通过Id获取物品类型
        /// </summary>
        public IItemType GetItemTypeById(ulong id)
        {
            // Both lookups go directly to the container, with no network request.
            return StoreSystemDataManager.ItemContainer.GetItemTypeById(id);
        }

        /// <summary>
        /// 通过Id获取物品实例
        /// </summary>
        public IStoreItem GetDataItemById(ulong id)
        {
            return StoreSystemDataManager.ItemContainer.GetDataItemById(id);
        }

        public const int OUTTIME_REMIND_VALUE = 259200;
        public const int OUTTIME_ALERT_VALUE = 86400;
    }

    /// <summary>
    /// 一个用来控制道具逻辑的计时器文件
    /// </summary>
    class StoreItemTimer : SystemTimer
    {
        /// <summary>
        /// Service whose StoreItems collection is scanned on each tick.
        /// </summary>
        StoreSystemService _service;
        public StoreItemTimer(StoreSystemService service)
        {
            this._service = service;
        }


        /// <summary>
        /// 计时回调，用于更新限时道具的剩余时间
        /// </summary>
        public override void OnTimeIsUp(float interval)
        {
            // The base tick runs before the countdown.
            base.OnTimeIsUp(interval);
            // Stays true only if no item had a positive OutTime at the start of this tick.
            bool hasInfinity = true;
            var items = _service.StoreItems;
            for (int i = 0; i < items.Count; i++)
            {
                StoreItem item = items[i] as StoreItem;
                if (item.OutTime > 0)
                {
                    // Clamped at zero. OutTime 5 with interval 2 becomes 3, and OutTime 1.5 with
                    // interval 2 becomes 0.
                    item.OutTime = Math.Max(0, item.OutTime - interval);
                    // An item that reaches zero on this tick still counts, so the timer stops on
                    // the following tick.
                    hasInfinity = false;
                }
            }

            //没有限时道具，或者时间都用完了，自动停止计时器
            if (hasInfinity)
                Stop();
        }
    }

    /// <summary>
    /// 背包服务初始化数据
    /// </summary>
    public class InitData
    {
        /// <summary>
        /// Passed to both the sender and the handler constructors by Init.
        /// </summary>
        public INDGameClient netClient;
        public ulong roleId;
        public string appId;
    }
}
