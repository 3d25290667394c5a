/*
 * Shows the user's or the opponent's country flag, loaded from Resources under Textures/Flags with
 * spaces in the country replaced by hyphens. Both sprites are static, so all flags of one type
 * share a single cached sprite. The sprite's name records the country it was built for, and a
 * mismatch destroys and rebuilds it. When no texture is found, or no opponent is set, the object
 * is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagManager : MonoBehaviour
{
    public static Sprite UserFlagSprite;
    public static Sprite OpponentSprite;

    public string type;

    void Awake ()
    {
        init ();
    }

    public void init ()
    {
        if (type == "user") {

            if (UserFlagSprite == null) {
				createUserSprite ();
			} else if (UserFlagSprite.name != User.country.Replace (" ", "-")) {
				Destroy (UserFlagSprite);
                createUserSprite();
			}

            // createUserSprite leaves the field null when the texture is missing, which hides this
            // flag.
            if (UserFlagSprite == null) {
                gameObject.SetActive(false);
                return;
            } else {
                gameObject.SetActive(true);
            }

			gameObject.GetComponent<Image> ().sprite = UserFlagSprite;

		} else {

            // Checked first because the opponent's country is read below.
            if (Game.opponent == null) {
                gameObject.SetActive(false);
                return;
            }

            if (OpponentSprite == null) {
				createOpponentSprite ();
			} else if (OpponentSprite.name != Game.opponent.country.Replace (" ", "-")) {
				Destroy (OpponentSprite);
                createOpponentSprite();
			}

            if (OpponentSprite == null) {
                gameObject.SetActive(false);
                return;
            } else {
                gameObject.SetActive(true);
            }
                
			gameObject.GetComponent<Image> ().sprite = OpponentSprite;
	
        }
    }

    void createUserSprite()
    {
        Texture2D flagTexture = (Texture2D)Resources.Load("Textures/Flags/" + User.country.Replace(" ", "-"), typeof(Texture2D));

        if (flagTexture != null) {
            // Cuts the bottom-left 64×64 pixels with the pivot at the corner, so flag textures
            // need to be at least 64 pixels on each side.
            UserFlagSprite = Sprite.Create(flagTexture, new Rect(0f, 0f, 64f, 64f),new Vector2(0, 0));
            UserFlagSprite.name = User.country.Replace (" ", "-");
        } else {
            UserFlagSprite = null;
        }
    }

    void createOpponentSprite()
    {
        Texture2D flagTexture = (Texture2D)Resources.Load("Textures/Flags/" + Game.opponent.country.Replace(" ", "-"), typeof(Texture2D));

        if (flagTexture != null) {
            OpponentSprite = Sprite.Create(flagTexture, new Rect(0f, 0f, 64f, 64f),new Vector2(0, 0));
            OpponentSprite.name = Game.opponent.country.Replace (" ", "-");
        } else {
            OpponentSprite = null;
        }
    }
}
