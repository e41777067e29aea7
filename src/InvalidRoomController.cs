/*
 * Shows a room code as "Room Code: " followed by the number.
 */
using UnityEngine;
using TMPro;

public class InvalidRoomController : MonoBehaviour
{
    public TextMeshProUGUI mRoomCodeLabel;

    public void SetRoomCode(int roomCode)
    {
        mRoomCodeLabel.text = "Room Code: " + roomCode;
    }
}
