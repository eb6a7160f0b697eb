/*
 * Shows the popup for a character that has reached its maximum level. Setup picks the front, top
 * or bottom puzzle character by CharacterType and places its pre-evolution avatar. It then fills
 * the level, name, bonus value and attribute icon, plays the evolution sound, and registers a
 * timer update that adds the evolved avatar once the after-spawn point is active. OnTAP hides the
 * popup and fires the completion callback that was handed to Setup. Every avatar loaded here is
 * kept in m_Avatars so that OnDestroy can destroy it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// 神獣進化handler
/// </summary>
public class EvolutionHandler : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_BeforeSpawnPoint;	//・キャラ更新前のアバター表示位置
	
	[SerializeField]
	private GameObject m_AfterSpawnPoint;	//・キャラ更新後のアバター表示位置
	
	[SerializeField]
	private Text m_LvNumberLabel;			//・更新前キャラLv数値ラベル
	
	[SerializeField]
	private Text m_CharacterName;			//・キャラ名ラベル

	[SerializeField]
	private List<Sprite> m_PieceSprites;	//・要素アイコン

	[SerializeField]
	private Image m_AttributeIcon;			//・キャラ要素アイコン

	[SerializeField]
	private NumberManager m_AttributeEffectLabel;	//・成長補正値

	private System.Action m_Callback;		//・進化完了時に呼ばれるコールバック
	
	/// <summary>
	/// Holds each avatar Setup loads, both before and after evolution, so OnDestroy can destroy
	/// them; entries already destroyed elsewhere are skipped by the null check there.
	/// </summary>
	private List<GameObject> m_Avatars = new List<GameObject>();
	public void Setup(CharacterType type, System.Action cb)
	{
		Debug.Log("--------------------------------------------------" + " EvolutionHandler.Setup(type : " + type + ")");
		// Both labels are reset to format templates on every call because the string.Format calls
		// further down overwrite them; without this, a second Setup would find no placeholder left
		// to fill.
		m_LvNumberLabel.text = "LV.{0}";			//・初期化
		m_CharacterName.text = "{0}が、\n最大レベルまで成長しました！";	//・初期化
		m_Callback = cb;

		ApiData.Front frontChara; 

		// HELPER1 maps to the bottom slot, HELPER2 to the top slot, and any other type to the
		// front character.
		if (type == CharacterType.HELPER1) {
			frontChara = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom;
		} else if (type == CharacterType.HELPER2) {
			frontChara = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top;
		} else {
			frontChara = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.front;
		}

		MasterData.CharacterMaster charaData = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (frontChara.id);

		//・進化前 (IsEvolution : false)
	
		GameObject avatar = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId(frontChara.id, AvatarType.PLAYER, false, AVATAR_SIZE.LARGE, true);
		m_Avatars.Add(avatar);
		//・子オブジェクトが既に存在している場合、先に削除
		if (gameObject.transform.FindChild("Character_before/CommonAvatar(Clone)") != null 
			&& gameObject.transform.FindChild("Character_before/CommonAvatar(Clone)")) {
			GameObject.Destroy(gameObject.transform.FindChild("Character_before/CommonAvatar(Clone)").gameObject);
		}

		//・ガチャリザルト表示位置にキャラ配置
		UIUtil.AddChild(m_BeforeSpawnPoint, avatar);
		
		m_LvNumberLabel.text = string.Format (m_LvNumberLabel.text, frontChara.lv);
		m_CharacterName.text = string.Format (m_CharacterName.text, charaData.name);
		// score_bonus is scaled by 0.001 per level and truncated by the int cast: level 40 with
		// score_bonus 250 gives 40 × 0.25 = 10.
		m_AttributeEffectLabel.Value = (int)(frontChara.lv * (charaData.score_bonus * 0.001f));
		// Guards the sprite index, so an attribution past the end of the list leaves the icon
		// unchanged.
		if (m_PieceSprites != null && charaData.attribution < m_PieceSprites.Count) {
			m_AttributeIcon.sprite = m_PieceSprites [charaData.attribution];
		}

		AudioManager.PlayEffect (AudioConstants.SE (SE.EVOLUTION), 1.0f, 128);


		//・進化後 (IsEvolution : ture)
		if (gameObject.transform.FindChild("Character_after/CommonAvatar(Clone)") != null 
			&& gameObject.transform.FindChild("Character_after/CommonAvatar(Clone)")) {
			GameObject.Destroy(gameObject.transform.FindChild("Character_after/CommonAvatar(Clone)").gameObject);
		}

		// frontChara is captured by the lambda. The evolved avatar (true flag) is loaded only when
		// m_AfterSpawnPoint is active, and the lambda returns true once it has added it and false
		// while the point is still inactive.
		StaticMonoBehaviour<AutoTimer>.instance.AddUpdate(() => {
			

			if(m_AfterSpawnPoint.activeSelf == true){
				GameObject avatar2 = StaticMonoBehaviour<CommonAvatarLoader>.instance.LoadByMasterId(frontChara.id, AvatarType.PLAYER, true, AVATAR_SIZE.LARGE, true);
				m_Avatars.Add(avatar2);
				UIUtil.AddChild(m_AfterSpawnPoint, avatar2);
				return true;
			}
			return false;
		});
	}

	/// <summary>
	/// ポップアップメッセージのタップイベント
	/// ・完了報告
	/// </summary>
	public void OnTAP()
	{
		//・自身を非表示
		gameObject.SetActive(false);
		
		//・完了報告
		if (m_Callback != null) {
			m_Callback();
		}
		// Cleared after the call, so a repeated tap cannot report completion twice.
		m_Callback = null;
	}

	private void OnDestroy()
	{
		foreach (var item in m_Avatars) {
			if (item != null) {
				// Passing true as the second argument also allows asset objects to be destroyed.
				DestroyImmediate(item, true);
			}
		}
		m_Avatars.Clear();
		m_Avatars = null;
	}
}
