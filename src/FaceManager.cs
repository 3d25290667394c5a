/*
 * Loads a Facebook avatar into an image and fades it in. init requests the avatar, and the static
 * onAvatarArrived event reaches every subscribed face, so each instance keeps only the sprite
 * whose id matches its own. Fades are tagged with a per-instance id so OnDestroy kills only this
 * face's tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FaceManager : MonoBehaviour
{
    public Image face;

    string fbid;
    string id;

    void Awake ()
    {
        // The random suffix keeps the tween ids of different faces apart.
        id = fbid + GameUtils.getRandomString (2, 4);

        FBManager.onAvatarArrived += onAvatarArrived;
    }

    public void init (string fbid)
    {
        this.fbid = fbid;

        FBManager.getAvatar (Storage.getdata ("authkey"), fbid);
    }

    void onAvatarArrived (string _fbid, Sprite sprite)
    {
        if (_fbid == fbid) {
            face.sprite = sprite;

            face.DOFade (1.0f, 0.25f).SetId (id);
        }
    }

    void OnDestroy ()
    {
        FBManager.onAvatarArrived -= onAvatarArrived;

        DOTween.Kill (id);
    }
}
