/// <summary>
/// ストア課金のマネージャー
/// </summary>
public class PurchaseManager : StaticMonoBehaviour<PurchaseManager>
{
}
