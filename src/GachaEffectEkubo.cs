/*
 * Moves the player to the gacha result scene when its tap method runs.
 */
using UnityEngine;
public class GachaEffectEkubo : MonoBehaviour
{
	[SerializeField]
	private GameObject tapButton;
	[SerializeField]
	private GameObject tapObject;

	public void TapButtonActivation()
	{
		SceneDirector.instance.NextScene(Scenes.GACHA_RESULT, null);
	}
}
