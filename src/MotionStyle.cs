/// <summary>
/// モーションのバリエーション。数値がクリップ名 "&lt;type&gt;_&lt;style&gt;" の後半になる
/// (負けモーションは 0〜2 を数値で指定する)
/// </summary>
public enum MotionStyle
{
	DEFAULT = 0,
}
