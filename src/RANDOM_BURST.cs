/// <summary>
/// スキル系統 1 (ランダム破壊) の種類. Each name in PascalCase is the skill's class.
/// </summary>
public enum RANDOM_BURST
{
	NONE = 0,
	AREA_L_BURST = 1,
	AREA_M_BURST = 2,
	AREA_S_BURST = 3,
	HLINE_BURST = 4,
	VLINE_BURST = 5,
	CROSS_BURST = 6,
	XCROSS_BURST = 7,
	DCROSS_BURST = 8,
	FOUR_BURST = 9,
	COLOR_BURST = 10
}
