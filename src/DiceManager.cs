/*
 * Animates the two 3D dice. play shows them spinning at the current player's anchor, and either a
 * tap on a die or an automatic roll calls drop. drop raises onDiceRolled and tweens both dice onto
 * the faces given by Game.dm. Every tween and delayed call carries the id "dice", so each new
 * dance, drop or OnDestroy kills the previous ones. isEnabled gates tap input and isDropped limits
 * drop to once per dance. die plays a removal effect on each die in turn and then deactivates
 * them.
 */
using UnityEngine;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

public class DiceManager : MonoBehaviour
{
    public GameObject SmokePrefab;
    public GameObject Dice0, Dice1;
    public GameObject p1, p2;
    public GameObject DieArea,DiceDiePrefab;
    public delegate void onDiceRolledEvent();
    /// <summary>
    /// Raised from drop, at most once per dance cycle because of the isDropped guard.
    /// </summary>
    public static event onDiceRolledEvent onDiceRolled;
    /// <summary>
    /// Reset to 1 on each drop and scaled by 0.6 after each hit, giving volumes 1.0, 0.6 and 0.36
    /// for the three hits.
    /// </summary>
    float diceHitSoundVol = 1.0f;
    bool isDropped;
    bool isEnabled;
    Vector3 pos;

    void Awake()
    {
        hide();
        // Subscribed in Awake and removed in OnDestroy.
        EasyTouch.On_TouchStart += onTouchStart;
    }

    public void onTouchStart(Gesture gesture)
    {
        if (isEnabled)
        {
            if (gesture.pickedObject == Dice0 || gesture.pickedObject == Dice1)
            {
                // Input is closed before dropping, so further taps during the animation do
                // nothing.
                isEnabled = false;
                drop();
                SoundManagerHook.sm.play("dice_tapped", 1.0f);
            }
        }
    }

    public void die()
    {
        SoundManagerHook.sm.play("die", 1.0f);
        GameObject dieDice = (GameObject)Instantiate(DiceDiePrefab, Vector3.zero, Quaternion.identity);
        dieDice.transform.SetParent(DieArea.transform);
        dieDice.transform.position = Dice0.transform.position;
        // Sequence: effect at Dice0, then after 0.2 s Dice0 is deactivated and an effect appears
        // at Dice1, then after another 0.2 s Dice1 is deactivated.
        DOVirtual.DelayedCall(0.2f, dieDice2);
    }

    void dieDice2()
    {
        SoundManagerHook.sm.play("die", 1.0f);
        Dice0.SetActive(false);
        GameObject dieDice = (GameObject)Instantiate(DiceDiePrefab, Vector3.zero, Quaternion.identity);
        dieDice.transform.SetParent(DieArea.transform);
        dieDice.transform.position = Dice1.transform.position;

        DOVirtual.DelayedCall(0.2f, dieAll);
    }

    void dieAll()
    {
        Dice1.SetActive(false);
    }

    public void play()
    {
        show();
        bool animatedDrop = false;
        // When either condition holds, the dice drop on their own at the end of dance. Otherwise
        // the user's dice spin until tapped.
        if(Game.isRoundUser() && Game.allAmount==0)
        {
            animatedDrop = true;
        }
        if(Game.dicePlayed)
        {
            animatedDrop = true;
        }

        if(Game.isRoundUser())
        {
            pos = p1.transform.localPosition;
            if(animatedDrop)
            {
                isEnabled = false;
                dance(true);
            }
            else
            {
                isEnabled = true;
                dance(false);
            }
            
        }
        else
        {
            // Opponent dice never accept taps. Each dance call kills the running "dice" tweens and
            // resets positions, so only the last call's animation remains.
            pos = p2.transform.localPosition;
            isEnabled = false;
            dance(false);
            if (animatedDrop)
            {
                isEnabled = false;
                dance(true);
            }
            else
            {
                isEnabled = false;
                dance(false);
            }
        }
    }

    public void drop()
    {
        if(isDropped)
        {
            return;
        }
        isDropped = true;
        
        onDiceRolled();

        diceHitSoundVol = 1.0f;

        // Stops the endless spin loops so they don't fight the face rotations started below.
        DOTween.Kill("dice");

        // The rolled values in Game.dm are turned into target rotations.
        Vector3 face1 = getFace((int)Game.dm[0].n);
        Vector3 face2 = getFace((int)Game.dm[1].n);

        DOTween.To(() => Dice0.transform.localEulerAngles, x => Dice0.transform.localEulerAngles = x, face1, 1.5f)
        .SetEase(Ease.OutCubic)
        .SetId("dice");

        DOTween.To(() => Dice1.transform.localEulerAngles, x => Dice1.transform.localEulerAngles = x, face2, 1.5f)
        .SetEase(Ease.OutCubic)
        .SetId("dice");

        // The dice land 0.5 either side of the anchor at z 1.7 while shrinking from about 1.8 to
        // 1. Dice1 starts 0.1 s later.
        Dice0.transform.DOLocalMove(new Vector3(pos.x - 0.5f, pos.y, 1.7f), 1.5f)
        .SetEase(Ease.OutBounce)
        .SetId("dice");

        Dice1.transform.DOLocalMove(new Vector3(pos.x + 0.5f, pos.y, 1.7f), 1.5f)
        .SetEase(Ease.OutBounce)
        .SetDelay(0.1f)
        .SetId("dice");

        Dice0.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.5f).SetEase(Ease.OutBounce, 2.0f, 2.0f)
        .SetId("dice");

