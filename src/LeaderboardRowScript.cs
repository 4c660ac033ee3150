/*
 * Holds the text and image UI components for one leaderboard row, as public serialized fields.
 */
using UnityEngine;
using UnityEngine.UI;


public class LeaderboardRowScript : MonoBehaviour
{
    public Text positionText, nameText, scoreText;
    public Image photoImage;
}
