/*
 * One enemy row of the strong-enemy popup. Visible fills in the name, description and heart cost,
 * and stores the enemy and the callback. OnClickPlay later hands that stored enemy back to the
 * callback, and Disable only switches off the play button component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 強敵ポップアップ (PopupStrongEnemy) の敵1体。名前・説明・消費ハートを出し、挑戦ボタンでその敵を返す
/// </summary>
public class AdventItem : MonoBehaviour
{
	[SerializeField]
	private Text m_Name;

	[SerializeField]
	private Text m_Description;

	[SerializeField]
	private Text m_Heart;

	[SerializeField]
	private EffectButton m_BtnPlay;

	private ApiData.EnemyList m_Enemy;

	private Action<ApiData.EnemyList> m_OnPlay;

	public void Visible(ApiData.EnemyList enemy, Action<ApiData.EnemyList> onPlay)
	{
		m_Enemy = enemy;
		m_OnPlay = onPlay;
		m_Name.text = enemy.name;
		m_Description.text = enemy.description;
		m_Heart.text = enemy.heart.ToString();
		gameObject.SetActive(true);
	}

	/// <summary>挑戦ボタンから呼ばれる</summary>
	public void OnClickPlay()
	{
		// Before Visible has run, or when the callback is null, a click does nothing.
		if (m_OnPlay != null)
		{
			m_OnPlay(m_Enemy);
		}
	}

	/// <summary>終了した強敵の挑戦ボタンを押せなくする</summary>
	public void Disable()
	{
		m_BtnPlay.enabled = false;
	}
}
