/*
 * Holds one target's use count, filled from a server result; a null result leaves TargetId and
 * Count at zero.
 */
namespace GameStorage.Scripts.Model
{
    class ItemUseTimesInfo : BS.PubStruct.StoreSystem.Model.IItemUseTimesInfo
    {
        public ulong TargetId { get; set; }
        public int Count { get; set; }
        public ItemUseTimesInfo() { }
        public ItemUseTimesInfo(IxteDex.Store.UseItemTimesResult result)
        {
            if (result == null)
                return;

            TargetId = result.target_id;
            Count = result.count;
        }
    }
}
