/// <summary>
/// キャラボイスのクリップ名 "VFX_{ControlId}_{Rarity}_{Spot}" を作るための値 (AudioConstants.GlobalVFX)
/// </summary>
public struct GlobalVFXParam
{
	public int ControlId;
	public VOICE_RARITY Rarity;
	public VOICE_SPOT Spot;
}
