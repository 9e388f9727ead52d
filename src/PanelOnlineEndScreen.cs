/*
 * Shows the match outcome from OnlineGameController's static flags: trophy and winner text for me
 * on a win, for the enemy on a loss in a started match, and the draw text on a draw. Initialize
 * hides everything first, later switches the main panel animator off in favour of the winner's own
 * animators, and plays a glow sound.
 */
using UnityEngine;

public class PanelOnlineEndScreen : MonoBehaviour
{
    public OnlineGameController onlineGameController;

    public GameObject playerWinnerText_Me;
    public GameObject playerWinnerText_Enemy;
    public GameObject playerTrophy_Me;
    public GameObject playerTrophy_Enemy;
    public GameObject textDraw;
    public Animator mainPanelAnimator;

    public void Initialize()
    {
        playerTrophy_Me.SetActive(false);
        playerTrophy_Enemy.SetActive(false);
        playerWinnerText_Me.SetActive(false);
        playerWinnerText_Enemy.SetActive(false);
        textDraw.SetActive(false);

        if(OnlineGameController.imWinner)
        {
            playerTrophy_Me.SetActive(true);
            playerWinnerText_Me.SetActive(true);
        }
        else if(!OnlineGameController.imWinner && !OnlineGameController.isDraw && OnlineGameController.matchStarted)
        {
            playerTrophy_Enemy.SetActive(true);
            playerWinnerText_Enemy.SetActive(true);
        }

        if(OnlineGameController.isDraw)
        {
            textDraw.SetActive(true);
        }

        // The winner animators start at 4.5 seconds, half a second before the glow sound at 5
        // seconds.
        Invoke("PlaySoundGlow", 5.0f);
        Invoke("AddAnimatorsOnWin", 4.5f);
    }

    void AddAnimatorsOnWin()
    {
        mainPanelAnimator.enabled = false;

        if(OnlineGameController.imWinner)
        {
            playerTrophy_Me.GetComponent<Animator>().enabled = true;
            playerWinnerText_Me.GetComponent<Animator>().enabled = true;
        }
        else if (!OnlineGameController.imWinner && !OnlineGameController.isDraw)
        {
            playerTrophy_Enemy.GetComponent<Animator>().enabled = true;
            playerWinnerText_Enemy.GetComponent<Animator>().enabled = true;
        }
    }

    void PlaySoundGlow()
    {
        AudioManager.PlaySound("Buttons/Button_sound_3");
    }
}
