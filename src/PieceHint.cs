/*
 * Relays OnHintDone to the linked Piece, hiding that piece's hint object.
 */
using UnityEngine;

public class PieceHint : MonoBehaviour {
	public Piece piece;

	public void OnHintDone() {
		piece.StopHint();
	}
}
