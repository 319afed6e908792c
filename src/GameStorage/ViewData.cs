/*
 * Answers item queries and runs item uses against the store service's item container, reporting
 * results through callbacks. Init stores the service and hooks the container's load and update
 * events; Quit unhooks them and drops the service, so the query methods only work between the two
 * calls. Counts are read from the container's current items. Use counts come from the data
 * manager's cache and are refreshed from the server when the cache gives nothing.
 */
using BS.StoreSystem;
using BS_GameCommon.Utils;
using IxteDex.Store;
using SRFramework.MsgCenter;
using System;
using System.Collections.Generic;

namespace GameStorage
{
    public class ViewData
    {
        StoreSystemService storeService;

        public void Init(StoreSystemService service)
        {
            storeService = service;
            if (storeService != null)
            {
                storeService.StoreSystemDataManager.ItemContainer.StoreItemLoaded += OnItemDataReloaded;
                storeService.StoreSystemDataManager.ItemContainer.StoreItemUpdated += OnDataChanged;

            }
        }

        public void Quit()
        {
            if (storeService != null)
            {
                storeService.StoreSystemDataManager.ItemContainer.StoreItemLoaded -= OnItemDataReloaded;
                storeService.StoreSystemDataManager.ItemContainer.StoreItemUpdated -= OnDataChanged;

            }
            storeService = null;
        }

        void OnItemDataReloaded(IEnumerable<IStoreItem> data = null)
        {
        }

        private void OnDataChanged(IEnumerable<IStoreItem> insertData, IEnumerable<IStoreItem> updateData, IEnumerable<IStoreItem> deleteData)
        {
        }

        /// <summary>
        /// 根据道具类型获取总数量
        /// </summary>
        public int GetStoreItemCountByItemType(ulong itemType)
        {
            // Sums every stack of the type, so stacks of 3 and 2 give 5; no match gives 0.
            int num = 0;
            var items = storeService.StoreSystemDataManager.ItemContainer.StoreItems;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ItemTypeId == itemType)
                {
                    num += items[i].Count;
                }
            }
            return num;
        }

        IStoreItem GetStoreItemByItemType(ulong itemType)
        {
            var items = storeService.StoreSystemDataManager.ItemContainer.StoreItems;
            for (int i = 0; i < items.Count; i++)
            {
                // Returns the first stack that still holds at least one item; empty stacks are
                // skipped, and null means none is held.
                if (items[i].ItemTypeId == itemType && items[i].Count > 0)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取使用道具次数
        /// </summary>
        public void GetItemUseTimes(ulong itemType, ulong targetId, Action<int> cb)
        {
            int count = storeService.StoreSystemDataManager.GetItemUseTimes(itemType, targetId);
            // Only a count above zero is answered from the cache. A zero falls through to the
            // lookups below, so it costs a server request whenever an item of the type is held.
            if (count > 0)
            {
                cb?.Invoke(count);
                return;
            }

            IStoreItem item = GetStoreItemByItemType(itemType);
            if (item == null)
            {
                cb?.Invoke(0);
                return;
            }

            // On success the count is read again from the data manager rather than from the reply;
            // on failure the caller gets 0.
            storeService.GetUseItemTimes(item, (info) =>
            {
                if (info.Success)
                {
                    count = storeService.StoreSystemDataManager.GetItemUseTimes(itemType, targetId);
                    cb?.Invoke(count);
                }
                else
                {
                    cb?.Invoke(0);
                }
            });
        }

        /// <summary>
        /// 根据道具类型使用道具
        /// </summary>
        public void UseItemByItemType(ulong itemType, ulong targetId, Action<UseItemError> cb)
        {
            IStoreItem item = GetStoreItemByItemType(itemType);
            if (item == null)
            {
                cb?.Invoke(UseItemError.ClientItemNull);
                return;
            }

            storeService.UseStoreCellItem(item, targetId, (info) =>
            {
                // A reply of any other type is reported as a network error, before Success is
                // checked.
                var cinfo = info as HttpRequestResultInfo<ItemUseResultInfo>;
                if (cinfo == null)
                {
                    cb?.Invoke(UseItemError.NetError);
                    return;
                }

                if (cinfo.Success)
                {
                    cb?.Invoke(UseItemError.OK);
                    return;
                }

                if (cinfo.HttpErrorInfo != null)
                {
                    // Only this one server error code has its own result; every other failure,
                    // with or without error info, becomes Unknown.
                    if (cinfo.HttpErrorInfo.code == "BAG/THUMB_TOO_TIMES")
                    {
                        cb?.Invoke(UseItemError.UseTimesTooMuch);
                        return;
                    }
                }

                cb?.Invoke(UseItemError.Unknown);
            });
        }

    }
}
