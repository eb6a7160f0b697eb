/*
 * Runs once as the game starts, before scene code needs them: creates the scene, UI and audio
 * managers, sets default blink data, then reads the data and purchase manager singletons.
 */
using UnityEngine;

using Stopwatch = System.Diagnostics.Stopwatch;


public class EntryPoint
{
    [RuntimeInitializeOnLoadMethod]
    static void OnApplicationStart()
    {
        SceneDirector.Create();
        UIManager.Create();
        AudioManager.Create();
        BlinkData.SetupDefault();

        var instance1 = StaticMonoBehaviour<MasterDataManager>.instance;
        var instance2 = StaticMonoBehaviour<UserDataManager>.instance;
        var instance3 = StaticMonoBehaviour<ApiDataManager>.instance;
        var instance4 = StaticMonoBehaviour<PurchaseManager>.instance;
    }
}
