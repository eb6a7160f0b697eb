/// <summary>
/// Ranking kinds from one: TOTAL_POINT 1, HIGH_SCORE 2, TOTAL_SCORE 3.
/// </summary>
public enum TYPE_EVENT_RANKING {
    TOTAL_POINT = 1,
    HIGH_SCORE,
    TOTAL_SCORE
}
