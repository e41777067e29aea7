/*
 * Holds a board token's owner, its current tile index behind GetTileID and SetTileID, and the UI
 * images whose two sprites SetSkin swaps together.
 */
using GARTAREN.Eleven.Monopoly;
using static GARTAREN.Eleven.Monopoly.Game;
using UnityEngine;
using UnityEngine.UI;

public class Piece : MonoBehaviour {
	public Owner PieceOwner;
	int mTileID;
	public Image pieceColor;
	public Transform pieceTrans;
	public GameObject pieceObject;
	public Image piecePart1;
	public Image piecePart2;
	public GameManager mGame;

	public int GetTileID () {
		return mTileID;
	}

	public void SetTileID (int i) {
		mTileID = i;
	}

	public void SetSkin (Sprite pieceShape, Sprite pieceShade) {
		piecePart1.sprite = pieceShape;
		piecePart2.sprite = pieceShade;
	}
}
