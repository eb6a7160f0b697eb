/*
 * Shows a friend's training profile and their list of training achievements. Init reads friendData
 * from the popup data and fills in level, character level, high score, name and thumbnail. It then
 * starts a coroutine that requests the achievement list from the server and hands each entry to
 * TrainingAchivementList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopupTrainingAchivement: UIPopup {

	[SerializeField]
	private Image icon;					// アイコン
	
	[SerializeField]
	private NumberManager  LevelNum;			// Lvの数値表示
	
	[SerializeField]
	private NumberManager  charaNum;			// キャラLvの数値表示
	
	[SerializeField]
	private NumberManager  scoreNum;			// ハイスコア数値表示
	
	[SerializeField]
	private Text  txtName;				// ネーム表示
	
	[SerializeField]
	private TrainingAchivementList AchivementList;			// list部分

	public override void Init(Dictionary<string, object> _Data, System.Action<object> _CallBackOnDone)
	{
		base.Init( _Data, _CallBackOnDone );

		// friendData is read as a TrainingRelationList, and its friend_id drives the achievement
		// request.
		ApiData.TrainingRelationList friendData = _Data["friendData"] as ApiData.TrainingRelationList;

		int friendId=friendData.friend_id;
		
		SetFraiendData(friendData);


		// 達成状況リストを設定する
		StartCoroutine(SetAchivementData(friendId));

	}

	// 成長値をもらったフレンドデータ設定
	void SetFraiendData(ApiData.TrainingRelationList data)
	{
		LevelNum.Value=data.level;
		charaNum.Value=data.front_chara_level;
		txtName.text=data.name;
		scoreNum.Value = data.high_score;


		// The thumbnail is set only once the ResourceManager singleton exists; otherwise the icon
		// keeps its current image.
		if (StaticMonoBehaviour<ResourceManager>.isInstantiated)
		{
			StaticMonoBehaviour<ResourceManager>.instance.SetupFrontThumbnailById(data.front_chara_id,  data.isEvole,  icon);
		}
	}

	/// <summary>
	/// トレーニング達成状況リストデータを取得 渡す
	/// </summary>
	/// <returns></returns>
	IEnumerator SetAchivementData(int friendId)
	{
		var packetNumber=UserDataManager.instance.RequestTrainingAchivement(friendId);

		// Polls every 0.3 seconds until UserDataManager has no request in flight, then waits for
		// the end of the frame before checking the packet.
		while ( UserDataManager.instance.IsBusy ) {
			yield return new WaitForSeconds( 0.3f );
		}
		yield return new WaitForEndOfFrame();
		
		// A failed packet is only logged, and the list is still read from the proxy afterwards.
		if ( !HTTP.PacketSuccession( packetNumber ) ) {
			Debug.LogError( string.Format( "Error") ) ;
		}

		// 通信成功
		List<ApiData.TrainingAchivement> serverData= UserDataManager.instance.Proxy.TrainingAchivementList;
		
		// A null list ends the coroutine with nothing added.
		if (serverData==null) {
			yield break;
		}

		for (int i=0; i < serverData.Count; i++) {
			AchivementList.CreateData (serverData[i]);
		}
	}

}
