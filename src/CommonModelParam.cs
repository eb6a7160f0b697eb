/// <summary>
/// CommonModel がキャラクターを探す方法
/// </summary>
public enum COMMON_MODEL_REF
{
	/// <summary>フロントキャラ一覧の並び順</summary>
	INDEX,
	/// <summary>ユーザーキャラのマスターID</summary>
	CHARACTER_ID,
	/// <summary>マスターID（ユーザーキャラを持たなくてもよい）</summary>
	MASTER_ID,
}

/// <summary>
/// 汎用アバターの読み込み設定。値渡しなので、渡した後に呼び出し元で書き換えても読み込みには効かない
/// </summary>
public struct CommonModelParam
{
	public int index;
	public COMMON_MODEL_REF refParam;
	public AvatarType type;
	public float size;
	public bool evolve;
	public bool normalize;
}
