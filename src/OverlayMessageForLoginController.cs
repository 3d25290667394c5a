/*
 * Animates a login message overlay. build fills the title and text and slides the wrapper from
 * p3's position to p0's while the cover blocks input. close slides it to p4 and destroys the
 * object. The main tweens carry a per-instance id so OnDestroy can kill them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class OverlayMessageForLoginController : MonoBehaviour
{
    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;
    public GameObject closeButton;
    public TextMeshProUGUI title;
    public TextMeshProUGUI content;

    private GameObject p4;
    private string id;
    private LoginController lc;
    private string type;

    void Awake()
    {
        // A random id shared by the main tweens, so DOTween.Kill in OnDestroy stops only this
        // overlay's animations.
        id = "om" + GameUtils.getRandomString(9, 10);
    }

    /// <summary>
    /// Must run before close, which reads the p4, lc and type stored here. Only the x and y of p0
    /// and p3 are used; z is forced to 0.
    /// </summary>
    public void build(LoginController lc, GameObject p0, GameObject p3, GameObject p4, string type, string _title, string _content)
    {
        this.type = type;

        this.lc = lc;

        this.p4 = p4;

        this.title.text = _title;

        this.content.text = _content;

        this.cover.SetActive(true);

        this.background.GetComponent<Image>().DOFade(.8f, .5f);

        wrapper.transform.position = new Vector3(p3.transform.position.x, p3.transform.position.y, 0);

        wrapper.transform.DOMove(new Vector3(p0.transform.position.x, p0.transform.position.y, 0), .5f, false).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);

        // A zero-duration tween snaps the wrapper to the tilted start before the 0.7 s ease back
        // to level.
        wrapper.transform.DORotate(new Vector3(10, 10, 10), .0f, RotateMode.Fast);

        wrapper.transform.DORotate(new Vector3(0, 0, 0), .7f, RotateMode.Fast).SetEase(Ease.OutBack).SetId(id);

        this.closeButton.transform.DOScale(2, .0f);

        this.closeButton.transform.DOScale(1, .7f).SetEase(Ease.OutBack).SetId(id);
    }

    /// <summary>
    /// Runs when the slide-in finishes; hiding the cover lets the overlay take input.
    /// </summary>
    private void enable()
    {
        cover.SetActive(false);
    }

    private void disable()
    {
        cover.SetActive(true);
    }

    public void close()
    {
        disable();

        this.wrapper.transform.DOMove(p4.transform.position, .5f, false).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);

        this.wrapper.transform.DORotate(new Vector3(10, 10, 10), .5f, RotateMode.Fast).SetEase(Ease.OutQuart);
        this.closeButton.transform.DOScale(0, .5f).SetEase(Ease.OutQuart);
        this.background.GetComponent<Image>().DOFade(0, .5f);

        // Only this message type hands the login button back to LoginController.
        if (this.type == "err_noanswer")
        {
            lc.releaseButton();
        }
    }

    private void destroyMe()
    {
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        DG.Tweening.DOTween.Kill(id);
    }
}
