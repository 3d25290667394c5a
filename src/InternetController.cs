/*
 * Waits for the network to come back after a failure. Awake shows at most the first 20 characters
 * of NetworkManager.ierror followed by "..."; a 25-character error shows 20 of them, and a
 * 5-character one shows all 5, still followed by "...". After the start delay, Update sends pings
 * to a fixed host, and the first one that completes loads the router scene. OnDestroy destroys
 * every ping that was started.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using BestHTTP;
using TMPro;

public class InternetController : MonoBehaviour
{
    public TextMeshProUGUI problem;
    public GameObject TransitionCover;

    private List<Ping> pings;
    /// <summary>
    /// Becomes true on the first finished ping and stops both sending pings and checking them.
    /// </summary>
    private bool networkOK = false;

    private float nextTime;
    private const int interval = 1;
    private bool isInitted = false;
    void Awake()
    {
        pings = new List<Ping>();
        string error = NetworkManager.ierror;
        // Expects ierror to be non-null, since Length is read without a check.
        problem.text = (error.Length > 20 ? error.Substring(0,20) : error)+"...";
    }
    void Start()
    {
        TransitionCover.GetComponent<CoverController>().hide();
        DOVirtual.DelayedCall(0.5f, init);
    }

    public void init()
    {
        isInitted = true;
    }

    void Update()
    {
        // Adds a ping each frame until nextTime catches up with Time.time, then one per second,
        // until any ping answers. Nothing happens until init runs 0.5 seconds after Start.
        if (Time.time >= nextTime && !networkOK && isInitted)
        {
            pings.Add(new Ping("203.0.113.10"));
            nextTime += interval;
        }
        if(!networkOK & isInitted)
        {
            for(int a = 0; a < pings.Count; a++)
            {
                if (pings[a].isDone)
                {
                    networkOK = true;
                    shiftToRouterScene();
                    break;
                }
            }
        }
    }
    private void routeToRouterScene()
    {
        TransitionCover.GetComponent<CoverController>().show();
        DOVirtual.DelayedCall(0.25f, shiftToRouterScene);
    }

    void shiftToRouterScene()
    {
        SceneManager.LoadScene("RouterScene");
    }

    void OnDestroy()
    {
        // Each ping is destroyed to release it, and its slot is then set to null.
        for (int a = 0; a < pings.Count; a++)
        {
            pings[a].DestroyPing();
            pings[a] = null;
        }
        DOTween.Kill("resulttweens");
    }
}
