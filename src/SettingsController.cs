/*
 * Runs the settings screen: a version label, two checkboxes and logout. Checkbox changes are saved
 * in Storage as "y" or "n" and reported to Google Analytics. whenBeforeActivated shows the canvas,
 * builds both checkboxes with this controller and restores their states. whenDeactivated hides the
 * canvas again. Logout removes the stored auth data, disconnects, shows the transition cover and
 * loads RouterScene a quarter of a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SA.Analytics.Google;
using DG.Tweening;

public class SettingsController : MonoBehaviour
{
    // Public Variables
    public GameObject TransitionCover;
    public GameObject Canvas;

    public GameObject darkBoardButton;
    public GameObject soundEffectsButton;

    public TMPro.TextMeshProUGUI version;

    // Awake()
    void Awake() {
        // Reads the version string from the settings pack, prefixed with "Version ".
        version.text = "Version " + GameSettings.pack["version"].str;
    }

	// Start()
	void Start () {
        // Hidden at start; whenBeforeActivated shows it.
        Canvas.SetActive(false);
    }
	
	/// <summary>
	/// Only the ids "darkboardtheme" and "soundeffects" are handled; any other id is ignored. Each
	/// branch saves Storage right away.
	/// </summary>
	public void checkBoxClicked(string id, bool state) {
        if (id == "darkboardtheme")
        {
            if (state)
            {
                Storage.setdata("darkBoardThemeState", "y");
                // Sends the new state as the event label, with a value of -1.
                SA.Analytics.Google.Manager.Client.SendEventHit("settings", "darkBoard", "y", -1);
            }
            else
            {
                Storage.setdata("darkBoardThemeState", "n");
                SA.Analytics.Google.Manager.Client.SendEventHit("settings", "darkBoard", "n", -1);
            }
            Storage.save();
        }
        if (id == "soundeffects")
        {
            if (state)
            {
                SA.Analytics.Google.Manager.Client.SendEventHit("settings", "soundEffects", "y", -1);
                Storage.setdata("soundEffectsState", "y");
                // Sound takes effect at once through muteFX; the dark theme is only stored here.
                SoundManager.muteFX = false;
            }
            else
            {
                SA.Analytics.Google.Manager.Client.SendEventHit("settings", "soundEffects", "n", -1);
                Storage.setdata("soundEffectsState", "n");
                SoundManager.muteFX = true;
            }
            Storage.save();
        }
    }

    public void logoutClicked() {
        // Shows the Overlay child to block further input while logging out.
        this.transform.Find("Overlay").gameObject.SetActive(true);

        // Removes the stored auth key and debug flag and saves, so the next start has no stored
        // key.
        Storage.deletedata("authkey");
        Storage.deletedata("isdebug");
        Storage.save();

        NetworkManager.Disconnect();
        
        TransitionCover.GetComponent<CoverController>().show();
        // The 0.25 s delay lets the transition cover show before the scene switch.
        DOVirtual.DelayedCall(0.25f, new TweenCallback(shiftToRouterScene));
    }

    void shiftToRouterScene() {
        SceneManager.LoadScene("RouterScene");
    }

    public void whenBeforeActivated() {
        global::SA.Analytics.Google.Manager.Client.SendScreenHit("SettingsScene");
        Canvas.SetActive(true);
        darkBoardButton.GetComponent<SettingsCheckBoxController>().build(this);
        soundEffectsButton.GetComponent<SettingsCheckBoxController>().build(this);

        // Anything other than "y", including a missing value, shows the box unchecked.
        if (Storage.getdata("darkBoardThemeState") == "y")
        {
            darkBoardButton.GetComponent<SettingsCheckBoxController>().setState(true);
        }
        else
        {
            darkBoardButton.GetComponent<SettingsCheckBoxController>().setState(false);
        }
        
        if (Storage.getdata("soundEffectsState") == "y")
        {
            soundEffectsButton.GetComponent<SettingsCheckBoxController>().setState(true);
        }
        else
        {
            soundEffectsButton.GetComponent<SettingsCheckBoxController>().setState(false);
        }
    }
    public void whenActivated()
    {
        
    }
    public void whenBeforeDeactivated() {
        
    }
    public void whenDeactivated()
    {
        // The canvas is only hidden here; the checkbox states are restored again on the next
        // activation.
        Canvas.SetActive(false);
    }
    private void onDestroy()
    {
        
    }
}
