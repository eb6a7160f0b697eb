/*
 * Draws one friend row from a FriendListItemData: login time, level, character level, name, high
 * score, heart and thumbnail. Its badges show only the marker for the current user on that user's
 * own row; otherwise the follower and following markers are set on their own. OnClick_Heart
 * forwards heart presses to the owning list.
 */
using UnityEngine;
using UnityEngine.UI;
using MasterData;

public class FriendListItem : EndlessListItem
{
    [SerializeField]
    Image icon;

    [SerializeField]
    GameObject followed;
    [SerializeField]
    GameObject you;
    [SerializeField]
    GameObject follower;
    [SerializeField]
    GameObject heart;

    [SerializeField]
    NumberManager levelNum;
    [SerializeField]
    NumberManager charaNum;
    [SerializeField]
    NumberManager scoreNum;
    [SerializeField]
    Text txtName;
    [SerializeField]
    Text txtTime;

    public OnClickDel OnItemHeartClick;

    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data, dataIndex);

        FriendListItemData d = data as FriendListItemData;
        UpdateUI(d);
    }

    public void UpdateUI(FriendListItemData fData)
    {
        txtTime.text = Utility.ConvertTimeStringToDisplayString(fData.FriendSearchResult.login_date);
        levelNum.Value = fData.FriendSearchResult.level;
        charaNum.Value = fData.FriendSearchResult.front_chara_level;
        txtName.text = fData.Name;
        scoreNum.Value = fData.FriendSearchResult.high_score;
        heart.SetActive(fData.FriendSearchResult.is_heart);
        // The thumbnail is skipped until ResourceManager exists.
        if (ResourceManager.isInstantiated)
        {
            ResourceManager.instance.SetupFrontThumbnailById(fData.FriendSearchResult.front_chara_id, fData.FriendSearchResult.isEvole, icon);
        }

        // If no user info is loaded, the row is treated as someone else's.
        if (UserDataManager.instance.Proxy.UserInfoData != null && fData.FriendSearchResult.crypted_user_id == UserDataManager.instance.Proxy.UserInfoData.crypted_user_id)
        {
            followed.SetActive(false);
            you.SetActive(true);
            follower.SetActive(false);
        }
        else
        {
            you.SetActive(false);

            if (fData.FriendSearchResult.follower)
            {
                follower.SetActive(true);
            }
            else
            {
                follower.SetActive(false);
            }

            if (fData.FriendSearchResult.following)
            {
                followed.SetActive(true);
            }
            else
            {
                followed.SetActive(false);
            }
        }
    }

    public void OnClick_Heart()
    {
        if (OnItemHeartClick != null)
        { OnItemHeartClick(this); }
    }
}
