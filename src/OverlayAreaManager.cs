/*
 * On iPad only, sets this RectTransform and the rect and BoxCollider2D of the direct child "area"
 * to 1814 by 1354; elsewhere the sizes stay as authored.
 */
using UnityEngine;

public class OverlayAreaManager : MonoBehaviour
{
    void Awake()
    {
        if (GameUtils.isIpad())
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1814, 1354);
            transform.Find("area").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1814, 1354);
            transform.Find("area").gameObject.GetComponent<BoxCollider2D>().size = new Vector2(1814, 1354);
        }
    }
}
