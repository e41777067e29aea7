/*
 * Holds an array of piece objects; its Awake method does nothing.
 */
using UnityEngine;

public class ShopManager : MonoBehaviour {
  public GameObject[] mPieces;

  void Awake() {
  }
}
