/// <summary>
/// chara_id is always posted; name is dropped when null.
/// </summary>
public class UserInitRequestParam : RequestPack
{
	/// <summary>
	/// ユーザ名
	/// </summary>
    public string name
    {
        get;
        set;
    }

	/// <summary>
	/// キャラクターID
	/// </summary>
    public int chara_id
    {
        get;
        set;
    }
}
