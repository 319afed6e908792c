/*
 * Keeps, for one item type, how many times it was used on each target. The list is rebuilt from
 * server results, bumped locally after a use, and read back with zero for unknown targets.
 */
using System.Collections.Generic;
using System.Linq;

namespace GameStorage.Scripts.Model
{
    class ItemUseInfo : BS.PubStruct.StoreSystem.Model.IItemUseInfo
    {
        public ulong TypeId { get; set; }
        public List<BS.PubStruct.StoreSystem.Model.IItemUseTimesInfo> ItemUseTimesInfo { get; set; } = new List<BS.PubStruct.StoreSystem.Model.IItemUseTimesInfo>();

        public void SetItemUseTimesInfo(List<IxteDex.Store.UseItemTimesResult> list)
        {
            // Old entries are dropped before the null check, so a null list leaves the record
            // empty rather than stale.
            ItemUseTimesInfo?.Clear();
            if (list == null)
                return;

            if (ItemUseTimesInfo == null)
            {
                ItemUseTimesInfo = new List<BS.PubStruct.StoreSystem.Model.IItemUseTimesInfo>();
            }

            for (int i = 0; i < list.Count; i++)
            {
                ItemUseTimesInfo info = new ItemUseTimesInfo(list[i]);
                ItemUseTimesInfo.Add(info);
            }
        }

        public void AddItemUseTimes(ulong targetId)
        {

            if (ItemUseTimesInfo == null)
            {
                ItemUseTimesInfo = new List<BS.PubStruct.StoreSystem.Model.IItemUseTimesInfo>();
            }

            // Only the first entry with a matching TargetId is read or bumped; e.g. two calls with
            // target 7 on an empty list give one entry with Count 2.
            var info = ItemUseTimesInfo.FirstOrDefault(x => x.TargetId == targetId);
            if (info == null)
            {
                info = new ItemUseTimesInfo() { Count = 1, TargetId = targetId };
                ItemUseTimesInfo.Add(info);
                return;
            }

            // Only entries of this concrete type are incremented; an entry of any other
            // IItemUseTimesInfo implementation is left as it is.
            if (info is ItemUseTimesInfo cinfo)
            {
                cinfo.Count += 1;
            }
        }

        public int GetItemUseTimes(ulong targetId)
        {
            if (ItemUseTimesInfo == null)
                return 0;

            var info = ItemUseTimesInfo.FirstOrDefault(x => x.TargetId == targetId);
            if (info == null)
            {
                return 0;
            }
            return info.Count;
        }
    }
}
