/*
 * Drives one level card: build fills name, entry coins and time, enable and disable fade a cover
 * and a check mark and toggle both buttons, and changeButtonType swaps between select and add.
 * Clicks raise static events shared by all cards, onLevelSelected with the level type and
 * onAddCoin with no argument. Child objects are looked up by name in Awake, so cover, ok,
 * SelectButton and AddButton must exist under this transform.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class LevelItemManager : MonoBehaviour
{
    public delegate void onLevelSelectEvent (string levelName);

    public static event onLevelSelectEvent onLevelSelected;

    public delegate void onAddCoinEvent ();

    public static event onAddCoinEvent onAddCoin;

    public int levelCoins;
    public string levelType;
    public TextMeshProUGUI levelNameText;
    public TextMeshProUGUI levelCoinsText;
    public TextMeshProUGUI levelTimeText;

    GameObject ok;
    GameObject selectbutton;
    GameObject addbutton;
    GameObject cover;

    string levelName;

    /// <summary>
    /// Starts true so the disable() call in Awake passes its guard and the card begins covered.
    /// </summary>
    bool isEnabled = true;

    void Awake() {
        cover = this.transform.FindChild("cover").gameObject;
        ok = this.transform.FindChild("ok").gameObject;
        selectbutton = this.transform.FindChild("SelectButton").gameObject;
        addbutton = this.transform.FindChild("AddButton").gameObject;
        selectbutton.GetComponent<Button>().onClick.AddListener(delegate() {
            this.selectClicked();
        });
        addbutton.GetComponent<Button>().onClick.AddListener(delegate() {
            this.addClicked();
        });
        // Both overlays are activated and made transparent at once with zero-duration fades; from
        // then on their visibility changes only through alpha.
        cover.SetActive (true);
        ok.SetActive(true);

        cover.GetComponent<Image>().DOFade(0, 0);
        ok.GetComponent<Image>().DOFade(0, 0);

        this.disable();
    }

    public void build(string levelType, string levelName, int levelCoins, int levelTime)
    {

        this.levelName = levelName;
        this.levelNameText.text = levelName;
        this.levelCoinsText.text = GameUtils.formatLevelCoin(levelCoins);
        this.levelTimeText.text ="<sprite=1>" +levelTime.ToString() + " " + Localization.get("seconds");



        this.levelCoins = levelCoins;
        this.levelType = levelType;
    }

    public void enable ()
    {
		// Repeated calls are no-ops, so running fades are not restarted.
		if (isEnabled) {
			return;
		}
		
		isEnabled = true;

        // Every card tags its tweens "scrolltween", so all cards' fades can be killed together by
        // that one id.
        cover.GetComponent<Image>().DOFade(0, 0.5f).SetId("scrolltween");
        ok.GetComponent<Image>().DOFade(1, 0.5f).SetId("scrolltween");
        selectbutton.GetComponent<Button>().enabled = true;
        addbutton.GetComponent<Button>().enabled = true;
    }

    public void disable ()
    {
		if (!isEnabled) {
			return;
		}

		isEnabled = false;

        // A disabled card stays 70% covered rather than hidden.
        cover.GetComponent<Image>().DOFade(.7f, 0.5f).SetId("scrolltween");
        ok.GetComponent<Image>().DOFade(0, 0.5f).SetId("scrolltween");
        selectbutton.GetComponent<Button>().enabled = false;
        addbutton.GetComponent<Button>().enabled = false;
    }

    public void showLock ()
    {
		// Prefixes the lock icon; changeButtonType("select") restores the plain name.
		levelNameText.text = "<sprite=4>" + levelName;
	}

    public void changeButtonType (string buttonType)
    {
        // Any value other than "select" shows the add button.
        if (buttonType == "select")
        {
            levelNameText.text = levelName;
            selectbutton.SetActive(true);
            addbutton.SetActive(false);
        } else
        {
            selectbutton.SetActive(false);
            addbutton.SetActive(true);
        }
    }

    public void selectClicked()
    {
        // Sends levelType, not the displayed level name.
        onLevelSelected(this.levelType);
    }

    public void addClicked()
    {
        onAddCoin();
    }

    void OnDestroy ()
	{
		selectbutton.GetComponent<Button>().onClick.RemoveAllListeners();
		addbutton.GetComponent<Button>().onClick.RemoveAllListeners();
    }



}
