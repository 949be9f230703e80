/*
 * Shows the local player's tournament result on a canvas group that starts hidden. The static Show
 * goes through the instance set in Awake, so Awake must run first. It takes the winner from the
 * first leaderboard entry and the reward from user data. It then either announces a win and grants
 * the reward once, or shows the player's place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentEndScreen : MonoBehaviour
{
    //singleton
    public static TournamentEndScreen instance;

    private CanvasGroup canvasGroup;

    public TMP_Text WonStatusTxt;
    public TMP_Text coinsEarnedTxt;

    /// <summary>
    /// This guard makes repeated Show calls grant the reward only once for each component.
    /// </summary>
    bool tourneyRewarded;

    void Awake()
    {
        instance = this;

        canvasGroup = GetComponent<CanvasGroup>();
        hide();
    }

    public static void Show()
    {
        instance.show();
    }

    void show()
    {
        toggleCanvasGroup(true);
        // This expects at least one leaderboard entry.
        string firstPlacePlayer = Leaderboard.list[0].username;
        string tourneyReward = UserDataManager.instance.tournamentData["reward"];


        //if local player won
        if (firstPlacePlayer == PlayerNetwork.localPlayer.username)
        {
            WonStatusTxt.text = "#YOU WON!";
            coinsEarnedTxt.text = "You earned <color=green>" + tourneyReward + "</color> VC";
            coinsEarnedTxt.color = Color.yellow;

            if (!tourneyRewarded)
            {
                UserDataManager.instance.RewardTourneyWinner();
                tourneyRewarded = true;
            }

        }
        //no, loop through and find placement
        else
        {
            // Places are matched by username and counted from one: a match at i = 2 shows "You
            // Placed #3". If no entry matches, both texts keep whatever they held before.
            for (int i = 0; i < Leaderboard.list.Length; i++)
            {
                if (Leaderboard.list[i].username == PlayerNetwork.localPlayer.username)
                {
                    WonStatusTxt.text = string.Format("You Placed #{0}", i + 1);
                    coinsEarnedTxt.text = firstPlacePlayer + " earned " + tourneyReward + " VC";
                    coinsEarnedTxt.color = Color.red;
                    break;
                }
            }
        }
    }

    void hide()
    {
        toggleCanvasGroup(false);
    }

    void toggleCanvasGroup(bool val)
    {
        // At alpha 0 with raycasts blocked off, the screen is invisible and takes no clicks, while
        // the object stays active so instance still works.
        canvasGroup.alpha = val ? 1 : 0;
        canvasGroup.blocksRaycasts = val;
    }
}
