/*
 * Renders one event ranking row from an EventRankListItemData. SetData binds the entry and redraws
 * it, and UpdateUI sets the crown or rank number, score, name and front character thumbnail. When
 * the follow button is assigned, the row also shows a marker for the current user, a marker for
 * users already in the current user's RankingFriend list, or the add button for anyone else.
 */
using UnityEngine;
using UnityEngine.UI;
using ApiData;

public class EventRankListItem : EndlessListItem
{
    [SerializeField]
    Text txtName;
    [SerializeField]
    NumberManager score;
    [SerializeField]
    Image icon;
    [SerializeField]
    Image iconCrown;

    [SerializeField]
    Text rankNum;

    [SerializeField]
    EffectButton btnAdd;
    [SerializeField]
    GameObject you;
    [SerializeField]
    GameObject followed;


    [SerializeField]
    Image coinIcon;

    public Sprite iconCrown1;
    public Sprite iconCrown2;
    public Sprite iconCrown3;
    public Sprite iconCrownOthers;
    public Sprite defSprite;
    public Sprite pointIconSprite;
    public Sprite highScoreIconSprite;


    bool isHighRanking;
    public override void Init()
    {
        base.Init();
    }


    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        base.SetData(data, dataIndex);

        EventRankListItemData d = data as EventRankListItemData;
        // Redraws from the new entry because recycled items keep the previous entry's visuals.
        UpdateUI(d.Ranking, d.EventCoin, d.Name, d.FrontCharaID, d.IsFrontEvolution, d.RankingFriend.user_id);

        if (btnAdd != null)
        {
            btnAdd.ChangeColor(Color.white);
        }

    }

    public void UpdateUI()
    {
        EventRankListItemData d = Data as EventRankListItemData;
        UpdateUI(d.Ranking, d.EventCoin, d.Name, d.FrontCharaID, d.IsFrontEvolution, d.RankingFriend.user_id);

    }

    public void UpdateUI(int rank,int eventCoin,string _name,int frontCharaID,bool isFrontEvolution,int useID)
    {
        // Cleared first so a recycled row moving into ranks 1 to 3 shows only a crown and no stale
        // number.
        rankNum.text = string.Empty;
        if (rank == 1)
        {
            iconCrown.sprite = iconCrown1;
        }
        else if (rank == 2)
        {
            iconCrown.sprite = iconCrown2;
        }
        else if (rank == 3)
        {
            iconCrown.sprite = iconCrown3;
        }
        else
        {
            // Ranks of zero or below show no number, only the generic crown sprite.
            if (rank <= 0)
            {
                rankNum.text = string.Empty;
            }
            else
            {
                rankNum.text = rank.ToString();
            }
            iconCrown.sprite = iconCrownOthers;
        }
        score.forceSetValue(eventCoin);

        txtName.text = _name;

        // Without a positive character ID the thumbnail call is skipped.
        if (frontCharaID > 0)
        {
            ResourceManager.instance.SetupFrontThumbnailById(frontCharaID, isFrontEvolution, icon);
        }

        if (btnAdd != null)
        {
            UserDataProxy userData = UserDataManager.instance.Proxy;
            // User IDs are compared as strings because the current user's ID is stored as text.
            if (useID.ToString() == userData.UserInfoData.user_id)
            {
                btnAdd.SetActive(false);
                you.SetActive(true);
                followed.SetActive(false);
                return;
            }
            // The first match in RankingFriend marks the row as followed and ends the update.
            foreach (RankingFriend r in userData.RankingFriend)
            {
                if (r.user_id == useID)
                {
                    btnAdd.SetActive(false);
                    you.SetActive(false);
                    followed.SetActive(true);
                    return;
                }
            }
            btnAdd.SetActive(true);
            you.SetActive(false);
            followed.SetActive(false);
        }
    }
        

    public void ChangeToHighScoreIcon()
    {
        isHighRanking = true;

        coinIcon.sprite = highScoreIconSprite;
        // Resizes the image to the new sprite's own dimensions.
        coinIcon.SetNativeSize();
    }
}
