/*
 * Wraps one bag item as a bindable entity that implements both IStoreItem interfaces. Constructors
 * fill it from an HTTP ItemInfo, a push ItemInfo or another StoreItem, and every public setter
 * except OutTime goes through SetProperty. The item type is resolved lazily from
 * StoreSystemManager by StoreType and ItemTypeId and cached until ItemTypeId changes. ConvertDate
 * parses the date strings and falls back to DateTime.MaxValue.
 */
using IxteDex.StoreSystem.Logic.Data;
using System;
using BS.StoreSystem;
using BS.PubStruct.StoreSystem.Model;

namespace IxteDex.Store
{
    /// <summary>
    /// 物品数据实体
    /// </summary>
    class StoreItem : BS_GameCommon.DataBind.BindableBase, BS.StoreSystem.IStoreItem, BS.PubStruct.StoreSystem.Model.IStoreItem
    {
        private ulong itemTypeId;
        private int count;
        private ulong id;
        /// <summary>
        /// Cached resolved type; null means not yet resolved or not found.
        /// </summary>
        private BS.StoreSystem.IItemType _itemType;
        private ulong owner;
        private int storeIndex;
        private string storeType;
        private string ownerType;
        private DateTime createTime;
        private DateTime expireTime;
        private BS.StoreSystem.ItemStatus status;
        private float outTime;

