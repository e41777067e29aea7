/*
 * Shows a timed notification panel for game events. Each public Show method fills the labels for
 * its event and ends in Show, which activates the panel and runs a coroutine on the given Board
 * that waits mShowTime seconds, hides the panel, then calls the completion callback if one was
 * given. Methods that name a player go through ShowPlayer, which sets the name, tab colour and
 * amount; labels a method does not set keep what an earlier notification wrote.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GARTAREN.Eleven.Monopoly
{
    public class NotificationController : MonoBehaviour
    {
        public GameObject mObject;
        public TextMeshProUGUI mTitle;
        public TextMeshProUGUI mPlayerName;
        public Image mPlayerTab;
        public TextMeshProUGUI mOtherPlayerName;
        public Image mOtherPlayerTab;
        public TextMeshProUGUI mAmount;
        public TextMeshProUGUI mCardText;
        /// <summary>
        /// Seconds the panel stays visible before it hides and calls back.
        /// </summary>
        public float mShowTime = 1.5f;

        public void ShowBoughtSite(Board board, string name, Color color, int cost, Card card, string text, AnimateComplete onComplete)
        {
            mTitle.text = text;
            mCardText.text = card.mProperty.mName;
            ShowPlayer(board, name, color, cost, onComplete);
        }

        public void ShowPaidRent(Board board, string name, Color color, int cost, string ownerName, Color ownerColor, AnimateComplete onComplete)
        {
            mOtherPlayerName.text = ownerName;
            mOtherPlayerTab.color = ownerColor;
            ShowPlayer(board, name, color, cost, onComplete);
        }

        /// <summary>
        /// These pass a cost of 0, so the amount label is cleared.
        /// </summary>
        public void ShowPaidOffDebt(Board board, string name, Color color, AnimateComplete onComplete) { ShowPlayer(board, name, color, 0, onComplete); }
        public void ShowOverspeeding(Board board, string name, Color color, AnimateComplete onComplete) { ShowPlayer(board, name, color, 0, onComplete); }
        public void ShowGoToJail(Board board, string name, Color color, AnimateComplete onComplete) { ShowPlayer(board, name, color, 0, onComplete); }
        public void ShowJustVisiting(Board board, string name, Color color, AnimateComplete onComplete) { ShowPlayer(board, name, color, 0, onComplete); }
        public void ShowTaxPaid(Board board, string name, Color color, int cost, AnimateComplete onComplete) { ShowPlayer(board, name, color, cost, onComplete); }
        public void ShowPaidFine(Board board, string name, Color color, int cost, AnimateComplete onComplete) { ShowPlayer(board, name, color, cost, onComplete); }
        public void ShowUsedCard(Board board, string name, Color color, int cost, AnimateComplete onComplete) { ShowPlayer(board, name, color, cost, onComplete); }
        public void ShowBankruptcy(Board board, string name, Color color, int cost, AnimateComplete onComplete) { ShowPlayer(board, name, color, cost, onComplete); }

        public void ShowTraded(Board board, string name, Color color, string otherName, Color otherColor, List<int> tradeValues, AnimateComplete onComplete)
        {
            mOtherPlayerName.text = otherName;
            mOtherPlayerTab.color = otherColor;
            // tradeValues needs at least four entries; e.g. {2, 1, 50, 0} reads as 1 card(s) plus
            // 50 for 2 card(s) plus 0, each sum prefixed with MonopolyConstants.Currency.
            mCardText.text = tradeValues[1] + " card(s) + " + MonopolyConstants.Currency + tradeValues[2] + " for "
                + tradeValues[0] + " card(s) + " + MonopolyConstants.Currency + tradeValues[3];
            ShowPlayer(board, name, color, 0, onComplete);
        }

        public void ShowChance(Board board, Card card, AnimateComplete onComplete)
        {
            // Chance and Community Chest name no player, so the player labels keep their previous
            // values.
            mCardText.text = card.tileName.text;
            Show(board, onComplete);
        }

        public void ShowCommunityChest(Board board, Card card, AnimateComplete onComplete)
        {
            mCardText.text = card.tileName.text;
            Show(board, onComplete);
        }

        private void ShowPlayer(Board board, string name, Color color, int cost, AnimateComplete onComplete)
        {
            mPlayerName.text = name;
            mPlayerTab.color = color;
            // A cost of 200 shows MonopolyConstants.Currency followed by 200; zero shows nothing.
            mAmount.text = cost == 0 ? string.Empty : MonopolyConstants.Currency + cost;
            Show(board, onComplete);
        }

        private void Show(Board board, AnimateComplete onComplete)
        {
            mObject.SetActive(true);
            // The coroutine belongs to the board, so it runs only while the board's object stays
            // active, as Unity stops a behaviour's coroutines when its object is deactivated.
            board.StartCoroutine(HideAfterShowTime(onComplete));
        }

        private IEnumerator HideAfterShowTime(AnimateComplete onComplete)
        {
            // Each Show starts its own timer, so with overlapping notifications the first timer to
            // expire hides the panel.
            yield return new WaitForSeconds(mShowTime);
            mObject.SetActive(false);

            // A null callback is allowed and simply skipped.
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
