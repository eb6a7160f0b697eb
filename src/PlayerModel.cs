/*
 * Builds player character data for the avatar at the given position. TOP and BOTTOM take the
 * matching puzzle character, and any other index takes the front one. Evolve comes from the user's
 * owned copy of that character.
 */
using UnityEngine;

/// <summary>
/// プレイヤーのモデル
/// </summary>
public class PlayerModel : AvatarModel
{
	private int frontCharaId;

	public PlayerModel(int index) : base()
    {
        switch ((AvatarPosition)index)
        {
            case AvatarPosition.TOP:
                frontCharaId = UserDataManager.instance.Proxy.PuzzleCharacter.top.id;
                break;
            case AvatarPosition.BOTTOM:
                frontCharaId = UserDataManager.instance.Proxy.PuzzleCharacter.bottom.id;
                break;
            case AvatarPosition.FRONT:
            default:
                frontCharaId = UserDataManager.instance.Proxy.PuzzleCharacter.front.id;
                break;
        }

        ApiData.UserCharacter uChar = UserDataManager.instance.GetUserCharacterByMasterId(frontCharaId);

        data = new CharacterData();
        data.id = frontCharaId;
        data.name = "Player";
        data.flip = false;

        // With no owned copy found, evolve keeps its default.
        if (uChar != null)
        {
            data.evolve = uChar.evolution > 0;
        }
    }

    
}
