/*
 * The Value setter starts a 0.5-second count from the number shown now, and Update moves the
 * display toward the target each frame until the elapsed time reaches ANIME_TIME. m_Elapsed starts
 * at ANIME_TIME, so nothing animates until the first set. Every drawn value also updates
 * m_ShownValue.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数値表示。Value を変えると表示が今の値から新しい値まで数えて変わる。
/// SetAnime(false) の間と forceSetValue ではすぐに変わる。
/// </summary>
public class NumberManager : MonoBehaviour
{
	private const float ANIME_TIME = 0.5f;		// 数える演出の秒数

	[SerializeField] private Text m_Text;		// 数値を書く Text（無ければこのオブジェクトか子から探す）

	private int m_Value;
	private int m_ShownValue;
	private int m_FromValue;
	private float m_Elapsed = ANIME_TIME;
	private bool m_IsAnime = true;

	public int Value
	{
		get { return m_Value; }
		set
		{
			if (!m_IsAnime)
			{
				forceSetValue(value);
				return;
			}
			m_Value = value;
			// The count starts from the value shown now, not the old target, so a change in the
			// middle of a count carries on without a jump.
			m_FromValue = m_ShownValue;
			m_Elapsed = 0f;
		}
	}

	/// <summary>
	/// 演出なしで値を表示する
	/// </summary>
	public void forceSetValue(int value)
	{
		m_Value = value;
		m_Elapsed = ANIME_TIME;
		Draw(value);
	}

	/// <summary>
	/// 値が変わるときに数える演出をするか。切ると途中の演出は最後の値で止まる
	/// </summary>
	public void SetAnime(bool flag)
	{
		m_IsAnime = flag;
		if (!flag)
		{
			forceSetValue(m_Value);
		}
	}

	void Update()
	{
		if (m_Elapsed >= ANIME_TIME)
		{
			return;
		}
		m_Elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(m_Elapsed / ANIME_TIME);
		// Long and double keep large gaps from overflowing, such as -2,000,000,000 to
		// 2,000,000,000. A count from 100 to 200 at t = 0.25 shows 125.
		Draw((int)(m_FromValue + (m_Value - (long)m_FromValue) * (double)t));
	}

	private void Draw(int value)
	{
		m_ShownValue = value;
		if (m_Text == null)
		{
			// The search includes inactive children, and the Text found is kept for later draws.
			m_Text = GetComponentInChildren<Text>(true);
		}
		if (m_Text != null)
		{
			m_Text.text = value.ToString();
		}
	}
}
