/*
 * Spawns and times out the puzzle's visual effects. Each Play method instantiates a prefab under
 * this transform or under the UI container, places it and passes it to DestroyEffectObject, which
 * removes it after a random delay through AutoTimer. The Show methods only activate objects
 * already in the scene. Burst hands off to the required CurveParticleManager, and Start may swap
 * the event-point icon inside the chest item prefab before any chest effect copies it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(CurveParticleManager))]
public class PieceEffectManager : MonoBehaviour {
	[SerializeField] private GameObject SpriteEffectPrefab;
	[SerializeField] private GameObject AreaEffectPrefab;
	[SerializeField] private GameObject AreaMixEffectPrefab;
	[SerializeField] private GameObject ColorEffectPrefab;
	[SerializeField] private GameObject BombCreateEffectPrefab;

	[SerializeField] private Transform m_Dest;

	[SerializeField] private GameObject TimeEffectPrefab;
	[SerializeField] private GameObject TimeAdd;
	[SerializeField] private GameObject CoinEffectPrefab;
	[SerializeField] private GameObject ScoreEffectPrefab;

	[SerializeField] private GameObject ChestOpenEffect;
	[SerializeField] private GameObject ChestItemEffectPrefab;
	[SerializeField] private RectTransform UIEffectContainer;
	[SerializeField] private Camera UICamera;
	[SerializeField] private Camera GameCamera;

	private CurveParticleManager m_CurveMng;

	void Start() {
		m_CurveMng = GetComponent<CurveParticleManager>();
		// The icon is set only when the first event entry has reward_category 1 and a positive
		// icon_type; for icon_type 3 the resource name is "pointIcon3". Because the referenced
		// object is changed here, every chest item effect instantiated from it later shows that
		// icon.
		List<ApiData.EventInfo> eventInfo = (List<ApiData.EventInfo>)StaticMonoBehaviour<ApiDataManager>.instance.GetApiData( ApiDataEnum.EVENT_INFO );
		if(eventInfo != null && eventInfo.Count > 0 && eventInfo[0].reward_category == 1 && eventInfo[0].icon_type > 0){
			StaticMonoBehaviour<ResourceManager>.instance.SetupPuzzleBg( "pointIcon" + eventInfo[0].icon_type, ChestItemEffectPrefab.transform.FindChild("effect/Image/140").GetComponent<Image>());
		}
	}
	
	public void Burst( Vector3 origin, System.Action cb = null ) {
		// During fever nothing plays and cb is never invoked, so callers must not rely on it then.
		if( PuzzleManager.instance.IsFever ) {
			return;
		}
		
		m_CurveMng.Play( origin, m_Dest.position, cb );
	}

	public void PlaySpriteEffect( Vector3 position, int pieceIndex ) {
		var effect = GameObject.Instantiate( SpriteEffectPrefab );
		effect.transform.SetParent( this.transform );
		effect.transform.localPosition = position;

		var spriteEffect = effect.GetComponentInChildren<PieceSpriteEffect>();
		spriteEffect.Play( pieceIndex );

		// PieceSpriteEffect.OnDone may destroy this object first; the null check in
		// DestroyEffectObject covers that.
		DestroyEffectObject( effect, 1f, 1.5f);
	}

	public void PlayAreaBombEffect( Vector3 position, bool isMix = false ) {
		var effectPrefab = ( isMix ) ? AreaMixEffectPrefab : AreaEffectPrefab;
		var effect = GameObject.Instantiate( effectPrefab );
		effect.transform.SetParent( this.transform );
		effect.transform.localPosition = position;

		DestroyEffectObject( effect, 1.2f, 1.5f);
	}

	public void PlayColorEffect( Vector3 position ) {
		var effect = GameObject.Instantiate( ColorEffectPrefab );
		effect.transform.SetParent( this.transform );
		effect.transform.localPosition = position;

		DestroyEffectObject( effect, 0.8f, 1.1f);
	}

	public void PlayBombCreateEffect( Vector3 position ) {
		var effect = GameObject.Instantiate( BombCreateEffectPrefab );
		effect.transform.SetParent( this.transform );
		effect.transform.localPosition = position;

		DestroyEffectObject( effect, 0.6f, 1f );
	}


	public void ShowTimeEffect() {
		// Activates the referenced object in place; nothing in this class turns it off again.
		TimeEffectPrefab.SetActive( true );
	}

	public void ShowTimeAddEffect( int amount ) {
		// Toggling off and then on re-runs the components' OnEnable even when the object is
		// already showing.
		TimeAdd.SetActive( false );
		TimeAdd.SetActive( true );
		// Zero shows "+0", and -3 shows "-3" because the sign is joined to the absolute value.
		var sign = ( amount >= 0 ) ? "+" : "-";
		var text = TimeAdd.GetComponentInChildren<Text>();
		text.text = sign + Mathf.Abs( amount );
	}

	public void ShowCoinEffect() {
		CoinEffectPrefab.SetActive( true );
	}

	public void ShowScoreEffect() {
		ScoreEffectPrefab.SetActive( true );
	}

	public void PlayerChestOpenEffect( Vector3 localPosition, int type, int obj_kind ) {
		var effect = GameObject.Instantiate( ChestOpenEffect );
		effect.transform.SetParent( this.transform );
		effect.transform.localPosition = localPosition;

		// Types 1 to 3 show one of the three children and hide the other two; any other type
		// leaves them as they are in the prefab.
		switch( type ) {
			case 1 : Helper.FindChild( effect, "101_1" ).gameObject.SetActive( true );
					 Helper.FindChild( effect, "101_2" ).gameObject.SetActive( false );
					 Helper.FindChild( effect, "101_3" ).gameObject.SetActive( false );
					 break;
			case 2 : Helper.FindChild( effect, "101_2" ).gameObject.SetActive( true );
					 Helper.FindChild( effect, "101_1" ).gameObject.SetActive( false );
					 Helper.FindChild( effect, "101_3" ).gameObject.SetActive( false );
					 break;
			case 3 : Helper.FindChild( effect, "101_3" ).gameObject.SetActive( true );
					 Helper.FindChild( effect, "101_1" ).gameObject.SetActive( false );
					 Helper.FindChild( effect, "101_2" ).gameObject.SetActive( false );
				break;
		}

		var itemEffect = GameObject.Instantiate( ChestItemEffectPrefab );
		itemEffect.transform.SetParent( UIEffectContainer );
		itemEffect.transform.localScale = Vector3.one;
		// Converts the chest's world position through the game camera into the canvas that owns
		// UIEffectContainer, so the container's parent must carry a Canvas.
		itemEffect.transform.position = Helper.WorldPositionToUGUIPosition( this.GameCamera, UIEffectContainer.parent.GetComponent<Canvas>(), effect.transform.position );
		// Each kind enables one child named by its number, for example KIND_COIN enables "100";
		// other kinds enable none.
		switch ((ItemIcon)obj_kind) {
		case ItemIcon.KIND_COIN:
			Helper.FindChild( itemEffect, 100.ToString() ).SetActive( true );
			break;
		case ItemIcon.KIND_DIAMOND:
			Helper.FindChild( itemEffect, 120.ToString() ).SetActive( true );
			break;
		case ItemIcon.KIND_HEART:
			Helper.FindChild( itemEffect, 110.ToString() ).SetActive( true );
			break;
		case ItemIcon.KIND_EVENT_POINT:
			Helper.FindChild( itemEffect, 140.ToString() ).SetActive( true );
			break;
		case ItemIcon.KIND_CHARACTER:
			Helper.FindChild( itemEffect, 130.ToString() ).SetActive( true );
			break;
		}
		itemEffect.SetActive( true );

		DestroyEffectObject( effect, 1f, 1.2f);
		DestroyEffectObject( itemEffect, 1.1f, 1.3f );
	}

	public void PlayTargetScoreDownEffect( int enemyCount, string num ) {
		var _prefab = Resources.Load<GameObject>("Effects/TargetScoreDown");

		List<GameObject> downLists = new List<GameObject>();
		// Spawns one, two or three markers at fixed anchored positions; any other count spawns
		// nothing, and the loop below then sets no text.
		switch(enemyCount){
			case 1:
				downLists.Add( CreateUIEffectEffectObj( _prefab, new Vector2(-100, 350), 6f, 7f ) );
				break;
			case 2:
				downLists.Add( CreateUIEffectEffectObj( _prefab, new Vector2(-100, 350), 6f, 7f ) );
				downLists.Add( CreateUIEffectEffectObj( _prefab, new Vector2(-208, 350), 6f, 7f ) );
				break;
			case 3:
				downLists.Add( CreateUIEffectEffectObj( _prefab, new Vector2(-100, 350), 6f, 7f ) );
				downLists.Add( CreateUIEffectEffectObj( _prefab, new Vector2(-154, 382), 6f, 7f ) );
				downLists.Add( CreateUIEffectEffectObj( _prefab, new Vector2(-208, 350), 6f, 7f ) );
				break;
		}
		
		foreach(GameObject go in downLists){
			Helper.FindChild<Text>(go, "Text").text = num;
		}

	}

	private void DestroyEffectObject( GameObject effect, float minLiveTime, float maxLiveTime ) {
		// Random.Range with floats includes both ends, so lifetimes spread between min and max,
		// for example 1 to 1.5 s for sprite effects. The effect != null test uses Unity's
		// overloaded equality, so an object already destroyed elsewhere is skipped.
		StaticMonoBehaviour<AutoTimer>.instance.AddDelay( UnityEngine.Random.Range( minLiveTime , maxLiveTime ) , () =>
		{
			if( effect != null ) {
				UnityEngine.Object.DestroyImmediate( effect , true );
			}
		});
	}

	
	private GameObject CreateUIEffectEffectObj( GameObject _prefab, Vector2 position, float minLiveTime, float maxLiveTime) {
		var effect = GameObject.Instantiate( _prefab );
		effect.transform.SetParent( this.UIEffectContainer );
		// SetParent keeps world scale by default, which can change localScale under a scaled
		// canvas; resetting it to one keeps the prefab's size.
		effect.transform.localScale = Vector3.one;
		effect.GetComponent<RectTransform>().anchoredPosition = position;

		this.DestroyEffectObject( effect, minLiveTime, maxLiveTime);

		return effect;
	}
}
