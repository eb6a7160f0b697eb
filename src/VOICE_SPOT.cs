/// <summary>
/// #ファイル名に従う#
/// 切り出したボイスごとに句を記した物です。
/// 置き場所、ファイル名等はVoiceDataクラスを参照してください。
/// </summary>
public enum VOICE_SPOT
{
    // キャラ選択時
    CHARACTER_SELECT = 1,
    // ゲーム開始時
    PUZZLE_START,
    /// <summary>
    /// Numbers continue implicitly from 3 here, up to GACHA_SKILL at 13.
    /// </summary>
    SKILL_MAX,
    SKILL_USE,
    ULTIMA,
    EXCELLENT,
    GREAT,
    OK,
    LOSE,
    // リザルト中、ハイスコア到達時
    HIGH_SCORE,
    EVOLUTION,
    GACHA_NEW,
    GACHA_SKILL,
}
