/*
 * Shows either the user's or the opponent's experience in the attached text label, chosen by the
 * type field, and refreshes it whenever the overlay raises its experience-changed event; the
 * handler is unsubscribed on destroy.
 */
using UnityEngine;
using TMPro;

public class ExperienceManager : MonoBehaviour
{
    public string type;

    TextMeshProUGUI label;

    void Awake ()
    {
        OverlayExperienceEarnedController.onExperienceChanged += onExperienceChanged;

        label = gameObject.GetComponent<TextMeshProUGUI> ();

        update ();
    }

    void onExperienceChanged ()
    {
        update ();
    }

    void update ()
    {
        if (type == "user") {
            label.text = User.experience.ToString ();
        } else if (type == "opponent" && Game.opponent != null) {
            label.text = Game.opponent.experience.ToString ();
        }
    }

    void OnDestroy ()
    {
        OverlayExperienceEarnedController.onExperienceChanged -= onExperienceChanged;
    }
}
