/*
 * Pairs a plain data holder, which reads the friend id and name out of a TrainingRelationList
 * record, with the row view that shows that record. SetData stores the holder and fills in the
 * level, front character level, name, high score, remove button and thumbnail. The two public
 * click methods pass the row itself to whichever delegates the owning list attached.
 */
using ApiData;
using UnityEngine;
using UnityEngine.UI;

public class TrainingMasterAndRookieListItemData
{
    public TrainingRelationList TrainingRelationList;

    public TrainingMasterAndRookieListItemData(TrainingRelationList rl)
    {
        TrainingRelationList = rl;
    }

    /// <summary>
    /// Reads through to the wrapped record on each access, so later changes to that record show up
    /// here; a null record throws.
    /// </summary>
    public int ID { get { return TrainingRelationList.friend_id; } }
    public string Name { get { return TrainingRelationList.name; } }

    public int GetID() { return ID; }
}

public class TrainingMasterAndRookieListItem : MonoBehaviour
{
    public delegate void OnClickDel(TrainingMasterAndRookieListItem item);

    [SerializeField] private Image icon;
    [SerializeField] private GameObject Button;
    [SerializeField] private NumberManager levelNum;
    [SerializeField] private NumberManager charaNum;
    [SerializeField] private NumberManager scoreNum;
    [SerializeField] private Text txtName;

    public OnClickDel onItemClick = null;
    public OnClickDel onButtonClick = null;

    public TrainingMasterAndRookieListItemData Data { get; set; }

    public void SetData(TrainingMasterAndRookieListItemData data)
    {
        Data = data;
        UpdataUI(data);
    }

    /// <summary>
    /// Leaves Data unchanged; SetData is the path that keeps Data and the display in step.
    /// </summary>
    public void UpdataUI(TrainingMasterAndRookieListItemData data)
    {
        levelNum.Value = data.TrainingRelationList.level;
        charaNum.Value = data.TrainingRelationList.front_chara_level;
        txtName.text = data.TrainingRelationList.name;
        scoreNum.Value = data.TrainingRelationList.high_score;
        // The remove button is visible only for records marked removable.
        Button.SetActive(data.TrainingRelationList.is_removable);
        // Without a ResourceManager instance the icon keeps its previous sprite.
        if (ResourceManager.isInstantiated)
        {
            ResourceManager.instance.SetupFrontThumbnailById(data.TrainingRelationList.front_chara_id, data.TrainingRelationList.isEvole, icon);
        }

    }

    /// <summary>
    /// item click
    /// </summary>
    public void OnItemClick() { if (onItemClick != null) onItemClick(this); ; }
    /// <summary>
    /// With no delegate attached, the tap is ignored.
    /// </summary>
    public void OnButtonClick() { if (onButtonClick != null) onButtonClick(this); ; }


}
