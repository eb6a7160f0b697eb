/*
 * Widget that shows a level in a number label; Active and Setup return the widget, so calls chain
 * as Active(true).Setup(5).
 */
using UnityEngine;
using MasterData;

/// <summary>
/// レベルの表示に広く使われているウィジェットラベル
/// </summary>
public class LevelStarWidget : UIWidget
{
    // レベルの表示
    [SerializeField] NumberManager m_LevelLabel;

    // 外部AP
    #region EXTERNAL_AP

    // 有効化
    public LevelStarWidget Active(bool flag)
    {
        gameObject.SetActive(flag);
        return this;
    }

    // ラベルを設定
    public LevelStarWidget Setup(int lv)
    {
        m_LevelLabel.Value = lv;
        return this;
    }

    #endregion
}
