/// <summary>
/// EffectButton のクリック演出が終わった時のコールバック。押されたボタンを受け取る
/// </summary>
public delegate void OnEffectButtonClick(EffectButton button);
