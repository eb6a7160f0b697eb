/*
 * Runs the result screen effects. Init attaches the effect and hides every piece.
 * PlayFlyStarEffect moves two stars toward the header's coin and EXP displays, driven by a
 * Countdown that Update ticks. PlayStatusEffect and PlayHighScore reveal images, and
 * PlayStatusEffect may also play a voice line.
 */
using UnityEngine;

public class ResultSceneEffect : MonoBehaviour
{
	public GameObject flyStar01;
	public Vector3 flyStar01_EndPosition;
	public GameObject flyStar02;
	public Vector3 flyStar02_EndPosition;
	public Animator[] StatusImage;
	public Animator HighScoreImage;

	public float flyStar_MoveTime = 1.2f;
	public float flyStar_StartStop = 0.2f;
	public float flyStar_SpeedLerp = 0.5f;

	public float ShowPlayerExpTime = 0.5f;
	public float HeadNumberUpdate_PlayTime = 1.0f;
	public float NumberUpdate_PlayTime = 1.0f;
	public float HighScore_PlayTime = 1.0f;
	public float StatusEffect_PlayTime = 1.0f;

	private Countdown flyStarCD;

	public void Init(Transform parent)
	{
		this.transform.parent = parent;
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;
		this.gameObject.SetActive (true);

		flyStar01.SetActive (false);
		flyStar02.SetActive (false);
		
		foreach(var animator in StatusImage)
			animator.gameObject.SetActive (false);
		
		HighScoreImage.gameObject.SetActive(false);
	}
	
	void Update()
	{
		if (flyStarCD != null) {
			flyStarCD.Update();		
		}
	}
	
	public void PlayFlyStarEffect()
	{
		flyStar01.SetActive (true);
		flyStar02.SetActive (true);
		
		var header = UIManager.GetHeaderMenuWithoutCreate ().GetComponent<RectTransform> ();
		// Needs an active object named "UICamera"; otherwise GameObject.Find returns null and the
		// GetComponent call throws.
		var uicamera = GameObject.Find ("UICamera").GetComponent<Camera> ();
		
		Vector3 _flyStar01_EndPosition = Helper.UGUIPositionToWorldPosition(uicamera, Helper.FindChild(header, "Coin").transform.position);
		Vector3 _flyStar02_EndPosition = Helper.UGUIPositionToWorldPosition(uicamera, Helper.FindChild(header, "EXP").transform.position);

		// The first countdown only waits flyStar_StartStop seconds. Its end callback replaces
		// flyStarCD with the move countdown, which Update ticks until that countdown's end
		// callback clears the field and ticking stops.
		flyStarCD = new Countdown (flyStar_StartStop, () => {
			
			flyStarCD = new Countdown(flyStar_MoveTime, ()=> {
				flyStarCD = null;
			}, ()=> {
				// Each call moves a star by the flyStar_SpeedLerp fraction of its remaining gap;
				// 0.5 halves it each time, so the stars ease in and how close they get depends on
				// how many calls fit in flyStar_MoveTime.
				flyStar01.transform.position = Vector3.Lerp(flyStar01.transform.position, _flyStar01_EndPosition, flyStar_SpeedLerp);
				flyStar02.transform.position = Vector3.Lerp(flyStar02.transform.position, _flyStar02_EndPosition, flyStar_SpeedLerp);
			});
			flyStarCD.Start (true);
		});
		flyStarCD.Start (true);
	}

	public void PlayStatusEffect(int status, bool useVoice)
	{
		// An out-of-range status shows no image but still picks a voice; unlisted statuses fall
		// back to the excellent voice.
		if (0 <= status && status < StatusImage.Length)
			StatusImage[status].gameObject.SetActive (true);

		VOICE_SPOT spot;
		switch ((GAME_STATUS)status) {
			case GAME_STATUS.BAD:
				spot = VOICE_SPOT.LOSE;
				break;
			case GAME_STATUS.GOOD:
				spot = VOICE_SPOT.OK;
				break;
			case GAME_STATUS.GREAT:
				spot = VOICE_SPOT.GREAT;
				break;
			case GAME_STATUS.EXCELLENT:
			default:
				spot = VOICE_SPOT.EXCELLENT;
				break;
		}

		if (!useVoice) {
			return;
		}
		GlobalVFXParam vfx= StaticMonoBehaviour<UserDataManager>.instance.Proxy.FrontVFXParam;
		vfx.Spot = spot;
		AudioManager.PlayVoice(AudioConstants.GlobalVFX(vfx), 1f);
	}
	
	public void PlayHighScore()
	{
		HighScoreImage.gameObject.SetActive( true );
	}
}
