/*
 * Splash scene. Awake makes both sprites transparent at once. Start then runs a timeline: tnbt
 * fades in over 1 s and fades out from 3 s to 4 s, the logo fades in from 4 s to 4.5 s, and go
 * runs at 6 s. On an old iPhone the logo is swapped for a message and no scene is loaded;
 * otherwise the router scene loads in the background. Unused assets are unloaded when the splash
 * is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using BestHTTP;
using TMPro;

public class LoaderController : MonoBehaviour
{

    public GameObject logo;
    public GameObject tnbt;
    public GameObject oldIPhone;
    private AsyncOperation loader;
    private bool isLoaded = false;

    void Awake()
    {
        logo.GetComponent<SpriteRenderer>().DOFade(0, 0);
        tnbt.GetComponent<SpriteRenderer>().DOFade(0, 0);
        oldIPhone.SetActive(false);
    }

    void Start()
    {
        tnbt.GetComponent<SpriteRenderer>().DOFade(1, 1);
        tnbt.GetComponent<SpriteRenderer>().DOFade(0, 1).SetDelay(3);
        logo.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).SetDelay(4);
        DOVirtual.DelayedCall(6f, go);
    }

    void go()
    {
        if (GameUtils.isOldIPhone())
        {
            logo.SetActive(false);
            oldIPhone.SetActive(true);
        }
        else
            StartCoroutine("load");
    }

    IEnumerator load()
    {
        yield return null;
        AsyncOperation ao = SceneManager.LoadSceneAsync("RouterScene", LoadSceneMode.Single);
        // Activation is held back so the scene loads in the background and is switched on only
        // inside the loop.
        ao.allowSceneActivation = false;

        while (!ao.isDone)
        {
            // While activation is held back, Unity stops progress at 0.9. Reaching that value is
            // taken as fully loaded, and isLoaded keeps activation from being set again on later
            // frames.
            if (ao.progress == 0.9f && !isLoaded)
            {
                isLoaded = true;
                ao.allowSceneActivation = true;
            }

            yield return null;
        }
    }

    void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
    }
}
