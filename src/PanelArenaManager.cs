/*
 * Runs the arena selection screen. On Start it registers itself as the shared instance, hides the
 * no-gems panel and shows the trophy and gem counts. It then restores the scroll position that
 * SetLastScrollValue saved when an arena was last picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelArenaManager : MonoBehaviour 
{
    public GameObject panelNoGems;

    public static PanelArenaManager _main;
    public ScrollRect scrollGrid;
    public ScrollRectSnap scrollRectSnap;
    public Text textTrophies;
    public static int numArenas = 9;
    public Text textGems;
    /// <summary>
    /// Static, so it survives this component being destroyed and recreated. It defaults to (0,0)
    /// until an arena is chosen.
    /// </summary>
    public static Vector2 lastArenaPlayed;

    void Start()
    {
        _main = this;
        ClosePanelNoGems();
        RefreshGemsCount();
        // The position is applied before the snap component initializes, so the snap starts from
        // the restored spot.
        scrollGrid.normalizedPosition = lastArenaPlayed;
        scrollRectSnap.Initialize();
        scrollRectSnap.DragEnd();
    }

    public void RefreshGemsCount()
    {
        if(UserManager.user != null)
        {
            textTrophies.text = Utils.GetIntFormated(UserManager.GetUserTrophies());
            textGems.text = Utils.GetIntFormated(UserManager.user.currency_hard);
        }
    }

    public static void SetLastScrollValue()
    {
        // Needs Start to have run so that _main is set.
        lastArenaPlayed = _main.scrollGrid.normalizedPosition;
    }

    public void OpenPanelNoGems()
    {
        panelNoGems.SetActive(true);
    }

    public void ClosePanelNoGems()
    {
        panelNoGems.SetActive(false);
    }
}
