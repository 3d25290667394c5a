/*
 * Runs the dashboard scene by keeping a back stack of menu sections, animating the moves between
 * them, and reacting to events from level items, the matching screen, the direct-match overlay and
 * the network. Awake clears the static match selection and subscribes six handlers to static
 * events, and OnDestroy removes the same six, so none of them fires on this object after the scene
 * is gone. All navigation goes through shiftToNewSection into show, which decides whether a move
 * goes forward or back. The scene is left either for a board scene, after a screenshot is taken,
 * or for the router scene on disconnect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using BestHTTP;
using TMPro;

public class DashboardMainController : MonoBehaviour
{
    public GameObject OverlayArea;
    public GameObject TransitionCover;
    public GameObject Dashboard;
    public GameObject LevelSelect;
    public GameObject Matching;
    public GameObject Shop;
    public GameObject Free;
    public GameObject Settings;
    public GameObject Friends;
    public GameObject BestPlayers;
    /// <summary>
    /// Back stack of shown sections: the last entry is the visible one, and a section appears in it
    /// at most once because show cuts the stack back whenever it revisits one.
    /// </summary>
    private List<GameObject> activeSections;

    /// <summary>
    /// Static, so the chosen level and opponent outlive the scene load into a board scene; reset
    /// clears both on each dashboard load.
    /// </summary>
    public static string selectedLevel = null;
    public static Opponent opponent = null;
    /// <summary>
    /// Filled by takeScreenShotAndShift just before a board scene loads; being static, it is still
    /// held after that load.
    /// </summary>
    public static Texture2D screenshot;
    public static Texture2D screenshot2;
    public static Texture2D screenshotToShare;

    /// <summary>
    /// Set in Awake from OverlayArea; static, so it points at this scene's overlay only while this
    /// dashboard is alive.
    /// </summary>
    public static OverlayAreaController oac = null;

    void Awake()
    {
        // Runs before the event subscriptions, so no handler can see the previous match's level or
        // direct-match flags.
        reset();
        activeSections = new List<GameObject>();
        oac = OverlayArea.GetComponent<OverlayAreaController>();

        Game.opponent = null;

        LevelItemManager.onAddCoin += onAddCoin;
        LevelItemManager.onLevelSelected += onLevelSelected;
        MatchingController.onShiftToGame += onShiftToGame;
        OverlayDMRequestController.onDMRequestAccepted += onDMRequestAccepted;
        NetworkManager.onDisconnect += onDisconnect;
        NetworkManager.onServer += onServer;
    }

    private void onDisconnect()
    {
        sleep();
    }

    public void onServer(string type)
    {
        if(type=="dmRequest")
        {
            // The overlay is opened only when request data has arrived; otherwise the message is
            // ignored, and any type not listed here is ignored as well.
            if (Game.dmrequestData != null)
            {
                oac.openDMRequest();
                // Returns to the dashboard section so the request overlay is shown over it.
                shiftToNewSection("Dashboard");
            }
        }
        else if(type=="videoRewardAmountOver")
        {
            SA.Analytics.Google.Manager.Client.SendEventHit("bonus", "limit", "Video", -1, false);

            oac.openMessage(Localization.get("videoRewardOverTitle"), Localization.get("videoRewardOverContent"), false);
        }
        else if(type=="videoRewardAmountRevealed")
        {
            SA.Analytics.Google.Manager.Client.SendEventHit("bonus", "revealed", "Video", (int)GameSettings.pack["bonusVideoReward"].n, false);

            oac.openCoinEarned((int)GameSettings.pack["bonusVideoReward"].n, Localization.get("coin_earned_bottom_videoReward"));
        }
        else if (type == "coinsBought")
        {
            SA.Analytics.Google.Manager.Client.SendEventHit("coins", "bought", User.facebook_id, User.coinsBoughtAmount, false);
            SA.Analytics.Google.Manager.Client.SendTransactionHit(User.facebook_id, User.first_name, string.Empty, User.coinsBoughtAmount, 0, 0);

            oac.openCoinEarned(User.coinsBoughtAmount, Localization.get("coin_earned_bottom_buy"));
        }
    }

    public void onDMRequestAccepted()
    {
        shiftToNewSection("Matching");
    }


    private void onShiftToGame()
    {
        StartCoroutine(takeScreenShotAndShift());
    }

    IEnumerator takeScreenShotAndShift()
    {
        // ReadPixels reads the rendered frame, so the capture waits until rendering of the current
        // frame has finished; Apply then uploads the pixels to the texture.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshot.Apply();
        shiftToGamingSceneNow();
    }

    private void shiftToGamingSceneNow()
    {
        // Only "n" selects the first board scene; any other stored value, null included, selects
        // the second. Each choice then has a separate iPad scene.
        if(Storage.getdata("darkBoardThemeState")=="n")
        {
            if (GameUtils.isIpad())
                SceneManager.LoadScene("BoardScene1_ipad");
            else
                SceneManager.LoadScene("BoardScene1");
        }
        else
        {
            if (GameUtils.isIpad())
                SceneManager.LoadScene("BoardScene2_ipad");
            else
                SceneManager.LoadScene("BoardScene2");
        }
    }

    private void reset()
    {
        selectedLevel = string.Empty;
        opponent = null;
        User.hasDirectMatch = false;
        User.hasDirectMatchAccepted = false;
    }

    void Start()
    {
        TransitionCover.GetComponent<CoverController>().hide();
        show(Dashboard);
    }

    private void show(GameObject section)
    {
        // Asking for the section that is already on top does nothing, which keeps repeated taps
        // from pushing it twice.
        if(activeSections.Count!=0)
        {
            if (activeSections.Last() == section)
                return;
        }

        if (activeSections.Count != 0)
        {
            GameObject currentSection = activeSections.Last();
            int i = -1;
            for (int a = 0; a < activeSections.Count; a++)
            {
                if (activeSections[a] == section)
                {
                    i = a;
                    break;
                }
            }
            // A section already in the stack is treated as going back. With the stack [Dashboard,
            // LevelSelect, Matching], show(LevelSelect) finds i = 1, RemoveRange(1, 2) leaves
            // [Dashboard], and the Add below gives [Dashboard, LevelSelect]. A section not in the
            // stack is pushed with the "p1" and "p2" arguments swapped.
            if(i!=-1)
            {
                activeSections.RemoveRange(i, activeSections.Count - i);
                section.GetComponent<DashboardSectionController>().show("p1", false);
                currentSection.GetComponent<DashboardSectionController>().hide("p2");
            }
            else
            {
                section.GetComponent<DashboardSectionController>().show("p2", false);
                currentSection.GetComponent<DashboardSectionController>().hide("p1");
            }

        }
        else
        {
            // The first section shown has no current section to hide, so only the show call runs.
            section.GetComponent<DashboardSectionController>().show("p1", true);
        }
        // Runs in both branches, so the target section always ends on top of the stack.
        activeSections.Add(section);
    }

    private void onAddCoin()
    {
        shiftToNewSection("Shop");
    }

    public void onLevelSelected(string type)
    {
        SA.Analytics.Google.Manager.Client.SendEventHit("Level", "selected", type, -1, false);

        selectedLevel = type;
        shiftToNewSection("Matching");
    }

    public void shiftToNewSection(string sectionName)
    {
        if (sectionName == "Back")
        {
            // Back needs at least two entries; with only one section open it does nothing.
            if (activeSections.Count >= 2)
            {
                // During a direct match, going back from Matching skips level selection and opens
                // Friends instead. If Friends is not in the stack, it is pushed as a forward move.
                if (activeSections[activeSections.Count - 2].name == "LevelSelectSection" && User.hasDirectMatch)
                    show(Friends);
                else
                    show(activeSections[activeSections.Count - 2]);
            }
        }
        else
        if (sectionName == "Dashboard")
        {
            show(Dashboard);
        }
        else
        if (sectionName == "LevelSelect")
        {
            show(LevelSelect);
        }
        else
        if (sectionName == "Matching")
        {
            show(Matching);
        }else
        if (sectionName == "Shop")
        {
            show(Shop);
        }else
        if (sectionName == "Free")
        {
            show(Free);
        }else
        if (sectionName == "Settings")
        {
            show(Settings);
        }else
        if (sectionName == "Friends")
        {
            show(Friends);
        }else
        if (sectionName == "BestPlayers")
        {
            show(BestPlayers);
        }
    }

    public void sleep()
    {
        TransitionCover.GetComponent<CoverController>().show();
        // The 0.25 s delay gives the cover time to appear before the scene is replaced.
        DOVirtual.DelayedCall(0.25f, shiftToRouterScene);
    }
    
    void shiftToRouterScene()
    {
        SceneManager.LoadScene("RouterScene");
    }

    void OnDestroy()
    {
        DOTween.Kill("dmc");
        LevelItemManager.onAddCoin -= onAddCoin;
        LevelItemManager.onLevelSelected -= onLevelSelected;
        MatchingController.onShiftToGame -= onShiftToGame;
        OverlayDMRequestController.onDMRequestAccepted -= onDMRequestAccepted;
        NetworkManager.onDisconnect -= onDisconnect;
        NetworkManager.onServer -= onServer;
    }
}
