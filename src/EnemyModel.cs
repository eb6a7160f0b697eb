/*
 * Builds the enemy's character data from the user proxy's enemy list at the given index. Flip
 * comes from the master character and is false when that character is not found. Evolve comes from
 * evolution > 0, and the attack interval is fixed at 6.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 敵アバター情報
/// </summary>
public class EnemyModel : AvatarModel 
{
	/// <summary>
	/// 敵情報データ
	/// </summary>
	public ApiData.EnemyData enemyData;

	public EnemyModel(int index) : base()
	{
        enemyData = (UserDataManager.instance.Proxy.Enemies)[index];

        data = new CharacterData();

	    bool flip = false;
	    var charaData = MasterDataManager.instance.GetCharaById(enemyData.chara_id);
        if(charaData != null)
        {
            flip = charaData.flip > 0;
        }
		
        data.id = enemyData.chara_id;
        data.flip = flip;
        data.evolve = enemyData.evolution > 0;
        data.name = "Enemy";
        data.attackTime = 6;
	}
}
