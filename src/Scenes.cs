/// <summary>
/// Members take implicit values 0 to 14 in declared order, so inserting one renumbers every later
/// scene.
/// </summary>
public enum Scenes
{
	SPLASH,
	START,
	MAIN,
	PUZZLEGAME,
	RESULT,
	GACHA,
	GACHA_EFFECT,
	GACHA_RESULT,
	PRESENTBOXLIST,
	MISSIONLIST,
	EVENT,
	RANKING,
	PARTYSELECT,
	FRIEND,
	TRAINING
}
