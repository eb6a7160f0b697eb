/*
 * Drives the gacha effect: setEkubo and setEkuboSR show or hide one object from each serialized
 * array by index, and playSEGacha plays a set of sounds chosen by an integer.
 */
using UnityEngine;

public class GachaEffectManager : MonoBehaviour {
	[SerializeField] private GameObject[] Ekubo;
	[SerializeField] private GameObject[] EkuboSR;
	public bool m_OnCutin;

    private enum GACHA_SE
    {
        CUTIN = 0,
        BRAKE = 1,
        RISE  = 2,
    }

	public void setEkubo(int i,bool flag){
		Ekubo[i].SetActive(flag);
	}

	public void setEkuboSR(int i,bool flag){
		EkuboSR[i].SetActive(flag);
	}

	/// <summary>
	/// Index 0 plays the cut-in sound only while m_OnCutin is true, 1 plays both brake sounds
	/// together, and 2 plays all three rise sounds together; any other index plays nothing.
	/// GACHA_SE's values match these cases.
	/// </summary>
	public void playSEGacha(int index)
    {
	    if(index == 0) {
        	Debug.Log ("*** se play TIMEOUT_SE --- m_OnCutin : " + m_OnCutin);
        	if(m_OnCutin){
        		AudioManager.PlayEffect (AudioConstants.SE (SE.GACHA_EFFECT_CUTIN), 1f);
        	}
        }else if(index == 1){
            Debug.Log("*** se play GACHA_EFFECT_BRAKE_CEILING1 and 2");
            AudioManager.PlayEffect (AudioConstants.SE (SE.GACHA_EFFECT_BRAKE_CEILING1), 1f);
			AudioManager.PlayEffect (AudioConstants.SE (SE.GACHA_EFFECT_BRAKE_CEILING2), 1f);
        }else if(index == 2){
            Debug.Log("*** se play GACHA_EFFECT_RISE1 and 2 and 3");
            AudioManager.PlayEffect (AudioConstants.SE (SE.GACHA_EFFECT_RISE1), 1f);
            AudioManager.PlayEffect (AudioConstants.SE (SE.GACHA_EFFECT_RISE2), 1f);
            AudioManager.PlayEffect (AudioConstants.SE (SE.GACHA_EFFECT_RISE3), 1f);
	    }
	}
}
