/// <summary>
/// フレンドへの操作の種類を持つ
/// </summary>
public class SocialOptionDialogHandler
{
	/// <summary>
	/// オファーへの操作 (送信・送信済みの取り下げ・届いたオファーの拒否・承認)
	/// </summary>
	public enum OfferType
	{
		SEND,
		DELETE,
		CANCEL,
		APPROVAL
	}
}
