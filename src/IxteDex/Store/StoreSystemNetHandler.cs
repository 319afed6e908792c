/*
 * Keeps a subscription to the server's bag-change push for one app and role. On each push it hands
 * the inserted, updated and deleted items to StoreSystemDataManager and then broadcasts an update
 * message.
 */
using BS_GameCommon;
using GameNetClient;
using IxteDex.StoreSystem.Logic.Data;
using ServerMsg.Push;
namespace IxteDex.Store
{
	public class StoreSystemNetHandler
	{
		INDGameClient mClient;
		ulong mRoleId;
		string mAppId;
		StoreSystemDataManager mDataManager;
		public bool IsTaking { get; internal set; }
		string onBagChangePushRoute;
		public StoreSystemNetHandler(InitData data, StoreSystemDataManager dataManager)
		{
			mDataManager = dataManager;
			AddListener(data.netClient,data.roleId,data.appId);
		}
		public void AddListener(INDGameClient client, ulong roleId, string appId)
		{
			// Drops the subscription of an earlier call first, while its client and route are still held.
			RemoveListener();
			mClient = client;
			mRoleId = roleId;
			mAppId = appId;
			// The route embeds appId and roleId, so handling another role needs a new AddListener
			// call.
			onBagChangePushRoute= $"/server/bag/appId/{mAppId}/roleId/{mRoleId}";
			mClient?.Subscribe<ServerMsg.Push.OnBagChgPush>(OnBagChangePush, onBagChangePushRoute);
		}

		public void RemoveListener()
		{
			// Uses the stored client and route; before the first AddListener both are null and
			// nothing happens, and mClient is not cleared afterwards.
			mClient?.UnSubscribe<ServerMsg.Push.OnBagChgPush>(OnBagChangePush, onBagChangePushRoute);
		}
		void OnBagChangePush(OnBagChgPush info)
		{
			LogUtil.Log("Receive OnBagChgPush "+info);
			mDataManager.UpdateStoreItems(info.data.insertData, info.data.updateData, info.data.deleteData);
			// Broadcast only after the data manager has applied the changes, so listeners read the
			// updated items.
			MessageHelper.BroadcastMsg("BS.PubStruct.StoreSystem.UPDATE_ITEMS");
		}
	}
}
