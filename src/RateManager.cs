/*
 * Decides when to offer the rating popup. It says yes only when rateDone is n, freshWin is set and
 * the stored play count is even and nonzero, e.g. a count of 4 passes while 3 or 0 fail.
 */
using System;
using UnityEngine;

public class RateManager : MonoBehaviour {

    public static bool freshWin = false;

    public static bool isTimeForRate() {

        bool isTime = false;

        int playedAmount = Convert.ToInt32(Storage.getdata("gamePlayedAmount"));

        if ((Storage.getdata("rateDone") == "n") && (freshWin) && ((playedAmount != 0) && (playedAmount % 2 == 0))) {
            isTime = true;
        }

        return isTime;
    }
}
