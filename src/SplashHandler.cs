using System.Collections;
using UnityEngine;

/// <summary>Class <c>SplashHandler</c> スプラッシュからタイトルへの処理クラス</summary>
public class SplashHandler : MonoBehaviour
{
    /// <summary>
    /// <para>スプラッシュからタイトルへ画面を遷移させる</para>
    /// </summary>
    private IEnumerator Start()
    {
        //１フレームすると、リファレンスが取れなくて落ちてしまうので
        yield return new WaitForSeconds(0.1f);
        // sceneの切り替え
        SceneDirector.instance.NextScene(Scenes.START);
    }
}
