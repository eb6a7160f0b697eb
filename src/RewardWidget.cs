/*
 * Shows one reward as an icon plus a digit-grouped number, both read from the Icon and Value
 * entries of m_Data. A null m_Data hides the widget instead of drawing it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ApiData;

public class RewardWidget : UIWidget
{

  [SerializeField]
  private List<Sprite> m_RewardSprites;

  [SerializeField]
  private Image m_IconImage;

  [SerializeField]
  private Text m_Value;

  /// <summary>
  /// Inits the with zero parameter
  /// </summary>
  public override 	void Init( Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
  {
    base.Init(_Data, _CallBackOnDone);
    if (m_Data == null)
    {
      Hide();
      return;
    }
    SetupWidget();
  }

  private void SetupWidget()
  {
    // Both entries must hold boxed ints, because unboxing to any other type throws. The Icon value
    // also serves as the index into m_RewardSprites.
    REWARD_ICON _Icon = (REWARD_ICON)((int)m_Data["Icon"]);
    int _RewardValue = (int)m_Data["Value"];
    List<EventInfo> _AEvent = (List<EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData(ApiDataEnum.EVENT_INFO);
    // An event reward with a listed event and a positive icon_type loads a named point icon, so
    // icon_type 3 gives "pointIcon3". Every other case falls back to the sprite list.
    if (_Icon == REWARD_ICON.EVENT && _AEvent != null && _AEvent.Count>0 && _AEvent[0].icon_type>0)
    {
      StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg("pointIcon" + _AEvent[0].icon_type, m_IconImage);
    }
    else
      m_IconImage.sprite = m_RewardSprites[(int)_Icon];

    // n0 groups thousands and drops decimals, so 12345 becomes 12,345 under a comma-grouping
    // culture.
    m_Value.text = string.Format("{0:n0}", _RewardValue);
  }
}
