/*
 * Keeps the ixtedex store container, the DataCenter item collections and the per-type subtotals in
 * step. The constructor takes the container for IXTEDEX_STORETYPE and makes it the default. It
 * swaps the local collections for shared ones from DataCenterServer, then InitConfig feeds the
 * owned-item list into the container and hooks its load and update events. Both events recompute
 * the MYSELF_ITEM_COUNT_CONSUMEABLE subtotals from mStoreItems and start the expiry timer when an
 * item has an OutTime. ClearData empties the container, unhooks the events and stops the timer,
 * undoing InitConfig.
 */
using BS_GameCommon;
using BS_GameCommon.DataBind;
using SRFramework.DataCenter;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;
using BS.PubStruct.StoreSystem.Model;
using BS.StoreSystem;
using BS.PubStruct.Model.Condition;
using SRFramework;
using BS.PubStruct.Learning;
using BS.PubStruct;
using BS.PubStruct.Util;
using BS.PubStruct.DataCache;
using ServerMsg.Push;
using ServerMsg.Diy;
using GameStorage.Scripts.Model;
using IStoreItem = BS.PubStruct.StoreSystem.Model.IStoreItem;
using IItemType = BS.PubStruct.StoreSystem.Model.IItemType;

namespace IxteDex.StoreSystem.Logic.Data
{
    /// <summary>
    /// Holds the ixtedex view of the player's inventory, the catalogue collections and
    /// per-item use counts, and keeps the consumable subtotals in step with the owned items.
    /// </summary>
    public class StoreSystemDataManager
    {
        private StoreItemContainer itemContainer;

        public StoreItemContainer ItemContainer { get { return itemContainer; } }

        public DateTime TodayServerTime { get; internal set; }

        /// <summary>
        /// These empty collections are replaced in the constructor by the shared DataCenterServer
        /// ones; an as-cast there yields null if the returned collection is not an
        /// ObservableCollection.
        /// </summary>
        private ObservableCollection<IItemCategory> mCategoryStore = new ObservableCollection<IItemCategory>();

        private ObservableCollection<IItemType> mTypeStore = new ObservableCollection<IItemType>();

        private ObservableCollection<IItemIncludeInfo> mItemIncludeInfoStore = new ObservableCollection<IItemIncludeInfo>();

        private ObservableCollection<IStoreItem> mStoreItems = new ObservableCollection<IStoreItem>();

        private ObservableCollection<IItemUseInfo> mItemUseInfoStore = new ObservableCollection<IItemUseInfo>();

        private Store.StoreItemTimer mStoreItemTimer;

        public StoreSystemDataManager(Store.StoreSystemService service)
        {
            // The timer is created before InitConfig hooks the events, because both handlers read
            // its state.
            mStoreItemTimer = new Store.StoreItemTimer(service);
            itemContainer = StoreSystemManager.Instance.GetContainer(Store.StoreSystemService.IXTEDEX_STORETYPE);
            StoreSystemManager.Instance.SetDefaultContainer(Store.StoreSystemService.IXTEDEX_STORETYPE);



            // A null key asks for the collection by type alone, while the owned items use the
            // "MYSELF_ITEM_ALL" key.
            mCategoryStore = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IItemCategory>(null) as ObservableCollection<IItemCategory>;

            mTypeStore = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IItemType>(null) as ObservableCollection<IItemType>;

            mStoreItems = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IStoreItem>("MYSELF_ITEM_ALL") as ObservableCollection<IStoreItem>;
            mItemIncludeInfoStore = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IItemIncludeInfo>(null) as ObservableCollection<IItemIncludeInfo>;

            mItemUseInfoStore = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IItemUseInfo>(null) as ObservableCollection<IItemUseInfo>;


            InitConfig();

        }


        /// <summary>
        /// Also unhooks the container events and stops the timer, so that a data manager made by a
        /// later Init does not share them with this one.
        /// </summary>
        public void ClearData()
        {
            itemContainer.ClearStoreItems();
            itemContainer.StoreItemLoaded -= ItemContainer_StoreItemLoaded;
            itemContainer.StoreItemUpdated -= ItemContainer_StoreItemUpdated;
            mStoreItemTimer.Stop();
        }

