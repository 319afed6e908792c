// Stand-in for the game's shared model library (BS.PubStruct): the store models that the data
// center holds, with the members that the sources use.
namespace BS.PubStruct.StoreSystem.Model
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
        IItemProperty Property { get; }

        IItemCategory Category { get; }
    }

    public interface IItemCategory
    {
        ulong Id { get; }
    }

    public interface IItemProperty
    {
    }

    public interface IItemIncludeInfo
    {
    }

    public interface IStoreItem
    {
        ulong ItemTypeId { get; }

        int Count { get; }

        float OutTime { get; }

        ItemStatus Status { get; }

        IItemType ItemType { get; }

        string StoreType { get; }
    }

    public interface IItemSubtotalInfo
    {
        long TypeId { get; }
    }

    /// <summary>
    /// How many items of one type the bag holds.
    /// </summary>
    public class BaseSubtotalInfo
    {
        public long TypeId { get; set; }

        public int Num { get; set; }
    }

    public interface IItemUseInfo
    {
        ulong TypeId { get; }
    }

    public interface IItemUseTimesInfo
    {
        ulong TargetId { get; }

        int Count { get; }
    }
}

namespace BS.PubStruct.Model.Condition
{
    /// <summary>
    /// Award codes come from the game's tables as numbers.
    /// </summary>
    public enum ItemAwardCode
    {
    }
}
