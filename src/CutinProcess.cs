using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カットインアニメ管理クラス
/// </summary>
public class CutinProcess : MonoBehaviour
{
    public enum CUTIN
    {
        /// <summary>
        /// シャッフルカットイン
        /// </summary>
        SHUFFLE,
        /// <summary>
        /// 時間切れカットイン
        /// </summary>
        TIMEUP,
        /// <summary>
        /// スキルカットイン
        /// </summary>
        MOB,
        MOB_ULTIMA,
        /// <summary>
        /// 負けカットイン
        /// </summary>
        BAD,
        /// <summary>
        /// 良いカットイン
        /// </summary>
        GOOD,
        /// <summary>
        /// すごいカットイン
        /// </summary>
        GREAT,
        /// <summary>
        /// 素晴らしいカットイン
        /// </summary>
        EXCELLENT,
        /// <summary>
        /// 勝利カットイン
        /// </summary>
        SUCCESS
    }
    /// <summary>
    /// カットインオブジェクト
    /// </summary>
    [Serializable]
    public struct CutinObject
    {
        public CUTIN cutin;
        public GameObject gameObject;
        public float duration;
    }

   	/// <summary>
   	/// Each CUTIN may appear only once here, because Dictionary.Add throws on a duplicate key.
   	/// </summary>
   	public CutinObject[] CutinObjects;
    /// <summary>
    /// カットインアニメオブジェクトディクショナリー
    /// </summary>
    private Dictionary<CUTIN, GameObject> m_Cutins;
	/// <summary>
	/// カットインの再生時間を入れたディクショナリー
	/// </summary>
	private Dictionary<CUTIN, float> m_CutinElapsedTime;
    /// <summary>
    /// 再生中のカットイン
    /// </summary>
    private GameObject m_PlayedCutin;
    /// <summary>
    /// 最後に再生したカットイン
    /// </summary>
    private CUTIN m_LastCutin;
    /// <summary>
    /// コールバック
    /// </summary>
    private Action m_Callback;
    /// <summary>
    /// スキルカットイン
    /// </summary>
	private CutinObject[] m_SkillCutins;
    /// <summary>
    /// 終了後も非表示にしないカットイン
    /// </summary>
	[SerializeField]
    private List<CUTIN> m_NoHideCutins;

	public GameObject m_CutinParent;

    private void Awake()
    {
        m_CutinElapsedTime = new Dictionary<CUTIN, float>();
        m_Cutins = new Dictionary<CUTIN, GameObject>();
        foreach (CutinObject obj in CutinObjects)
        {
            // The duration is the time in seconds before StopCutin runs for that cutin.
            m_CutinElapsedTime[obj.cutin] = obj.duration;
            m_Cutins.Add(obj.cutin, obj.gameObject);
        }
    }

	private IEnumerator Start()
	{
        // Polls once a second until the players exist, then builds the skill cutins once.
        while(AvatarManager.instance.Players == null) {
            yield return new WaitForSeconds(1.0f);
        }

        SetupSkillCutins();
	}

	private void SetupSkillCutins()
	{
        var charaId = UserDataManager.instance.Proxy.PuzzleCharacter.front.id;
	    var num = AvatarManager.instance.Players.Count;
	    // One slot per player, in AvatarPosition order. A slot keeps a null gameObject until its
	    // asynchronous load callback fills it.
	    m_SkillCutins = new CutinObject[num];

        for (int i = 0; i < num; i++)
        {
            // This uses the same position-to-character mapping as PlayerModel.
            switch ((AvatarPosition)i)
            {
                case AvatarPosition.TOP:
                    charaId = UserDataManager.instance.Proxy.PuzzleCharacter.top.id;
                    break;
                case AvatarPosition.BOTTOM:
                    charaId = UserDataManager.instance.Proxy.PuzzleCharacter.bottom.id;
                    break;
                case AvatarPosition.FRONT:
                default:
                    charaId = UserDataManager.instance.Proxy.PuzzleCharacter.front.id;
                    break;
            }
            AddSkillCutin(i, charaId);
        }
	}

	private void AddSkillCutin(int index,int charaId)
	{
		var frontChara = MasterDataManager.instance.GetCharaById(charaId);
	    // Without chara master data the slot stays empty. Play(MOB) then calls the callback at
	    // once and returns 0.
	    if (frontChara != null)
	    {
		    ResourceManager.instance.LoadSkillCutin(frontChara.control_id, frontChara.rarity, 0, skillCutinObject =>
		    {
			    // Set it as the cutin parent's child and normalize it
		        UIUtil.AddChild(m_CutinParent, skillCutinObject);
                UIUtil.Normalize(skillCutinObject);

                // Copy from CutinObjects[MOB]
			    int rarity = frontChara.rarity;

			    CutinObject cutin = new CutinObject();
			    cutin.cutin = CUTIN.MOB;
			    cutin.gameObject = skillCutinObject;
			    // Based on the MOB entry's duration, so CutinObjects must contain MOB. For
			    // example, rarity 2 turns 1.5 into 3.0.
			    cutin.duration = GetSkillTimeByRarity(rarity,m_CutinElapsedTime[CUTIN.MOB]);

			    // Hidden until Play shows it.
			    skillCutinObject.SetActive(false);

			    m_SkillCutins[index] = cutin;
		    });
	    }
	}

