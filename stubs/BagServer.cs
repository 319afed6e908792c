// Stand-in for the game's bag server: keeps each role's bag and use counts in memory and answers the
// routes of HttpReq.cs with JSON text, as the game's network client carries them.
using GameNetClient;
using IxteDex.Store;
using LitJson;
using ServerMsg.Push;
using System;
using System.Collections.Generic;
using System.Linq;
using Stack = IxteDex.Store.ItemInfo;

namespace GameServer
{
    public class BagServer
    {
        public const string NoSuchItem = "BAG/NO_SUCH_ITEM";
        public const string NotEnough = "BAG/NOT_ENOUGH";
        public const string OtherItemType = "BAG/OTHER_ITEM_TYPE";
        public const string UseTooTimes = "BAG/THUMB_TOO_TIMES";

        readonly string appId;
        readonly Dictionary<ulong, List<Stack>> bags = new Dictionary<ulong, List<Stack>>();
        readonly Dictionary<(ulong, ulong), Dictionary<ulong, int>> useTimes = new Dictionary<(ulong, ulong), Dictionary<ulong, int>>();
        readonly Dictionary<ulong, int> useLimits = new Dictionary<ulong, int>();
        ulong lastId;

        /// <summary>
        /// A push: its route and its JSON text.
        /// </summary>
        public event Action<string, string> Pushed;

        public BagServer(string appId)
        {
            this.appId = appId;
        }

        /// <summary>
        /// How many times a role may use the item type on one target.
        /// </summary>
        public void SetUseLimit(ulong itemType, int limit)
        {
            useLimits[itemType] = limit;
        }

        /// <summary>
        /// Gives the role a new stack at its first free tag, timed when outTime is above 0 seconds,
        /// and pushes the change.
        /// </summary>
        public void Grant(ulong roleId, ulong itemType, int num, int outTime = 0)
        {
            var change = new BaseItemResponse();
            change.insertData.Add(NewStack(roleId, itemType, num, outTime));
            Push(roleId, change);
        }

