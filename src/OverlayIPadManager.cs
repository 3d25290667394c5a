/*
 * Sets this object's RectTransform size and BoxCollider2D size to 1814 by 1354 on iPad, or 1814 by
 * 1154 elsewhere, so the two match.
 */
using UnityEngine;

public class OverlayIPadManager : MonoBehaviour
{
    void Awake()
    {
        if (GameUtils.isIpad())
        {
            // bu if gurganligi onden gelme babalik degilim ben
            if (gameObject.GetComponent<RectTransform>() != null)
            {
                // Each component is checked separately, so the script also works on objects that
                // carry only one of them; a missing one is skipped.
                gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1814, 1354);
            }
            if (gameObject.GetComponent<BoxCollider2D>() != null)
            {
                gameObject.GetComponent<BoxCollider2D>().size = new Vector2(1814, 1354);
            }
        }
        else
        {
            // bu if gurganligi onden gelme babalik degilim ben
            if (gameObject.GetComponent<RectTransform>() != null)
            {
                gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1814, 1154);
            }
            if (gameObject.GetComponent<BoxCollider2D>() != null)
            {
                gameObject.GetComponent<BoxCollider2D>().size = new Vector2(1814, 1154);
            }
        }
    }
}
