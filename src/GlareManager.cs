/*
 * Drives a radial countdown glare. build caches the image, particle system and wrapper transform,
 * then hides them. activate fills the image linearly to full over the remaining time and rotates
 * the wrapper to follow the fill. All timer tweens of one instance share a random id, so pause,
 * resume and deactivate act on that timer alone; build must run before any other call.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GlareManager : MonoBehaviour
{
    public GameObject Glare;
    public GameObject GlareWrapper;

    private Image glareImage;

    private ParticleSystem ps;
    private RectTransform rt;

    private string id;

    public GlareManager()
    {

    }
    
    public void build()
    {
        // The random suffix keeps ids distinct between instances, so killing one timer leaves
        // others running.
        id = "user-timer-" + GameUtils.getRandomString(5, 10);

        this.glareImage = this.Glare.GetComponent<Image>();
        this.ps = this.GlareWrapper.transform.Find("GlareParticle").gameObject.GetComponent<ParticleSystem>();
        this.rt = this.GlareWrapper.GetComponent<RectTransform>();
        this.deactivate(true);
    }

    public void activate(float totalTime, float wastedTime)
    {
        this.glareImage.DOFade(1f, 0.5f);
        this.ps.Play();

        // A zero total would divide by zero below; clamping wasted keeps the fill at most 1 and
        // the duration non-negative. Example: total 10 and wasted 4 start the fill at 0.4 and
        // tween for 6 seconds.
        if (totalTime == 0)
        {
            totalTime = 0.1f;
        }
        if (wastedTime >= totalTime)
        {
            wastedTime = totalTime;
        }
        float from = 0 + wastedTime / totalTime;
        float remaining = totalTime - wastedTime;
        this.glareImage.fillAmount = from;
        DOTween.To(() => this.glareImage.fillAmount, x => this.glareImage.fillAmount = x, 1f, remaining).SetEase(Ease.Linear).SetId(id).OnUpdate(this.updating);
    }

    public void deactivate(bool instant = false)
    {
        DOTween.Kill(this.id);
        this.ps.Stop();

        if (instant)
        {
            this.glareImage.DOFade(0f, 0f);
        }
        else
        {
            this.glareImage.DOFade(0f, 0.5f).SetId("glareFade");
        }
    }

    public void pause()
    {
        DOTween.Pause(this.id);
    }

    public void resume()
    {
        DOTween.Play(this.id);
    }

    private void updating()
    {
        // Turns the wrapper clockwise in step with the fill, so a fill of 0.25 gives -90 degrees.
        this.rt.localEulerAngles = new Vector3(0, 0, -1 * this.glareImage.fillAmount * 360);
    }

    private void OnDestroy()
    {
        DOTween.Kill("glareFade");
        DOTween.Kill(this.id);
        this.id = null;
    }
}
