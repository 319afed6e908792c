// Plays the game's part: loads the item catalogue into the data center, starts the stand-in bag
// server and network client, runs the plug-in for a few frames, and prints what it answers.
using BS.PubStruct.StoreSystem.Model;
using BS_GameCommon;
using BS_GameCommon.DataBind;
using GameNetClient;
using GameServer;
using GameStorage;
using IxteDex.Store;
using LitJson;
using SRFramework;
using SRFramework.DataCenter;
using System;
using System.IO;

const ulong RoleId = 10001, ThumbsUp = 100001, SpeedUp = 200001, Friend = 20002;
const string AppId = "demo";

var catalogue = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
var dataCenter = SRSingleton<DataCenterServer>.Instance;
for (int i = 0; i < catalogue["categories"].Count; i++)
{
    dataCenter.GetCollectionData<IItemCategory>(null).Add(catalogue["categories"][i].ToObject<ItemCategory>());
}
var itemTypes = dataCenter.GetCollectionData<IItemType>(null);
for (int i = 0; i < catalogue["types"].Count; i++)
{
    itemTypes.Add(catalogue["types"][i].ToObject<ItemType>());
}

var server = new BagServer(AppId);
server.Grant(RoleId, ThumbsUp, 5);
server.Grant(RoleId, YearSummaryBusiness.LotteryID, 1);
server.Grant(RoleId, SpeedUp, 1, 600);
var client = new LocalGameClient(server);
MessageHelper.AddListener<int>("GameTasks.YearLotteryProcess.Msg_GetNewLottery", count => Console.WriteLine($"New lottery ticket: the bag holds {count}"));

var plugin = new GameStoragePlugin();
plugin.Initialize(new InitData { netClient = client, roleId = RoleId, appId = AppId });
RunFrames();
foreach (ItemType type in itemTypes)
{
    Console.WriteLine($"{type.Name}: {plugin.ViewData.GetStoreItemCountByItemType(type.Id)}");
}

plugin.ViewData.UseItemByItemType(ThumbsUp, Friend, result => Console.WriteLine($"Use a Thumbs-up on {Friend}: {result}"));
RunFrames();
Console.WriteLine($"Thumbs-up left: {plugin.ViewData.GetStoreItemCountByItemType(ThumbsUp)}");
plugin.ViewData.GetItemUseTimes(ThumbsUp, Friend, count => Console.WriteLine($"Thumbs-up used on {Friend}: {count} time(s)"));
RunFrames();

server.Grant(RoleId, YearSummaryBusiness.LotteryID, 1);
RunFrames();
plugin.Quit();

// One frame of the game a second: the network client's replies and pushes, then the timers.
void RunFrames()
{
    for (int frame = 0; frame < 2; frame++)
    {
        client.Update();
        SystemTimer.Update(1f);
    }
}
