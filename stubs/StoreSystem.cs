// Stand-in for the game's store system library (BS.StoreSystem): item containers by store type,
// their item and item type models, and the results of store requests.
using GameNetClient;
using SRFramework;
using SRFramework.DataCenter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BS.StoreSystem
{
    /// <summary>
    /// Numbered as the server's out_of_time flag.
    /// </summary>
    public enum ItemStatus
    {
        Normal = 0,
        OutOfTime = 1,
    }

    public interface IItemType
    {
        ulong Id { get; }

        string Name { get; }

        IItemType CopyFrom(IItemType dataSrc);
    }

    public interface IStoreItem
    {
        ulong Id { get; }

        ulong ItemTypeId { get; }

        int Count { get; }

        IItemType ItemType { get; }

        IStoreItem CopyFrom(IStoreItem data);
    }

    public interface IStoreSystemController
    {
    }

    public class ItemUseResultInfo
    {
        public ulong itemId;
        public ulong itemType;
        public ulong targetId;
        public int code;
        public ulong id;
        public ulong typeid;
        public int num;
        public List<string> msgParam;
    }

    public class RequestResultInfo
    {
        public bool Success { get; protected set; }
    }

    public class RequestResultInfo<T> : RequestResultInfo
    {
        public T Result { get; protected set; }
    }

    public class HttpErrorInfo
    {
        public string code;
    }

    /// <summary>
    /// Success when the reply's HttpCode is 200, else an HttpErrorInfo with the reply's error code.
    /// </summary>
    public class HttpRequestResultInfo : RequestResultInfo
    {
        public HttpErrorInfo HttpErrorInfo { get; }

        public HttpRequestResultInfo(HttpMsgResponse response)
        {
            Success = response.HttpCode == 200;
            HttpErrorInfo = Success ? null : new HttpErrorInfo { code = response.code };
        }
    }

    public class HttpRequestResultInfo<T> : RequestResultInfo<T>
    {
        public HttpErrorInfo HttpErrorInfo { get; }

        public HttpRequestResultInfo(HttpMsgResponse response, T result)
        {
            Success = response.HttpCode == 200;
            HttpErrorInfo = Success ? null : new HttpErrorInfo { code = response.code };
            Result = result;
        }
    }

    /// <summary>
    /// The item containers, one per store type, made on first ask.
    /// </summary>
    public class StoreSystemManager
    {
        public static StoreSystemManager Instance { get; } = new StoreSystemManager();

        readonly Dictionary<string, StoreItemContainer> containers = new Dictionary<string, StoreItemContainer>();
        string defaultStoreType;

        /// <summary>
        /// A null store type asks for the default container.
        /// </summary>
        public StoreItemContainer GetContainer(string storeType)
        {
            storeType = storeType ?? defaultStoreType;
            if (!containers.TryGetValue(storeType, out var container))
            {
                containers[storeType] = container = new StoreItemContainer();
            }
            return container;
        }

        public void SetDefaultContainer(string storeType)
        {
            defaultStoreType = storeType;
        }
    }

    /// <summary>
    /// The items of one store, in the list given by SetStoreItemListSource.
    /// </summary>
    public class StoreItemContainer
    {
        public IList<IStoreItem> StoreItems { get; private set; } = new List<IStoreItem>();

        public event Action<IEnumerable<IStoreItem>> StoreItemLoaded;

        public event Action<IEnumerable<IStoreItem>, IEnumerable<IStoreItem>, IEnumerable<IStoreItem>> StoreItemUpdated;

        public void SetStoreItemListSource(IList<IStoreItem> list)
        {
            StoreItems = list;
        }

        /// <summary>
        /// Replaces the items, then raises StoreItemLoaded.
        /// </summary>
        public void LoadStoreItems(IEnumerable<IStoreItem> items)
        {
            var loaded = items.ToList();
            StoreItems.Clear();
            foreach (var item in loaded)
            {
                StoreItems.Add(item);
            }
            StoreItemLoaded?.Invoke(loaded);
        }

        /// <summary>
        /// Adds the inserted, copies each update onto the held item with its Id and removes the
        /// deleted by Id, then raises StoreItemUpdated with the same item objects.
        /// </summary>
        public void UpdateDataList(IEnumerable<IStoreItem> insertData, IEnumerable<IStoreItem> updateData, IEnumerable<IStoreItem> deleteData)
        {
            var inserts = insertData.ToList();
            var updates = updateData.ToList();
            var deletes = deleteData.ToList();
            foreach (var item in inserts)
            {
                StoreItems.Add(item);
            }
            foreach (var item in updates)
            {
                GetDataItemById(item.Id)?.CopyFrom(item);
            }
            foreach (var item in deletes)
            {
                StoreItems.Remove(GetDataItemById(item.Id));
            }
            StoreItemUpdated?.Invoke(inserts, updates, deletes);
        }

        public void ClearStoreItems()
        {
            StoreItems.Clear();
        }

        public IStoreItem GetDataItemById(ulong id)
        {
            return StoreItems.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Looks the item type up in the data center's catalogue, where the game puts its item types.
        /// </summary>
        public IItemType GetItemTypeById(ulong id)
        {
            return SRSingleton<DataCenterServer>.Instance.GetCollectionData<BS.PubStruct.StoreSystem.Model.IItemType>(null)
                .OfType<IItemType>().FirstOrDefault(x => x.Id == id);
        }
    }
}
