/*
 * Lists an enemy's intimidation skills together with the rule text for one intimidation type, and
 * records whether the player accepted. BeforeInit hides every rule text. Init reads EnemyList and
 * Type from the data and calls SetupUI. SetupUI shows the one rule whose array index equals the
 * type value and builds a skill name label for each enemy skill. OnOK sets OnIntimidation to true
 * in the shared data before hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupIntimidation : UIPopup 
{
	[SerializeField] Text[] m_IntimidationRules = null;
	[SerializeField]GameObject m_SkillNameLabelPrefab = null;
	[SerializeField]Transform m_Content = null;

	ApiData.EnemyList m_EnemyList;
	List<int> charaSkillIds;
	IntimidationType m_Type;

	protected override void BeforeInit()
	{
		base.BeforeInit();
		foreach (Text text in m_IntimidationRules) {
			text.gameObject.SetActive (false);
		}
	}

	public override void Init (Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init (_Data, _CallBackOnDone);
		// Defaults to false so a close without OnOK tells the caller no intimidation was accepted.
		if (m_Data != null) m_Data ["OnIntimidation"] = false;

		if (m_Data != null && m_Data.ContainsKey ("EnemyList")) {
			m_EnemyList = (ApiData.EnemyList)m_Data ["EnemyList"];
		} else {
			// Hide does not return here, so return after it; SetupUI needs m_EnemyList and m_Type.
			this.Hide ();
			return;
		}
		if (m_Data != null && m_Data.ContainsKey ("Type")) {
			m_Type = (IntimidationType)((int)m_Data ["Type"]);
		} else {
			this.Hide ();
			return;
		}
		this.SetupUI ();
	}

	public void OnOK()
	{
		m_Data["OnIntimidation"] = true;
		this.Hide ();
	}

	void SetupUI()
	{
		// The rule text is a format string; only CHARGE_UP fills {0}, other types insert an
		// empty string.
		m_IntimidationRules [(int)m_Type].text = string.Format(
			m_IntimidationRules [(int)m_Type].text, this.IntimidationValue()
		);
		m_IntimidationRules [(int)m_Type].gameObject.SetActive (true);

		charaSkillIds = new List<int> ();
		// These are the skill ids of the front, bottom and top characters; an empty slot adds 0.
		charaSkillIds.Add (this.GetSkillId(StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontChara));
		charaSkillIds.Add (this.GetSkillId(StaticMonoBehaviour<UserDataManager>.instance.Proxy.BottomChara));
		charaSkillIds.Add (this.GetSkillId(StaticMonoBehaviour<UserDataManager>.instance.Proxy.TopChara));
		List<int> enemySkillIds;
		if (m_Type == IntimidationType.CHARGE_UP) {
			enemySkillIds = m_EnemyList.chargeup_list;
		} else {
			enemySkillIds = m_EnemyList.timeloss_list;
		}

		// Union keeps the order in which ids are first seen, so enemy skills the player also has
		// come first. Enemy skills [5, 7, 9] and character skills [9, 0, 3] give [9, 5, 7].
		List<int> intersectIds = System.Linq.Enumerable.ToList (System.Linq.Enumerable.Intersect (enemySkillIds, charaSkillIds));
		if (intersectIds.Count > 0) {
			List<int> moveToFirstIds = System.Linq.Enumerable.ToList (
				System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Union (intersectIds, enemySkillIds))
			);
			this.LoadSkillNamesBySkillIdList(moveToFirstIds);
		} else {
			this.LoadSkillNamesBySkillIdList(enemySkillIds);
		}

		intersectIds.Clear ();
		intersectIds = null;

		// LoadSkillNamesBySkillIdList needs charaSkillIds for the red outline, so the list is
		// cleared only after the labels above are loaded.
		charaSkillIds.Clear ();
		charaSkillIds = null;
	}

	string IntimidationValue()
	{
		string value = string.Empty;
		switch (m_Type) {
		case IntimidationType.CHARGE_UP:
			value = m_EnemyList.chargeup_value.ToString();
			break;
		}
		return value;
	}

	/// <summary>
	/// Loads the skill names by skill identifier list.
	/// </summary>
	/// <param name="ids">Identifiers.</param>
	void LoadSkillNamesBySkillIdList(List<int> ids)
	{
		// A null skill list adds no labels.
		if (ids == null) {
			return;
		}
		foreach (int id in ids) { 
			GameObject skillLabel = ResourceManager.ClonePrefabAsChild (m_SkillNameLabelPrefab, m_Content);
			skillLabel.GetComponent<Text> ().text = StaticMonoBehaviour<MasterDataManager>.instance.GetSkillById(id).name;
			// Skills that the player's characters also have get a red outline.
			if (charaSkillIds.Contains(id)) {
				skillLabel.GetComponent<Outline> ().effectColor = Color.red;
			}
			skillLabel.SetActive (true);
		}
	}

	int GetSkillId(int charaMasterId)
	{
		// An id of zero or below means no character and skips the master data lookup.
		if (charaMasterId <= 0) {
			return 0;
		}
		MasterData.CharacterMaster charaMaster = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById (charaMasterId);
		return charaMaster.skill_id;
	}
}
