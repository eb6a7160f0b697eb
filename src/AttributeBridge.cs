/*
 * Base for skills keyed to the casting character's attribute color, which is stored in
 * m_AttributeColor as a PIECE_TYPE.
 */
using UnityEngine;

public class AttributeBridge : SkillBridge {

	protected PIECE_TYPE m_AttributeColor;

	public AttributeBridge()
	{
		PrepareAttributeColor ();
	}

	protected void PrepareAttributeColor()
	{
		// The front character is the default; bottom or top is used only when m_PlayerIndex maps
		// to that slot and the slot is filled.
		int characterId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.front.id;
		switch ((AvatarPosition)m_PlayerIndex)
		{
		case AvatarPosition.BOTTOM:

			if(StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom != null)
			{
				characterId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.bottom.id;
			}

			break;
		case AvatarPosition.TOP:

			if(StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top != null)
			{
				characterId = StaticMonoBehaviour<UserDataManager>.instance.Proxy.PuzzleCharacter.top.id;
			}

			break;
		}

		MasterData.CharacterMaster master = StaticMonoBehaviour<MasterDataManager>.instance.GetCharaById(characterId);
		// Once m_AttributeColor is PIECE_TYPE.COLOR, as ColorBomb sets after this constructor
		// runs, later calls keep it instead of loading the character's attribution.
		if (m_AttributeColor != PIECE_TYPE.COLOR)
		{
			m_AttributeColor = (PIECE_TYPE)master.attribution;
		}
	}
}