        /// <summary>
        /// Each call adds the two handlers again, so InitConfig should run once per ClearData; a
        /// second call without one would run each handler twice per event.
        /// </summary>
        public void InitConfig()
        {
            var storeItemList = new ObservableCollection<BS.StoreSystem.IStoreItem>();
            // Links mStoreItems to a new list, converting each entry with an as-cast to
            // Store.StoreItem; that list becomes the container's item source.
            mStoreItems.SyncCollection(storeItemList, x => x as Store.StoreItem);
            itemContainer.SetStoreItemListSource(storeItemList);
            itemContainer.StoreItemLoaded += ItemContainer_StoreItemLoaded;
            itemContainer.StoreItemUpdated += ItemContainer_StoreItemUpdated;
        }

        /// <summary>
        /// Scratch set reused by the update handler and cleared at its start; being a HashSet, a
        /// type that appears in several change lists is recomputed once.
        /// </summary>
        private HashSet<ulong> changeItemType = new HashSet<ulong>();

        /// <summary>
        /// Recomputes only the types named in the change lists rather than rebuilding the whole
        /// subtotal collection as the load handler does.
        /// </summary>
        private void ItemContainer_StoreItemUpdated(IEnumerable<BS.StoreSystem.IStoreItem> insertData, IEnumerable<BS.StoreSystem.IStoreItem> updateData, IEnumerable<BS.StoreSystem.IStoreItem> removeData)
        {
            // Starts the timer once some item has a positive OutTime; IsRun keeps a running timer
            // from being started again.
            if(mStoreItems.Any(x => x.OutTime > 0) && !mStoreItemTimer.IsRun())
            {
                mStoreItemTimer.Start();
            }
            //item subtotalInfo update 
            var itemSubtotalInfos = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IItemSubtotalInfo>("MYSELF_ITEM_COUNT_CONSUMEABLE");

            changeItemType.Clear();
            if (removeData?.Any() ?? false)
            {
                foreach (var x in removeData)
                {
                    changeItemType.Add(x.ItemTypeId);
                }
            }

            if (insertData?.Any() ?? false)
            {
                foreach(var x in insertData)
                {
                    changeItemType.Add(x.ItemTypeId);
                }
            }

            if (updateData?.Any() ?? false)
            {
                foreach (var x in updateData)
                {
                    changeItemType.Add(x.ItemTypeId);
                }
            }

            if (changeItemType.Any())
            {
                foreach (var itemType in changeItemType)
                {
                    // The total comes from the full mStoreItems list, not from the change lists.
                    // For example, stacks of type 7 with counts 3 and 5 give Num 8. A type whose
                    // items are all gone sums to 0, and its entry is kept with Num 0 rather than
                    // removed.
                    var sum = mStoreItems.Where(x => x.ItemTypeId == itemType).Sum(x => x.Count);

                    // Uses the same (long) cast as ItemSubtotalInfo's constructor so the keys
                    // compare equal. An entry that is not a Store.ItemSubtotalInfo becomes null
                    // here, and a new entry is then added.
                    var matchedItemInfo = itemSubtotalInfos.FirstOrDefault(x => x.TypeId == (long)itemType) as Store.ItemSubtotalInfo;
                    if(matchedItemInfo != null)
                    {
                        matchedItemInfo.Num = sum;
                    }
                    else
                    {
                        matchedItemInfo = new Store.ItemSubtotalInfo()
                        {
                            TypeId = (long)itemType,
                            Num = sum
                        };
                        itemSubtotalInfos.Add(matchedItemInfo);
                    }
                }
            }
        }

        /// <summary>
        /// A full load clears every subtotal and rebuilds one per item type. For example, items of
        /// type 3 with counts 2 and 4 and one of type 9 with count 1 give entries 3→6 and 9→1.
        /// </summary>
        private void ItemContainer_StoreItemLoaded(IEnumerable<BS.StoreSystem.IStoreItem> obj)
        {
            var itemSubtotalInfos = SRSingleton<DataCenterServer>.Instance.GetCollectionData<IItemSubtotalInfo>("MYSELF_ITEM_COUNT_CONSUMEABLE");
            itemSubtotalInfos.Clear();

            itemSubtotalInfos.AddRange(mStoreItems.GroupBy(x => x.ItemTypeId).Select(x => new Store.ItemSubtotalInfo()
            {
                TypeId = (long)x.Key,
                Num = x.Sum(y => y.Count)
            }));

            if (mStoreItems.Any(x => x.OutTime > 0) && !mStoreItemTimer.IsRun())
            {
                mStoreItemTimer.Start();
            }

            // The broadcast is sent only after the subtotals and timer are in place, so listeners
            // see counts that match the loaded items.
            MessageHelper.BroadcastMsg("BS.PubStruct.StoreSystem.STORE_ITEM_LOADED");
        }


