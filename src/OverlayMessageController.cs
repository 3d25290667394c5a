/*
 * Shows a general message panel with a title, body text and an optional button that opens the link
 * stored as fblink in GameSettings.pack. build fills the text, slides the wrapper from p3 to p0
 * and shows or hides that button. close slides the panel to p4 and destroys it when the move
 * completes. The cover blocks input during both moves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OverlayMessageController : MonoBehaviour
{
    /// <summary>
    /// PUBLIC VARIABLES
    /// </summary>
    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;

    public GameObject closeButton;
    public GameObject fbbutton;
    public TextMeshProUGUI title;
    public TextMeshProUGUI content;

    /// <summary>
    /// Exit target saved in build for close.
    /// </summary>
    private GameObject p4;
    private string id;

    /// <summary>
    /// METHODS
    /// </summary>

    // awake()
    private void Awake()
    {
        id = "om" + GameUtils.getRandomString(9, 10);
    }

    /// <summary>
    /// hasfbButton defaults to false, so callers that leave it out get no link button.
    /// </summary>
    public void build(OverlayAreaController oac, GameObject p0, GameObject p3, GameObject p4, string _title, string _content, bool hasfbButton = false)

    {

        this.p4 = p4;

        title.text = _title;
        content.text = _content;

        cover.SetActive(true);
        // The backdrop fades to 0.6.
        background.GetComponent<Image>().DOFade(0.6f, 0.5f);

        wrapper.transform.position = new Vector3(p3.transform.position.x, p3.transform.position.y, 0);

        // enable lifts the cover only once the panel has arrived.
        wrapper.transform.DOMove(new Vector3(p0.transform.position.x, p0.transform.position.y, 0), 0.5f, false).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0);
        wrapper.transform.DORotate(new Vector3(0, 0, 0), 0.7f).SetEase(Ease.OutBack).SetId(id);

        closeButton.transform.DOScale(2, 0);
        closeButton.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetId(id);

        // The button is set in both branches, so its state does not depend on how the prefab was
        // saved.
        if (hasfbButton)
        {
            fbbutton.SetActive(true);
        }
        else
        {
            fbbutton.SetActive(false);

        }

    }

    public void fbbuttonClicked()
    {
        // Opens whatever URL the settings pack holds under fblink.
        Application.OpenURL(GameSettings.pack["fblink"].str);
    }

    private void enable()
    {
        cover.SetActive(false);
    }

    private void disable()
    {
        cover.SetActive(true);
    }

    // close()
    public void close()
    {
        // Cover first, so the panel's buttons cannot be clicked during the exit.
        disable();

        wrapper.transform.DOMove(p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);
        // These tweens have no id, so OnDestroy's Kill does not reach them.
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0.5f).SetEase(Ease.OutQuart);

        closeButton.transform.DOScale(0, 0.5f).SetEase(Ease.OutQuart);
        background.GetComponent<Image>().DOFade(0, 0.5f);
    }

    // destroyMe()
    private void destroyMe()
    {
        // Called by the exit move's OnComplete.
        Destroy(this.gameObject);
    }
    private void OnDestroy()
    {
        DOTween.Kill(id);
    }
}
