/*
 * Data models for item categories, item types, item include records, item properties and per-type
 * subtotals, plus extension factories that build them from raw records. Each model maps its
 * properties to serialized keys through DataMember attributes. ItemType can also be built field by
 * field from a CsvRecord, whose props column holds a JSON string that is parsed into an
 * ItemProperty. ItemType implements both IItemType interfaces and exposes Property and Category to
 * the PubStruct one through explicit members. ModelFactory wraps item info messages, CSV rows and
 * use results into these models.
 */
using System.ComponentModel;
using BS.PubStruct.StoreSystem.Model;
using BS.PubStruct.Model.Condition;
using BS_GameCommon;
using BS_GameCommon.DataBind;
using LitJson;
using System;
using SRFramework;
using BS.StoreSystem;
using ServerMsg.Push;
using ServerMsg.Diy;

namespace IxteDex.Store
{
    #region ItemCategory
    /// <summary>
    /// Every setter here goes through SetProperty, so bound views see changes to any category
    /// field.
    /// </summary>
    public class ItemCategory : 
        BindableBase, 
        IItemCategory
    {
        private ulong id;
        [DataMember("id")]
        public ulong Id
        {
            get { return id; }
            set  { SetProperty(ref id, value); }
        }

        private string name;
        [DataMember("name", Flags = DataMemberFlags.ExtendString)]
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value);
            }
        }


        private int maxNum;
        [DataMember("maxNum")]
        public int MaxNum
        {
            get { return maxNum; }
            set  { SetProperty(ref maxNum, value); }
        }

        private int region;
        [DataMember("region")]
        public int Region
        {
            get { return region; }
            set  { SetProperty(ref region, value); }
        }

        private string props;
        [DataMember("props", Flags = DataMemberFlags.ExtendString)]
        public string Props
        {
            get { return props; }
            set  { SetProperty(ref props, value); }
        }
    }
    #endregion

    #region ItemIncludeInfo
    /// <summary>
    /// Setters are private, so code outside the class can only read these values; they are filled
    /// through the DataMember mappings.
    /// </summary>
    public class ItemIncludeInfo : IItemIncludeInfo
    {
        [DataMember("code")]
        public ItemAwardCode Code { get; private set; }

        [DataMember("Id")]
        public uint Id { get; private set; }

        [DataMember("itemtypeid")]
        public uint ItemTypeId { get; private set; }

        [DataMember("num")]
        public int Num { get; private set; }

        [DataMember("typeid")]
        public int TypeId { get; private set; }
    }
    #endregion

    #region ItemProperty
    /// <summary>
    /// Although it derives from BindableBase, its auto-property setters raise no change
    /// notification.
    /// </summary>
    public class ItemProperty : BindableBase, IItemProperty
    {
        [DataMember("type")]
        public int Type { get; set; }

        [DataMember("butlertype")]
        public int ButlerType { get; set; }

        [DataMember("diy")]
        public int Diy { get; set; }
    }
    #endregion

    #region ItemType
    /// <summary>
    /// Serves both IItemType interfaces, so one instance can sit in the store system's containers
    /// and in the PubStruct collections. Of its properties, only CanDiy goes through SetProperty;
    /// the rest set their fields directly and notify no listener.
    /// </summary>
    public class ItemType : BindableBase, BS.StoreSystem.IItemType, BS.PubStruct.StoreSystem.Model.IItemType
    {
        public ulong id;

        [DataMember("id")]
        public ulong Id { get { return id; } set { id = value; } }

        private ulong typeId;
        [DataMember("typeId")]
        public ulong TypeId { get { return typeId; } set { typeId = value; } }

        /// <summary>
        /// Always returns null, so the PubStruct Category member below also yields null for every
        /// item type.
        /// </summary>
        public ItemCategory Category { get { return null; } }

        private string name;
        [DataMember("name", Flags = DataMemberFlags.ExtendString)]
        public string Name { get { return name; } set { name = value; } }

        private int level;
        [DataMember("level")]
        public int Level { get { return level; } set { level = value; } }

        private int rarity;
        [DataMember("rarity")]
        public int Rarity { get { return rarity; } set { rarity = value; } }

        /// <summary>
        /// Maps Rarity to a grade label: 4 gives "S+", 3 "S", 2 "A", 1 "B"; 0, negatives and
        /// anything above 4 give an empty string.
        /// </summary>
        public string RarityDesc
        {
            get
            {
                switch (Rarity)
                {
                    case 4:
                        return "S+";
                    case 3:
                        return "S";
                    case 2:
                        return "A";
                    case 1:
                        return "B";
                    default:
                        return "";
                }

            }
        }

        private int price;
        [DataMember("price")]
        public int Price { get { return price; } set { price = value; } }

        private int heroLevel;
        [DataMember("heroLevel")]
        public int HeroLevel { get { return heroLevel; } set { heroLevel = value; } }


        private int professionTypeId;
        [DataMember("professionTypeId")]
        public int ProfessionTypeId
        {
            get { return professionTypeId; }
            set { professionTypeId = value; }
        }


        private ulong resId;
        [DataMember("resId")]
        public ulong ResId
        {
            get { return resId; }
            set { resId = value; }
        }

        private ItemProperty property;
        /// <summary>
        /// InstanceType tells the binder to create an ItemProperty when reading the "props" key.
        /// </summary>
        [DataMember("props", InstanceType = typeof(ItemProperty))]
        public ItemProperty Property { get { return property; } set { property = value; } }


        private string desc;
        [DataMember("desc", Flags = DataMemberFlags.ExtendString)]
        public string Desc { get { return desc; } set { desc = value; } }

        private int sex;
        [DataMember("sex")]
        public int Sex { get { return sex; } set { sex = value; } }

        private string resGuid;
        [DataMember("resGuid")]
        public string ResGuid
        {
            get { return resGuid; }
            set { resGuid = value; }
        }

        private string iconGuid;
        [DataMember("iconGuid")]
        public string IconGuid
        {
            get { return iconGuid; }
            set { iconGuid = value; }
        }

        private string iconLocal;
        [DataMember("iconLocal")]
        public string IconLocal
        {
            get { return iconLocal; }
            set { iconLocal = value; }
        }

        private int togetherSum;
        // <summary>
        /// 时间类道具：共享数量
        /// </summary>
        [DataMember("together_sum")]
        public int TogetherSum
        {
            get { return togetherSum; }
            set { togetherSum = value; }
        }

        // <summary>
        /// 时间类道具：共享时间
        /// </summary>
        private ulong duration;
        [DataMember("duration")]
        public ulong Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// The one ItemType property that raises a change notification when set.
        /// </summary>
        private int canDiy;
        /// <summary>
        /// 道具是否可以DIY
        /// <0:不能,1：可以>
        /// </summary>
        [DataMember("canDiy")]
        public int CanDiy
        {
            get { return canDiy; }
            set { SetProperty(ref canDiy, value); }
        }

        #region item used
        [DataMember("broadcastTemplate", Flags = DataMemberFlags.ExtendString)]
        public string BroadcastTemplate { get; set; }

        [DataMember("friendbroadcastTemplate", Flags = DataMemberFlags.ExtendString)]
        public string FriendBroadcastTemplate { get; set; }
        #endregion

        /// <summary>
        /// Explicit implementations let the PubStruct interface see the concrete Property and
        /// Category as their interface types.
        /// </summary>
        IItemProperty BS.PubStruct.StoreSystem.Model.IItemType.Property { get { return Property; } }
        IItemCategory BS.PubStruct.StoreSystem.Model.IItemType.Category { get { return Category; } }

        public ItemType()
        {

        }

        /// <summary>
        /// Reads one catalogue row; each column name matches the DataMember key of the property it
        /// fills, apart from props, which needs JSON parsing.
        /// </summary>
        public ItemType(CsvRecord record)
        {
            Id = record.UlongValue("id");
            TypeId = record.UlongValue("typeId");
            Name = record.ExtendStringValue("name");
            Level = record.IntValue("level");
            Rarity = record.IntValue("rarity");
            Price = record.IntValue("price");
            HeroLevel = record.IntValue("heroLevel");
            Sex = record.IntValue("sex");
            ProfessionTypeId = record.IntValue("professionTypeId");
            ResId = record.UlongValue("resId");
            Desc = record.ExtendStringValue("desc");
            ResGuid = record.StringValue("resGuid");
            IconGuid = record.StringValue("iconGuid");
            IconLocal = record.StringValue("iconLocal");
            TogetherSum = record.IntValue("together_sum");
            Duration = record.UlongValue("duration");
            CanDiy = record.IntValue("canDiy");
            BroadcastTemplate = record.ExtendStringValue("broadcastTemplate");
            FriendBroadcastTemplate = record.ExtendStringValue("friendbroadcastTemplate");
            // The props column is a JSON object string such as {"type":1,"butlertype":0,"diy":1};
            // LitJson parses it and maps the keys onto ItemProperty's DataMember names.
            string str = record.StringValue("props");
            var jsonData = JsonMapper.ToObject(str);
            Property = jsonData.ToObject<ItemProperty>();
        }

        public override string ToString()
        {
            return string.Format("ItemType(TypeId:{0},Name:{1})", TypeId, Name);
        }        

        /// <summary>
        /// Copies every serialized field from another ItemType into this one and returns this, so
        /// calls can be chained. The source is reached through an as-cast to ItemType.
        /// </summary>
        public BS.StoreSystem.IItemType CopyFrom(BS.StoreSystem.IItemType dataSrc)
        {
            var data = dataSrc as ItemType;
            Id = data.Id;
            TypeId = data.TypeId;
            Name = data.Name;
            Level = data.Level;
            Rarity = data.Rarity;
            Price = data.Price;
            HeroLevel = data.HeroLevel;
            Sex = data.Sex;
            ProfessionTypeId = data.ProfessionTypeId;
            ResId = data.ResId;
            Desc = data.Desc;
            ResGuid = data.ResGuid;
            IconGuid = data.IconGuid;
            IconLocal = data.IconLocal;
            TogetherSum = data.TogetherSum;
            Duration = data.Duration;
            CanDiy = data.CanDiy;
            BroadcastTemplate = data.BroadcastTemplate;
            FriendBroadcastTemplate = data.FriendBroadcastTemplate;
            // ItemProperty is a class, so this assigns a reference: after the copy both item types
            // share one ItemProperty object.
            Property = data.Property;

            return this;
        }
    }
    #endregion
    #region ItemSubtotalInfo
    /// <summary>
    /// Holds the total Count of one item type; StoreSystemDataManager keeps a collection of these
    /// in step with the owned items.
    /// </summary>
    public class ItemSubtotalInfo : BaseSubtotalInfo, IItemSubtotalInfo
    {
        public ItemSubtotalInfo(BS.PubStruct.StoreSystem.Model.IStoreItem item)
        {
            // ItemTypeId is ulong while TypeId is long; the data manager uses the same (long) cast
            // when it looks up subtotals, so keys made here and there compare equal.
            this.TypeId = (long)item.ItemTypeId;
            this.Num = item.Count;
        }

        public ItemSubtotalInfo()
        {
        }
    }
    #endregion


    /// <summary>
    /// Extension methods that wrap item messages, existing store items and CSV rows into the Store
    /// model types.
    /// </summary>
    public static class ModelFactory
    {
        public static BS.StoreSystem.IStoreItem GetStoreItem(this ItemInfo data)
        {
            return new Store.StoreItem(data);
        }

        public static BS.StoreSystem.IStoreItem GetStoreItem(this ServerMsg.Push.ItemInfo data)
        {
            return new Store.StoreItem(data);
        }
        public static BS.StoreSystem.IStoreItem GetStoreItem(this BS.StoreSystem.IStoreItem data)
        {
            return new Store.StoreItem(data);
        }


        public static BS.StoreSystem.IItemType GetItemType(this CsvRecord data)
        {
            return new Store.ItemType(data);
        }

        /// <summary>
        /// When result is null, code, id, typeid and num are 0 and msgParam is null. Otherwise they
        /// are copied from result, while itemId, itemType and targetId always come from the
        /// arguments.
        /// </summary>
        public static ItemUseResultInfo GetItemUseResultInfo(ulong itemId, ulong itemType, ulong targetId, ItemUseResult result = null)
        {
            return new ItemUseResultInfo()
            {
                itemId = itemId,
                itemType = itemType,
                targetId = targetId,
                code = result != null ? result.code : 0,
                id = result != null ? result.id: 0,
                typeid = result != null ? result.typeid: 0,
                num = result != null ? result.num: 0,
                msgParam = result != null ? result.msgParam: null
            };
        }
    }
}
