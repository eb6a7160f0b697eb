/*
 * Plays a character voice when a character image is tapped. StartUp picks the front or a helper
 * character from user data according to CharaType and loads its master record. The object is
 * hidden if that record has no usable voice set; otherwise a click listener is added that passes
 * the voice set id to AudioManager.PlayVoice. StartUp must run before taps can do anything.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクターをタップした時にボイスが鳴る
/// </summary>
public class CharaTapAudioControl : MonoBehaviour {
    public CharacterType	CharaType;
	
	private Image m_Image;
	private MasterData.CharacterMaster cm;

	public void StartUp()
	{
		// The image stays hidden until the master data passes IsValid.
		m_Image = GetComponent<Image>();
		m_Image.enabled = false;
		
		SetupMasterData();
		
		if(IsValid() == false)
		{
			gameObject.SetActive(false);
			return;
		}
		
		m_Image.enabled = true;	

		GetComponent<EffectButton>().onClickWhenEffectOver.AddListener(() => {
			OnCharaVoiceDown();
		});
	}

	private void SetupMasterData()
	{
		// 対応するキャラのマスターを取得する
		int id = 0;
		switch(CharaType)
		{
			case CharacterType.FRONT:
				id = StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara;
				break;
			case CharacterType.HELPER1:
				id = StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara;
				break;
			case CharacterType.HELPER2:
				id = StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara;
				break;
		}
		
		// An id of 0 or less leaves cm null, so IsValid fails and StartUp deactivates the object.
		if( id > 0 ) cm = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById( id );
	}

    /// <summary>
    /// キャラクターをダウンしたときのボイス
    /// </summary>
    public void OnCharaVoiceDown()
    {
		if(IsValid() == false) return;
	
        // voice_set_id is used directly as the clip name for PlayVoice.
        AudioManager.PlayVoice(cm.voice_set_id, 1f);
    }
	
	// キャラクターのボイスコントロールが有効か返す（0_0はボイスなし）
	private bool IsValid()
	{
		if(cm == null) return false;
		if(string.IsNullOrEmpty(cm.voice_set_id)) return false;
		if(cm.voice_set_id.Equals("0_0") == true) return false;
		
		return true;
	}
}
