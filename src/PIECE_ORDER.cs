/// <summary>
/// 入れ替え時の役割. The value indexes Piece's scale table (1, 1.15, 0.85).
/// </summary>
public enum PIECE_ORDER
{
	NONE = 0,
	SOURCE = 1,
	DESTINATION = 2
}
