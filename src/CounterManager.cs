/*
 * Plays a countdown intro. The vs image scales up, fades and tilts, then number3, number2 and
 * number1 each appear one second apart with a sound, a quick fade in and out, a scale-up and a
 * tilt. init starts the sequence through delayed calls that run show. Tweens tagged "tweencounter"
 * are killed together when the object is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;
using TMPro;

public class CounterManager : MonoBehaviour {
    public GameObject vs;
    public GameObject number1;
    public GameObject number2;
    public GameObject number3;
    TextMeshProUGUI numbertext1;
    TextMeshProUGUI numbertext2;
    TextMeshProUGUI numbertext3;

    public void init() {
        number1.SetActive(true);
        number2.SetActive(true);
        number3.SetActive(true);

        numbertext1 = number1.GetComponent<TextMeshProUGUI>();
        numbertext2 = number2.GetComponent<TextMeshProUGUI>();
        numbertext3 = number3.GetComponent<TextMeshProUGUI>();

        numbertext1.alpha = 0f;
        numbertext2.alpha = 0f;
        numbertext3.alpha = 0f;

        vs.transform.DOScale(new Vector3(2f, 2f, 2f), 0.5f).SetEase(Ease.InBack, 1f, 1f).SetId("tweencounter").SetDelay(0.2f);
        vs.GetComponent<Image>().DOFade(0f, 0.5f).SetDelay(0.2f);
        vs.transform.DOLocalRotate(new Vector3(0f, 0f, -20f), 1f).SetEase(Ease.InQuart).SetId("tweencounter").SetDelay(0.2f);

        // The true argument makes these calls run on unscaled time, unlike the vs tweens.
        DOVirtual.DelayedCall(1.4f, delegate
        {
            show(numbertext3);
        }, true).SetId("tweencounter");

        DOVirtual.DelayedCall(2.4f, delegate
        {
            show(numbertext2);
        }, true).SetId("tweencounter");

        DOVirtual.DelayedCall(3.4f, delegate
        {
            show(numbertext1);
        }, true).SetId("tweencounter");


    }

    void show (TextMeshProUGUI tmp)
    {
        SoundManagerHook.sm.play("counter_num", 1f);
        tmp.alpha = 0f;
        // Throws if the text is not an integer.
        int num = int.Parse(tmp.text);
        tmp.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
        tmp.DOFade(1f, 0.2f).SetId("tweencounter");
        // The text stays fully visible from 0.2 s to 0.5 s and is gone by 1.0 s, while the scale
        // keeps growing until 1.5 s.
        tmp.DOFade(0f, 0.5f).SetId("tweencounter").SetDelay(0.5f);
        tmp.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1.5f).SetEase(Ease.OutQuart).SetId("tweencounter");
        float ang = 10f;
        // For example, "3" tilts to +10° and "2" tilts to -10°.
        if (num % 2 == 0)
            ang = -10f;
        tmp.gameObject.transform.DOLocalRotate(new Vector3(0f, 0f, ang), 1.5f).SetEase(Ease.OutQuart).SetId("tweencounter");
    }

    void OnDestroy()
    {
        // Stops pending delayed calls so they never run show on destroyed texts.
        DOTween.Kill("tweencounter");
    }
}
