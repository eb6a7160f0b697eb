/*
 * Shows friend detail popups and runs friend release. ShowFriendDetail finds a ranking friend by
 * crypted_user_id or index and opens the detail popup, and its result goes to ReleaseFriend.
 * ExecReleaseFriend then sends the release request, waits, refreshes the friend list, calls back
 * and shows a completion popup.
 */
using System.Collections;
using ApiData;
using System.Collections.Generic;

public class FriendModule
{
    public void ReleaseFriend(Dictionary<string, object> data, System.Action onReleaseFriend)
    {
        // Release runs only when the popup data carries a true "confirm"; "id" must parse as an
        // int.
        if ((bool)data["confirm"])
        {
            CoroutineProcessor.Start(ExecReleaseFriend(int.Parse(data["id"].ToString()), onReleaseFriend));
        }
    }

    IEnumerator ExecReleaseFriend(int id, System.Action onReleaseFriend)
    {
        int packetNumber;

        packetNumber = UserDataManager.instance.RequestReleaseFriendById(id);
        // Each request is polled until the manager is no longer busy, and a failed packet ends the
        // sequence with no callback or popup.
        while (UserDataManager.instance.IsBusy)
        {
            yield return null;
        }
        if (!HTTP.PacketSuccession(packetNumber)) { yield break; }

        packetNumber = UserDataManager.instance.RequestListFriend();
        while (UserDataManager.instance.IsBusy)
        {
            yield return 0f;
        }
        if (!HTTP.PacketSuccession(packetNumber)) { yield break; }

        // Called only after both the release and the friend list refresh succeed.
        if (onReleaseFriend != null)
        {
            onReleaseFriend();
        }

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["title"] = "フレンド解除";
        dict["message"] = "フレンドの解除が完了しました";
        dict["type"] = 0;
        UIManager.ShowPopup("PopupCommon", dict, null);
    }


    public void ShowFriendDetail(FriendSearchResult friendData, System.Action onReleaseFriend = null)
    {
        if (friendData == null) return;
        List<RankingFriend> listFriend = UserDataManager.instance.Proxy.RankingFriend;
        if (listFriend == null) return;
        int index = listFriend.FindIndex((x) => x.crypted_user_id == friendData.crypted_user_id);
        // Returns silently when the friend is not in the ranking friend list.
        if (index < 0) return;

        ShowFriendDetail(index, onReleaseFriend);
    }

    public void ShowFriendDetail(int index, System.Action onReleaseFriend = null)
    {
        List<RankingFriend> listFriend = UserDataManager.instance.Proxy.RankingFriend;
        if (listFriend == null) return;
        if (index >= listFriend.Count) { return; }
        // The current user's own entry opens no popup.
        if (listFriend[index].crypted_user_id.Equals(UserDataManager.instance.Proxy.UserInfoData.crypted_user_id)) { return; }
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic["rankingId"] = listFriend[index];
        UIManager.ShowPopup("PopupFriendDetail", dic, (data) => ReleaseFriend((Dictionary<string, object>)data, onReleaseFriend));
    }
}
