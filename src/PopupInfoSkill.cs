/*
 * Shows skill details passed in by the caller: the skill name, its description, its requirement
 * and its result text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// ポップアップ：スキル詳細
/// </summary>
public class PopupInfoSkill : UIPopup
{
  [SerializeField] Text m_lblTitle;
  [SerializeField] Text m_DetailSkill;
  [SerializeField] Text m_NameSkill;
  [SerializeField] Text m_Need;
  [SerializeField] Text m_Result;

  public override void Init( Dictionary<string, object> _Data, Action<object> _CallBackOnDone )
  {
  	base.Init( _Data,_CallBackOnDone );

	m_lblTitle.text = "スキル詳細";
	// The title is set even when there is no data, and OnInitialized then hides the popup. The
	// four values must be strings, since the casts fail on any other type.
	if( _Data == null ) return;
	m_NameSkill.text = (string)_Data["nameSkill"];
	m_DetailSkill.text = (string)_Data["detailSkill"];
	m_Need.text = (string)_Data["need"];
	m_Result.text = (string)_Data["result"];
  }
	
	protected override void OnInitialized()
	{
		if( m_Data == null ) {
		  this.Hide();
		  return;
		}
	}

  /// <summary>
  /// OKボタンを押した時のCallback
  /// </summary>
  public void OnOK()
  {
    Hide();
  }
}
