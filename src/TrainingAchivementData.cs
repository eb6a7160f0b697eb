/*
 * One row of the training achievement list. SetData fills the title, the "×" count, the done mark
 * and the icon from an ApiData.TrainingAchivement, and greys out disabled rows. The icon is chosen
 * by obj_kind cast to ItemIcon; for items, obj_id 1 to 6 then picks one of six sprites. Init must
 * run first to cache RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingAchivementData : MonoBehaviour
{
    [SerializeField]
    public Image Done;
    [SerializeField]
    public Image icon;
    [SerializeField]
    public Text title;
    [SerializeField]
    public Text achivementText;

    [SerializeField]
    private Sprite ItemIcon_Coin;
    [SerializeField]
    private Sprite ItemIcon_Heart;
    [SerializeField]
    private Sprite ItemIcon_Diamond;
    [SerializeField]
    private Sprite ItemIcon_Character;
    [SerializeField]
    private Sprite ItemIcon_Item1;
    [SerializeField]
    private Sprite ItemIcon_Item2;
    [SerializeField]
    private Sprite ItemIcon_Item3;
    [SerializeField]
    private Sprite ItemIcon_Item4;
    [SerializeField]
    private Sprite ItemIcon_Item5;
    [SerializeField]
    private Sprite ItemIcon_Item6;
    
    public RectTransform RectTransform{ get; set; }

    /// <summary>
    /// RectTransform stays null until this runs.
    /// </summary>
    public void Init()
    {
        RectTransform = this.GetComponent<RectTransform>();
    }

    public void SetData(ApiData.TrainingAchivement data)
    {
        title.text = data.title;
        // Example: obj_value 10 shows "×10".
        achivementText.text = "×" + data.obj_value;
        Done.gameObject.SetActive(data.is_achivement);

        SetIcon(data);

        // Only the disabled case changes the colour; otherwise SetData leaves the row's colour as
        // it is.
        if (data.is_disable) {
            //画像を暗くする
            this.GetComponent<Image>().color = Color.grey;
        }
    }

    private void SetIcon(ApiData.TrainingAchivement data)
    {
        // An unlisted kind, or an item id outside 1 to 6, leaves the icon's current sprite in
        // place.
        switch ((ItemIcon) data.obj_kind) {
            case ItemIcon.KIND_COIN:
                icon.sprite = this.ItemIcon_Coin;
                break;
            case ItemIcon.KIND_HEART:
                icon.sprite = this.ItemIcon_Heart;
                break;
            case ItemIcon.KIND_DIAMOND:
                icon.sprite = this.ItemIcon_Diamond;
                break;
            case ItemIcon.KIND_CHARACTER:
                icon.sprite = this.ItemIcon_Character;
                break;
            case ItemIcon.KIND_ITEM:
                switch (data.obj_id) {
                    case 1:
                        icon.sprite = this.ItemIcon_Item1;
                        break;
                    case 2:
                        icon.sprite = this.ItemIcon_Item2;
                        break;
                    case 3:
                        icon.sprite = this.ItemIcon_Item3;
                        break;
                    case 4:
                        icon.sprite = this.ItemIcon_Item4;
                        break;
                    case 5:
                        icon.sprite = this.ItemIcon_Item5;
                        break;
                    case 6:
                        icon.sprite = this.ItemIcon_Item6;
                        break;
                }
                break;
        }
    }
}
