/*
 * Fills one ranking panel. The icon depends on the category: high score uses the serialized
 * sprite, and total point loads the point icon by number. Any other category, or an iconType of 0,
 * leaves the icon as it was.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// イベント画面の自分のランキング欄 (前半戦 "firstSet"・後半戦 "secondSet")。順位とスコアを出す
/// </summary>
public class MyRankMessage : MonoBehaviour
{
	[SerializeField]
	private Text m_Rank;

	[SerializeField]
	private NumberManager m_Score;

	[SerializeField]
	private Image m_Icon;

	[SerializeField]
	private Sprite m_HighScoreIcon;

	/// <summary>
	/// category は TYPE_EVENT_RANKING の値、iconType はイベントのポイントアイコン番号 (0 なら無し)。
	/// isNotHeld が true の欄はまだ開催されていないランキングなので、順位とスコアを伏せる
	/// </summary>
	public void SetData(ApiData.MyEventRanks data, int iconType, int category, bool isNotHeld)
	{
		if (category == (int)TYPE_EVENT_RANKING.HIGH_SCORE)
		{
			m_Icon.sprite = m_HighScoreIcon;
		}
		else if (category == (int)TYPE_EVENT_RANKING.TOTAL_POINT && iconType > 0)
		{
			ResourceManager.instance.SetupPuzzleBg("pointIcon" + iconType, m_Icon);
		}

		// A rank of 0 or below shows "-", and rank 3 shows "3位".
		m_Rank.text = (isNotHeld || data.my.rank <= 0) ? "-" : data.my.rank + "位";
		// The score is set without the counting animation and hidden when the ranking has not been
		// held.
		m_Score.forceSetValue(isNotHeld ? 0 : data.my.score);
		m_Score.gameObject.SetActive(!isNotHeld);
	}
}