        /// <summary>
        /// Answers a request with its HTTP status; a refused request gets {"code": error}.
        /// </summary>
        public int Handle(string route, string request, out string reply)
        {
            var json = JsonMapper.ToObject(request);
            ulong roleId = JsonHelper.ReadBaseType<ulong>(json, "role_id");
            ulong Id(string key) => JsonHelper.ReadBaseType<ulong>(json, key);
            int Num(string key) => JsonHelper.ReadBaseType<int>(json, key);
            var change = new BaseItemResponse();
            Stack Find(string key) => Bag(roleId).FirstOrDefault(x => x.id == Id(key));
            var stack = Find("item_id");
            var from = Find("from_item_id");
            var to = Find("to_item_id");
            MsgBase answer = change;
            string error = null;
            switch (route.Substring(route.LastIndexOf('/') + 1))
            {
                case "get_all":
                    answer = new GetMyItemsResponse { data = Bag(roleId), serverTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                    break;
                case "item_use_times":
                    var list = new JsonData();
                    list.SetJsonType(JsonType.Array);
                    foreach (var target in UseTimes(roleId, Id("item_type_id")))
                    {
                        list.Add(JsonHelper.WriteObject(new UseItemTimesResult { target_id = target.Key, count = target.Value }));
                    }
                    reply = list.ToJson();
                    return 200;
                case "use_item":
                    error = Use(roleId, stack, 1, Id("target_id"));
                    answer = new UseItemResponse { includeData = new List<ItemUseResult>() };
                    break;
                case "use_more_item":
                    error = Use(roleId, stack, Num("num"), Id("targetId"));
                    answer = new UseItemResponse { includeData = new List<ItemUseResult>() };
                    break;
                case "drop_item":
                    error = Take(roleId, stack, stack?.num ?? 0, change);
                    break;
                case "drop_more_item":
                    error = Take(roleId, stack, Num("num"), change);
                    break;
                case "move_item":
                    error = stack == null ? NoSuchItem : null;
                    Retag(stack, Num("tag"), change);
                    break;
                case "exchange_item":
                    error = from == null || to == null ? NoSuchItem : null;
                    if (error == null)
                    {
                        int tag = from.tag;
                        Retag(from, to.tag, change);
                        Retag(to, tag, change);
                    }
                    break;
                case "split_item":
                    error = Take(roleId, stack, Num("split_num"), change);
                    if (error == null)
                    {
                        change.insertData.Add(NewStack(roleId, stack.item_type, Num("split_num"), stack.outTime));
                    }
                    break;
                case "merge_item":
                    error = from == null || to == null ? NoSuchItem : from.item_type != to.item_type ? OtherItemType : null;
                    if (error == null)
                    {
                        to.num += from.num;
                        change.updateData.Add(to);
                        Take(roleId, from, from.num, change);
                    }
                    break;
                default:
                    reply = "{\"code\":\"NOT_FOUND\"}";
                    return 404;
            }
            if (error != null)
            {
                reply = "{\"code\":\"" + error + "\"}";
                return 400;
            }
            reply = JsonHelper.WriteObject(answer).ToJson();
            return 200;
        }

        /// <summary>
        /// Uses num items of the stack on the target, within the item type's use limit; the use
        /// answers an empty list, and the change to the bag is pushed.
        /// </summary>
        string Use(ulong roleId, Stack stack, int num, ulong targetId)
        {
            if (stack == null)
            {
                return NoSuchItem;
            }
            var used = UseTimes(roleId, stack.item_type);
            used.TryGetValue(targetId, out int times);
            if (useLimits.TryGetValue(stack.item_type, out int limit) && times + num > limit)
            {
                return UseTooTimes;
            }
            var change = new BaseItemResponse();
            string error = Take(roleId, stack, num, change);
            if (error == null)
            {
                used[targetId] = times + num;
                Push(roleId, change);
            }
            return error;
        }

        /// <summary>
        /// Takes num items from the stack, removing it at 0.
        /// </summary>
        string Take(ulong roleId, Stack stack, int num, BaseItemResponse change)
        {
            if (stack == null)
            {
                return NoSuchItem;
            }
            if (num <= 0 || num > stack.num)
            {
                return NotEnough;
            }
            stack.num -= num;
            if (stack.num > 0)
            {
                change.updateData.Add(stack);
                return null;
            }
            Bag(roleId).Remove(stack);
            change.deleteData.Add(stack);
            return null;
        }

        void Retag(Stack stack, int tag, BaseItemResponse change)
        {
            if (stack != null)
            {
                stack.tag = tag;
                change.updateData.Add(stack);
            }
        }

        Stack NewStack(ulong roleId, ulong itemType, int num, int outTime)
        {
            var bag = Bag(roleId);
            var now = DateTime.Now;
            var stack = new Stack
            {
                id = ++lastId,
                item_type = itemType,
                num = num,
                tag = Enumerable.Range(0, bag.Count + 1).First(tag => bag.All(x => x.tag != tag)),
                owner = roleId,
                ownerType = "role",
                outTime = outTime,
                createdTime = now.ToString("yyyy-MM-dd HH:mm:ss"),
                expireTime = outTime > 0 ? now.AddSeconds(outTime).ToString("yyyy-MM-dd HH:mm:ss") : null,
            };
            bag.Add(stack);
            return stack;
        }

        List<Stack> Bag(ulong roleId)
        {
            if (!bags.TryGetValue(roleId, out var bag))
            {
                bags[roleId] = bag = new List<Stack>();
            }
            return bag;
        }

        Dictionary<ulong, int> UseTimes(ulong roleId, ulong itemType)
        {
            if (!useTimes.TryGetValue((roleId, itemType), out var used))
            {
                useTimes[(roleId, itemType)] = used = new Dictionary<ulong, int>();
            }
            return used;
        }

        /// <summary>
        /// Pushes a change to the role's push route, with the item keys of ServerMsg.Push.ItemInfo.
        /// </summary>
        void Push(ulong roleId, BaseItemResponse change)
        {
            Func<List<Stack>, List<ServerMsg.Push.ItemInfo>> convert = stacks => stacks.Select(x => new ServerMsg.Push.ItemInfo
            {
                id = x.id,
                storetype = x.store_type,
                tag = x.tag,
                num = x.num,
                owner = x.owner,
                itemType = (int)x.item_type,
                expireTime = x.expireTime,
                isouttime = x.out_of_time,
                outTime = x.outTime,
                createdTime = x.createdTime,
                ownerType = x.ownerType,
            }).ToList();
            var push = new OnBagChgPush
            {
                data = new BagItems { insertData = convert(change.insertData), updateData = convert(change.updateData), deleteData = convert(change.deleteData) },
            };
            Pushed?.Invoke($"/server/bag/appId/{appId}/roleId/{roleId}", JsonHelper.WriteObject(push).ToJson());
        }
    }
}
