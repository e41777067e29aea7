/*
 * Adds a chat line "name: text" in the sender's color, taking the sender from mGame.mPlayers by
 * ID. When the board's chat window isn't active in the hierarchy, it also shows the new-message
 * marker and plays the chat-received sound.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly
{
    public class ChatHandler : MonoBehaviour
    {
        public GameManager mGame;
        public GameObject mChatLogPrefab;
        public Transform mLogParent;
        public Transform mViewPort;
        public Transform mInActiveLogParent;
        public ScrollRect mScrollRect;
        public GameObject mNewChatRecievedObject;

        public void OnSendChat(int ID, string chatText)
        {
            Player player = mGame.mPlayers[ID];
            TextMeshProUGUI chatLine = Instantiate(mChatLogPrefab, mLogParent).GetComponent<TextMeshProUGUI>();
            chatLine.text = player.mName + ": " + chatText;
            chatLine.color = player.mColor;

            if (!mGame.mBoard.mBoardUI.mChatWindow.activeInHierarchy)
            {
                mNewChatRecievedObject.SetActive(true);
                AudioManager.instance.PlayChatRecieved();
            }
        }
    }
}
