/*
 * Holds references to a pawn image and a debt label; it has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BankruptcyController : MonoBehaviour {
    public Image mPawn;
    public TextMeshProUGUI mDebt;
}
