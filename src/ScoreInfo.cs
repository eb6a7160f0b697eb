/// <summary>
/// Maps a MATCH_TYPE to fixed points from SCORE_POINT. Values 0 to 5 index the table directly,
/// while BOMB (100) and COMBO (101) are redirected to slots 6 and 7 so the table stays eight
/// entries long. For example, FOUR returns 120, BOMB 60, COMBO 100 and NONE 0.
/// </summary>
public class ScoreInfo
{
    public enum MATCH_TYPE
    {
        NONE        = 0,
        BONUS_ONE   = 1,
        BONUS_TWO   = 2,
        THREE       = 3,
        FOUR        = 4,
        FIVE        = 5,

        // 爆弾消し.
        BOMB        = 100,
        // 連鎖時.
        COMBO       = 101
    }

    const int BOMB_POINT_INDEX = 6;
    const int COMBO_POINT_INDEX = 7;

    static int[] SCORE_POINT = new int[8]
    {
        0,
        100, // ボーナスワンライン
        200, // ボーナスツーライン
         60, // 3ライン
        120, // 4ライン
        200, // 5ライン
         60, // 爆弾消し
        100  // 連鎖
    };
       
    /// <summary>
    /// ライン消し時の+スコアを取得する.
    /// </summary>
    /// <returns>得点.</returns>
    /// <param name="type">MATCH_TYPEの値.</param>
    public static int GetScoreByType(MATCH_TYPE type)
    {
        int score = 0;

        switch (type)
        {
            case MATCH_TYPE.BOMB:
            {
                score = SCORE_POINT[BOMB_POINT_INDEX];
            } break;
            case MATCH_TYPE.COMBO:
            {
                score = SCORE_POINT[COMBO_POINT_INDEX];
            } break;
            default:
            {
                score = SCORE_POINT[(int)type];
            } break;
        }

        return score;
    }
}