        /// <summary>
        /// The argument is compared with the category Id, and the result is null when no category
        /// matches.
        /// </summary>
        public IItemCategory GetItemCatoryByCatoryId(ulong typeId)
        {
            return mCategoryStore.FirstOrDefault(x => x.Id == typeId);
        }

        public void UpdateStoreItems(IEnumerable<Store.ItemInfo> insertData, IEnumerable<Store.ItemInfo> updateData, IEnumerable<Store.ItemInfo> deleteData)
        {
            // Each incoming item is wrapped in a new Store.StoreItem. Select is deferred, so the
            // wrappers are built when the container enumerates the lists, and nothing happens when
            // the container is null.
            itemContainer?.UpdateDataList(insertData.Select(x => new Store.StoreItem(x)), updateData.Select(x => new Store.StoreItem(x)), deleteData.Select(x => new Store.StoreItem(x)));
        }
        public void UpdateStoreItems(IEnumerable<ServerMsg.Push.ItemInfo> insertData, IEnumerable<ServerMsg.Push.ItemInfo> updateData, IEnumerable<ServerMsg.Push.ItemInfo> deleteData)
        {
            itemContainer?.UpdateDataList(insertData.Select(x => new Store.StoreItem(x)), updateData.Select(x => new Store.StoreItem(x)), deleteData.Select(x => new Store.StoreItem(x)));
        }

        public IItemUseInfo GetItemUseInfo(ulong itemType)
        {
            return mItemUseInfoStore.FirstOrDefault(x => x.TypeId == itemType);
        }

        /// <summary>
        /// Returns 0 when the type has no use record or when its record is not an ItemUseInfo;
        /// otherwise the count comes from the record for that target.
        /// </summary>
        public int GetItemUseTimes(ulong itemType, ulong targetId)
        {
            var useInfo = mItemUseInfoStore.FirstOrDefault(x => x.TypeId == itemType);
            if(useInfo == null)
            {
                return 0;
            }
            var useInfoEx = useInfo as ItemUseInfo;
            if(useInfoEx == null)
            {
                return 0;
            }
            return useInfoEx.GetItemUseTimes(targetId);
        }
        /// <summary>
        /// Creates and stores a record for a type on its first use. An existing record that is not
        /// an ItemUseInfo is left unchanged.
        /// </summary>
        public void AddItemUseTimes(ulong itemType, ulong targetId)
        {
            var useInfo = mItemUseInfoStore.FirstOrDefault(x => x.TypeId == itemType);
            if(useInfo != null)
            {
                var useInfoEx = useInfo as ItemUseInfo;
                if(useInfoEx != null)
                {
                    useInfoEx.AddItemUseTimes(targetId);
                }
            }
            else
            {
                var info = new ItemUseInfo();
                info.TypeId = itemType;
                info.AddItemUseTimes(targetId);
                mItemUseInfoStore.Add(info);
            }
        }
        /// <summary>
        /// Replaces the per-target use data for one type, creating its record when none exists. As
        /// in AddItemUseTimes, a record that is not an ItemUseInfo is skipped.
        /// </summary>
        public void UpdateItemUseInfo(ulong itemType, List<Store.UseItemTimesResult> datas)
        {
            var useInfo = mItemUseInfoStore.FirstOrDefault(x => x.TypeId == itemType);
            if (useInfo != null)
            {
                var useInfoEx = useInfo as ItemUseInfo;
                if (useInfoEx != null)
                {
                    useInfoEx.SetItemUseTimesInfo(datas);
                }
            }
            else
            {
                var info = new ItemUseInfo();
                info.TypeId = itemType;
                info.SetItemUseTimesInfo(datas);
                mItemUseInfoStore.Add(info);
            }
        }
    }
}
