/*
 * Boot scene. It sets the frame rate and keeps the NetworkManager and SoundManager objects alive
 * across scene loads. It then initialises storage, first-run defaults, settings, products,
 * localization in the system language, ads and DOTween. Start begins analytics, applies the stored
 * sound setting, builds Facebook, and loads the loader scene once Facebook reports it is ready.
 */
using System.Security.Cryptography;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour
{
    void Awake()
    {
        Application.targetFrameRate = 60;

        DontDestroyOnLoad(GameObject.Find("NetworkManager"));
        DontDestroyOnLoad(GameObject.Find("SoundManager"));

        Storage.init();
        // Must run after Storage.init and before Start reads soundEffectsState.
        loadInitialStorage();

        GameSettings.init();
        Products.build();
        Localization.init();
        Localization.set(Application.systemLanguage.ToString());

        AdmobManager.init();
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        DOTween.SetTweensCapacity(2000, 1);
    }

    void loadInitialStorage()
    {
        // The missing theme key is taken as a first run, and both defaults are written only then.
        if(Storage.getdata("darkBoardThemeState")==null)
        {
            Storage.setdata("darkBoardThemeState", "n");
            Storage.setdata("soundEffectsState", "y");
            Storage.save();
        }
    }

    void Start()
    {
        SA.Analytics.Google.Manager.StartTracking();
        if (Storage.getdata("soundEffectsState") == "y")
        {
            SoundManager.muteFX = false;
        }
        else
        {
            SoundManager.muteFX = true;
        }

        FBManager.onInitted += onFBInited;
        FBManager.build();
    }

    private void onFBInited()
    {
        // Unsubscribes first, so a second init event cannot load the loader scene again.
        FBManager.onInitted -= onFBInited;
        SceneManager.LoadScene("LoaderScene");
    }

   
}