        Dice1.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.5f).SetEase(Ease.OutBounce, 2.0f, 2.0f)
        .SetDelay(0.1f)
        .SetId("dice");


        // Smoke appears at 0.6 s and hits sound at 0.7, 1.2 and 1.5 s. All share the "dice" id, so
        // a later dance cancels any still pending.
        DOVirtual.DelayedCall(0.6f, dropAnimationCompleted).SetId("dice");
        DOVirtual.DelayedCall(0.7f, hitSound).SetId("dice");
        DOVirtual.DelayedCall(1.2f, hitSound).SetId("dice");
        DOVirtual.DelayedCall(1.5f, hitSound).SetId("dice");
    }

    void hitSound()
    {
        SoundManagerHook.sm.play("dice_hit",diceHitSoundVol);
        diceHitSoundVol *= 0.6f;
    }

    void dropAnimationCompleted()
    {
        GameObject smoke = (GameObject)Instantiate(SmokePrefab, Vector3.zero, Quaternion.identity);
        if (Game.isRoundUser())
        {
            smoke.transform.SetParent(p1.transform);
            // Smoke sits at the player's anchor origin, at local z 1.9.
            smoke.transform.localPosition = new Vector3(0, 0, 1.9f);
        }
        else
        {
            smoke.transform.SetParent(p2.transform);
            smoke.transform.localPosition = new Vector3(0, 0, 1.9f);
        }
    }

    void dance(bool animatedDrop)
    {
        // Re-arms drop for this cycle.
        isDropped = false;
        DOTween.Kill("dice");
        // Integer Random.Range excludes its upper bound, so each die shows 1 to 6 while spinning.
        setFaces(Random.Range(1, 7), Random.Range(1, 7));
        Dice0.transform.localScale = new Vector3(2.4f, 2.4f, 2.4f);
        Dice1.transform.localScale = new Vector3(2.4f, 2.4f, 2.4f);
        Dice0.transform.localPosition = new Vector3(pos.x - 1.2f,pos.y, pos.z);
        Dice1.transform.localPosition = new Vector3(pos.x + 1.2f, pos.y, pos.z);
        // The dice start large at 2.4, 1.2 either side of the anchor, settle elastically to 1.8
        // over 3 s, and spin one full turn every 4 s indefinitely (incremental loops).
        Dice0.transform.DOScale(new Vector3(1.8f, 1.8f, 1.8f), 3.0f).SetEase(Ease.OutElastic)
        .SetId("dice");
        Dice1.transform.DOScale(new Vector3(1.8f, 1.8f, 1.8f), 3.0f).SetEase(Ease.OutElastic)
        .SetId("dice");
        DOTween.To(() => Dice0.transform.localEulerAngles, x => Dice0.transform.localEulerAngles = x, new Vector3(360, 360, 360), 4.0f)
        .SetEase(Ease.Linear)
        .SetLoops(-1, LoopType.Incremental).SetId("dice");
        DOTween.To(() => Dice1.transform.localEulerAngles, x => Dice1.transform.localEulerAngles = x, new Vector3(360, 360, 360), 4.0f)
        .SetEase(Ease.Linear)
        .SetLoops(-1, LoopType.Incremental).SetId("dice");
        if (animatedDrop)
        {
            drop();
        }
    }

    

    void setFaces(int d1, int d2)
    {
        setFace(d1, Dice0);
        setFace(d2, Dice1);
    }

    /// <summary>
    /// Maps a die value to the Euler angles that show that face. Any value other than 1 to 5 gets
    /// the orientation for 6.
    /// </summary>
    Vector3 getFace(int d)
    {
        Vector3 face;
        if (d == 1)
        {
            face = new Vector3(0.0f, 90.0f, 0.0f);
        }
        else if (d == 2)
        {
            face = new Vector3(0.0f, 0.0f, 270.0f);
        }
        else if (d == 3)
        {
            face = new Vector3(0.0f, -90.0f, 90.0f);
        }
        else if (d == 4)
        {
            face = new Vector3(90.0f, 0.0f, 0.0f);
        }
        else if (d == 5)
        {
            face = new Vector3(0.0f, 180.0f, 0.0f);
        }
        else
        {
            face = new Vector3(90.0f, 270.0f, 0.0f);
        }

        return face;
    }

    /// <summary>
    /// Uses the same table as getFace but applies it at once, and leaves the rotation unchanged for
    /// values outside 1 to 6.
    /// </summary>
    void setFace(int d, GameObject Dice)
    {
        if (d == 1)
        {
            Dice.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        }
        else if (d == 2)
        {
            Dice.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
        }
        else if (d == 3)
        {
            Dice.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 90.0f);
        }
        else if (d == 4)
        {
            Dice.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
        }
        else if (d == 5)
        {
            Dice.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        }
        else if (d == 6)
        {
            Dice.transform.localEulerAngles = new Vector3(90.0f, 270.0f, 0.0f);
        }
    }

    /// <summary>
    /// Only the renderers are toggled. The GameObjects stay active and their tweens keep running.
    /// </summary>
    public void show()
    {
        Dice0.GetComponent<MeshRenderer>().enabled = true;
        Dice1.GetComponent<MeshRenderer>().enabled = true;
    }

    public void hide()
    {
        Dice0.GetComponent<MeshRenderer>().enabled = false;
        Dice1.GetComponent<MeshRenderer>().enabled = false;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= onTouchStart;
        // Kills pending tweens and delayed calls so none fire on destroyed dice.
        DOTween.Kill("dice");
    }




}
