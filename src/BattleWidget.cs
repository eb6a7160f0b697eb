/*
 * A battle list entry whose data must hold a Sprite under "sprite" and an Action under "onClick".
 * Both are read by indexer and cast, so a missing key throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル一覧 (PopupBattleList) の1件。"sprite" のバナーを出し、押されたら "onClick" を呼ぶ
/// </summary>
public class BattleWidget : UIWidget
{
	[SerializeField]
	private Image m_Banner;

	public override void Init(Dictionary<string, object> _Data, Action<object> _CallBackOnDone)
	{
		base.Init(_Data, _CallBackOnDone);
		m_Banner.sprite = (Sprite)m_Data["sprite"];
	}

	/// <summary>バナーのボタンから呼ばれる</summary>
	public void OnClick()
	{
		// If a null Action is stored under "onClick", a click does nothing.
		Action onClick = (Action)m_Data["onClick"];
		if (onClick != null)
		{
			onClick();
		}
	}
}
