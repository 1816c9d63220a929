/*
 * Holds the ball image and three text fields of one leaderboard row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardSlotData : MonoBehaviour
{
    public Image ball;
    public Text username;
    public Text score;
    public Text rank;
}
