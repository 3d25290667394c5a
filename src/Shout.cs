/*
 * Holds a static JSON object that is shared through the class, not through instances.
 */
using UnityEngine;
using System.Resources;

public class Shout {

    public static JSONObject shoutdatas;
    public Shout() {

    }
}
