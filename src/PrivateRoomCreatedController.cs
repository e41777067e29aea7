/*
 * Shows the created room's code as "Room Code: " followed by the number.
 */
using UnityEngine;
using TMPro;

public class PrivateRoomCreatedController : MonoBehaviour
{
    public TextMeshProUGUI mRoomCodeLabel;

    public void SetRoomCode(int roomCode)
    {
        mRoomCodeLabel.text = "Room Code: " + roomCode;
    }
}
