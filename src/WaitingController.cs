/*
 * Writes a room code and a joined/maximum player count, such as 3/4, into two labels.
 */
using UnityEngine;
using TMPro;

public class WaitingController: MonoBehaviour
{
    public TextMeshProUGUI mRoomCodeLabel;
    public TextMeshProUGUI mPlayersJoinedLabel;

    public void SetRoomCode(int roomCode)
    {
        mRoomCodeLabel.text = "Room Code: " + roomCode;
    }

    public void SetPlayerJoined(int count, int max)
    {
        mPlayersJoinedLabel.text = "Players joined: " + count + "/" + max;
    }
}