        /// <summary>
        /// 道具类型id
        /// </summary>
        public ulong ItemTypeId
        {
            get => itemTypeId;
            set
            {
                SetProperty(ref itemTypeId, value);
                // Clearing the cache and raising ItemType's change makes the next read resolve the
                // type for the new id; StoreType's setter does not clear it, so changing only the
                // store type keeps the old cached type.
                _itemType = null;
                RaisePropertyChanged(nameof(ItemType));
            }
        }
        /// <summary>
        /// 道具数量
        /// </summary>
        public int Count
        {
            get => count;
            set => SetProperty(ref count, value);
        }
        /// <summary>
        /// 道具实例id
        /// </summary>
        public ulong Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }
        /// <summary>
        /// 道具类型
        /// </summary>
        public BS.StoreSystem.IItemType ItemType
        {
            get
            {
                // While the lookup yields null, for example when no container exists for
                // StoreType, it is repeated on every read.
                if (_itemType == null)
                    _itemType =
                        StoreSystemManager.Instance.GetContainer(StoreType)?.GetItemTypeById(ItemTypeId);
                return _itemType;
            }
        }
        /// <summary>
        /// 所有者ID
        /// </summary>
        public ulong Owner
        {
            get => owner;
            set => SetProperty(ref owner, value);
        }
        /// <summary>
        /// 容器位置
        /// </summary>
        public int StoreIndex
        {
            get => storeIndex;
            set => SetProperty(ref storeIndex, value);
        }
        /// <summary>
        /// 容器分类
        /// </summary>
        public string StoreType
        {
            get => storeType;
            set => SetProperty(ref storeType, value);
        }
        /// <summary>
        /// 所属者类型
        /// </summary>
        public string OwnerType
        {
            get => ownerType;
            set => SetProperty(ref ownerType, value);
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get => createTime;
            set => SetProperty(ref createTime, value);
        }
        /// <summary>
        /// 道具过期时间
        /// </summary>
        public DateTime ExpireTime
        {
            get => expireTime;
            set => SetProperty(ref expireTime, value);
        }
        /// <summary>
        /// 道具状态（失效等等
        /// 注：这里的类型为BS.StoreSystem中的ItemStatus
        /// </summary>
        public BS.StoreSystem.ItemStatus Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }


        /// <summary>
        /// Converts by numeric value between the two ItemStatus enums, so their members must share
        /// values.
        /// </summary>
        BS.PubStruct.StoreSystem.Model.ItemStatus BS.PubStruct.StoreSystem.Model.IStoreItem.Status => (BS.PubStruct.StoreSystem.Model.ItemStatus)status;

        /// <summary>
        /// Assigns the field directly instead of calling SetProperty, so no change notice is
        /// raised.
        /// </summary>
        public float OutTime { get => outTime; set => outTime = value; }

        public ulong InstId
        {
            get => Id;
        }
        BS.PubStruct.StoreSystem.Model.IItemType BS.PubStruct.StoreSystem.Model.IStoreItem.ItemType
        {
            // The as cast yields null when the resolved type is not an ItemType instance.
            get => this.ItemType as ItemType;
           
        }

        string BS.PubStruct.StoreSystem.Model.IStoreItem.StoreType
        {
            get=>this.StoreType;
        }
        public StoreItem() {  }
        public StoreItem(ItemInfo info)
        {
            Count = info.num;
            Id = info.id;
            Owner = info.owner;
            StoreIndex = info.tag;
            // StoreType is always set to the IXTEDEX_STORETYPE constant; info.store_type is not
            // used.
            StoreType = StoreSystemService.IXTEDEX_STORETYPE;
            ItemTypeId = info.item_type;
            OwnerType = info.ownerType;
            CreateTime = ConvertDate(info.createdTime, DateTime.MaxValue);
            ExpireTime = ConvertDate(info.expireTime, DateTime.MaxValue);
            OutTime = info.outTime;
            // The out_of_time integer becomes the status by a plain enum cast.
            Status = (BS.StoreSystem.ItemStatus)info.out_of_time;
        }

        public StoreItem(ServerMsg.Push.ItemInfo info)
        {
            Count = info.num;
            Id = info.id;
            Owner = info.owner;
            // A missing tag becomes -1, which CopyFrom treats as "no position" and does not copy.
            StoreIndex = info.tag ?? -1;
            StoreType = StoreSystemService.IXTEDEX_STORETYPE;
            ItemTypeId = (ulong)info.itemType;
            OwnerType = info.ownerType;
            CreateTime = ConvertDate(info.createdTime, DateTime.MaxValue);
            ExpireTime = ConvertDate(info.expireTime, DateTime.MaxValue);
            OutTime = info.outTime;
            Status = (BS.StoreSystem.ItemStatus)info.isouttime;
        }

       
        public StoreItem(BS.StoreSystem.IStoreItem info)
        {
            // A new instance starts with storeIndex 0, so copying a source whose StoreIndex is -1
            // leaves the index at 0.
            CopyFrom(info);
        }


        public BS.StoreSystem.IStoreItem CopyFrom(BS.StoreSystem.IStoreItem data)
        {
            // data must be a StoreItem; any other implementation makes inItem null, and the next
            // line throws NullReferenceException.
            var inItem = data as StoreItem;
            Count = inItem.Count;
            Id = inItem.Id;
            Owner = inItem.Owner;
            // Example: with the current index 5, an incoming -1 keeps 5, while an incoming 3 sets
            // 3.
            StoreIndex = (inItem.StoreIndex >= 0) ? inItem.StoreIndex : StoreIndex;
            StoreType = inItem.StoreType;
            ItemTypeId = inItem.ItemTypeId;
            OwnerType = inItem.OwnerType;
            CreateTime = inItem.CreateTime;
            ExpireTime = inItem.ExpireTime;
            OutTime = inItem.OutTime;
            Status = inItem.Status;
            return this;
        }

        public override string ToString()
        {
            return $"{GetType().Name}(TypeId:{ItemTypeId},TypeName:{ItemType?.Name},StoreIndex:{StoreIndex})";
        }

        private DateTime ConvertDate(string utc, DateTime defaultValue)
        {
            // An empty string and "0" both mean "no date" and give defaultValue.
            if (string.IsNullOrEmpty(utc) || utc == "0") return defaultValue;

            DateTime current = defaultValue;
            // TryParse uses the current culture's settings and overwrites current with
            // default(DateTime) on failure, which is why defaultValue is returned explicitly
            // afterwards.
            if (DateTime.TryParse(utc, out current))
            {
                return current;
            }
            return defaultValue;
        }

       
    }
}
