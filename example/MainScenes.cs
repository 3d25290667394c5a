// The host's builders for MainScene and LoaderScene: the objects and components that the scene
// files would hold. Fields left unset are filled with blank objects when the scripts wake.
using UnityEngine;

public static partial class Host
{
    static readonly string[] Sounds = { "awaiting", "bonus_arrived", "bonus_window", "cash", "checker_move", "counter_num", "defeat",
        "dice_hit", "dice_tapped", "die", "done_tapped", "double_tapped", "earned_coin", "experienceup", "game_started", "helper_show",
        "my_round", "opponent_found", "opponent_found_pre", "overlay_pops", "raisebet", "requestingmatch", "slide", "star", "undo_tapped", "victory" };

    static GameObject Go(string name, GameObject parent = null)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }

    static void Scene_MainScene()
    {
        Go("NetworkManager").AddComponent<NetworkManager>();
        var sound = Go("SoundManager");
        var sm = sound.AddComponent<SoundManager>();
        sm.soundSets = new System.Collections.Generic.List<SoundSet>();
        foreach (var name in Sounds) sm.soundSets.Add(new SoundSet { name = name, sound = new AudioClip { name = name } });
        sound.AddComponent<SoundManagerHook>();
        Go("Main").AddComponent<MainController>();
    }

    static void Scene_LoaderScene()
    {
        Go("Loader").AddComponent<LoaderController>();
    }
}
