/*
 * Same as the high score ranking request: Pack sends the inherited offset and limit.
 */
using UnityEngine;

public class FriendListRequestParam : RankingHighscoreRequestParam
{
}