	private float GetSkillTimeByRarity(int rarity,float time)
	{
		if(rarity == 2)
		{
			time *= 2;
		}
		return time;
	}

    /// <summary>
    /// カットイン再生処理
    /// </summary>
    /// <param name="cutin">カットインの種類</param>
    /// <param name="cb">コールバック</param>
    /// <returns></returns>
	public float Play(CUTIN cutin, Action cb = null)
    {
        float elapsedTime = 0f;

		if(cutin == CUTIN.MOB)
		{
			// This needs Start to have built m_SkillCutins, and CurrentPlayer must be below the
			// player count.
			int index = AvatarManager.instance.CurrentPlayer;
			if(m_SkillCutins[index].gameObject == null)
			{
				if(cb != null)
				{
					cb();
				}
				return 0;
			}
			// A cutin still showing ends here, so its pending stop cannot end this one.
			if (m_PlayedCutin != null)
			{
				CancelInvoke("StopCutin");
				StopCutin();
			}
			m_PlayedCutin = m_SkillCutins[index].gameObject;
			elapsedTime = m_SkillCutins[index].duration;
		}
		else
		{
			// A CUTIN missing from CutinObjects throws here. A listed entry with no object calls
			// the callback at once and returns 0.
			if (m_Cutins[cutin] == null)
			{
				if(cb != null)
				{
					cb();
				}
				return 0;
			}
	        // A cutin still showing ends here, so its pending stop cannot end this one.
	        if (m_PlayedCutin != null)
	        {
	            CancelInvoke("StopCutin");
	            StopCutin();
	        }
	        m_PlayedCutin = m_Cutins[cutin];
	        elapsedTime = m_CutinElapsedTime[cutin];
		}
		
        // Only one cutin is tracked; an earlier one was stopped above, with its callback.
        m_LastCutin = cutin;
        m_Callback = cb;
        m_PlayedCutin.SetActive(true);
        PlayJingleByCutin(cutin);
        // The same duration is returned, so callers can wait for the cutin to end.
        Invoke("StopCutin", elapsedTime);

        return elapsedTime;
    }

    /// <summary>
    /// カットインを停止する
    /// </summary>
    /// <param name="cutin">カットインの種類</param>
    public void Stop(CUTIN cutin)
    {
        // This only looks in m_Cutins, so it never reaches skill cutins. It also leaves the
        // pending StopCutin and its callback in place.
        var obj = m_Cutins[cutin];
        if (obj == null)
        {
            return;
        }
        obj.SetActive(false);
    }
    /// <summary>
    /// カットイン再生と同時にジングルを再生する
    /// </summary>
    /// <param name="cutin">カットインの種類</param>
    private void PlayJingleByCutin(CUTIN cutin)
    {
        // Only result cutins play a jingle. The others are silent.
        switch (cutin)
        {
            case CUTIN.BAD:
                AudioManager.PlayEffect(AudioConstants.SE(SE.LOSE_JG));
                break;
            case CUTIN.GOOD:
                AudioManager.PlayEffect(AudioConstants.SE(SE.GOOD_JG));
                break;
            case CUTIN.GREAT:
                AudioManager.PlayEffect(AudioConstants.SE(SE.GREAT_JG));
                break;
            case CUTIN.EXCELLENT:
                AudioManager.PlayEffect(AudioConstants.SE(SE.EXCELLENT_JG));
                break;
        }
    }
    /// <summary>
    /// カットインを停止する
    /// </summary>
    private void StopCutin()
    {

        // A pending StopCutin that finds nothing playing does nothing, and its callback is not
        // called.
        if (m_PlayedCutin == null) {
            return;
        }

        if (IsHideable(m_LastCutin))
        {
            m_PlayedCutin.SetActive(false);
        }

        // Cleared before the callback, so a Play started from inside the callback is not wiped.
        m_PlayedCutin = null;
        if (m_Callback != null)
        {
            m_Callback();
        }
    }

    /// <summary>
    /// カットインを隠せるかどうか
    /// </summary>
    /// <param name="cutin">カットインの種類</param>
    /// <returns>隠せるかどうか</returns>
    private bool IsHideable(CUTIN cutin)
    {
        // With no list set nothing is hidden after playing. Listed cutins stay shown.
        if (m_NoHideCutins == null) return false;
        return !m_NoHideCutins.Contains(cutin);
    }
}
