/*
 * Covers a player whose money falls below zero. The trade button is disabled, and ending turns
 * with a debt brings up a window offering repayment or bankruptcy. Repaying clears the debt, while
 * bankruptcy changes the turn order and the final standings. Debt comes either from rent on a
 * developed tile or straight from DeductMoney, and the repay button is expected to be enabled when
 * mortgages can cover the debt, even exactly.
 */
using System.Linq;
using GARTAREN.Eleven.Monopoly;
using UnityEngine.UI;
using Xunit;
using Rules = GARTAREN.Eleven.Monopoly.Game;

namespace Tests
{
    public class DebtTests : GameTest
    {
        [Fact]
        public void ADebtIsRepaidByMortgagingBackToZero()
        {
            StartLocalGame(2);
            Own(0, 37, 39);
            Own(1, 1, 3);
            // Player 1 builds four houses and then a hotel on tile 3, passing 1 as the last
            // argument where player 0's builds pass 0. After buying 37 and 39, player 0 holds 250,
            // and a roll of 3 onto tile 3 costs 450, leaving -200.
            for (int i = 0; i < 4; i++) Game.OnBuildHousesAndHotel(TileAt(3), 3, 50, 50, 1, false, 1);
            Game.OnBuildHousesAndHotel(TileAt(3), 3, 0, 50, 0, true, 1);
            Roll(1, 2);
            Assert.Equal(250 - 450, P(0).mMoney);
            Assert.True(P(0).mIsInDebt);
            Assert.False(Game.mBoard.mBoardUI.mTradeButton.interactable);
            Assert.Equal(0.5f, Game.mBoard.mBoardUI.mTradeButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().alpha);
            // Player 0 ends the turn in debt and player 1 ends theirs. On player 0's next turn the
            // window opens showing the 200 owed.
            Run("tap GameManager GameManager.EndTurn", "tap GameManager GameManager.EndTurn");

            Assert.True(Game.mBoard.mBoardUI.mBankruptcyOrRepayWindow.activeSelf);
            Assert.True(Game.mCardManager.mOptions.mRepayDebt.GetComponent<Button>().interactable);
            Assert.Equal("$200", Game.mBankruptcy.mDebt.text);
            // Repaying closes the window but keeps the roll button disabled until the debt is
            // cleared.
            Run("tap GameManager GameManager.RepayDebt");
            Assert.False(Game.mBoard.mBoardUI.mBankruptcyOrRepayWindow.activeSelf);
            Assert.False(UI.mRollButton.enabled);

            // Mortgaging tile 39 brings the money to exactly 0, which counts as out of debt and
            // enables rolling again.
            Run("tap GameManager GameManager.MortgageMode", "tap 39 Tile.OnClick");
            Assert.Equal(0, P(0).mMoney);
            Assert.False(P(0).mIsInDebt);
            Assert.True(UI.mRollButton.enabled);
            // The paid-off notice may be showing or still queued behind another, so either state
            // passes.
            Assert.True(Game.mBoard.mBoardNotifications.mPaidOffDebt.mObject.activeSelf || Game.mBoard.mNotificationQueue.Any(n => n.type == BoardNotifications.NotificationType.PaidOffDebt));
            NoErrors();
        }

        [Fact]
        public void ADebtThatTheMortgagesCoverExactlyCanBeRepaid()
        {
            StartLocalGame(2);
            Own(0, 39);
            // Deducting the money plus tile 39's mortgage value leaves a debt equal to that value,
            // so one mortgage would bring the money to exactly 0.
            Game.DeductMoney(0, P(0).mMoney + TileAt(39).mCard.mProperty.mMortgageValue);
            Run("tap GameManager GameManager.EndTurn", "tap GameManager GameManager.EndTurn");
            Assert.True(Game.mCardManager.mOptions.mRepayDebt.GetComponent<Button>().interactable);
        }

        [Fact]
        public void BankruptcyReturnsThePropertiesAndTheLastPlayerWins()
        {
            StartLocalGame(3);
            Own(0, 1);
            // Player 0's debt is far beyond tile 1's mortgage, and player 1 owns nothing and is
            // 100 below zero.
            Game.DeductMoney(0, 1000);
            Game.DeductMoney(1, 1100);
            // The third end of turn brings play back to player 0, whose window shows repay
            // disabled.
            Run("tap GameManager GameManager.EndTurn", "tap GameManager GameManager.EndTurn", "tap GameManager GameManager.EndTurn");
            Assert.Equal(0, Game.GetActiveID());
            Assert.True(Game.mBoard.mBoardUI.mBankruptcyOrRepayWindow.activeSelf);
            Assert.False(Game.mCardManager.mOptions.mRepayDebt.GetComponent<Button>().interactable);

            Run("tap GameManager GameManager.DeclareBankruptcy");
            Assert.True(P(0).mIsBankrupt);
            Assert.Equal(Rules.Owner.Banker, TileAt(1).mTileOwner);
            Assert.Empty(P(0).mOwnedCards);
            Assert.Equal(1, Game.GetActiveID());
            Assert.Equal("Bankrupt", UI.mPlayerObject[0].mGameOverReasonText.text);

            // Player 1 also declares bankruptcy, leaving player 2 alone. The standings list the
            // last player left first and earlier bankruptcies lower.
            Run("tap GameManager GameManager.DeclareBankruptcy");
            Assert.True(UI.mWonGameScreen.activeSelf);
            Assert.True(Game.IsPostGame());
            string[] standings = UI.mWinEndGameParent.Cast<UnityEngine.Transform>()
                .Select(t => t.GetComponent<EndGamePlayerProfileHandler>())
                .Select(p => p.mStandingLabel.text + " " + p.mNameLabel.text).ToArray();
            Assert.Equal(new[] { "1st Player3", "2nd Player2", "3rd Player1" }, standings);
            Wait(3f);
            NoErrors();
        }

        [Fact]
        public void TurnsSkipABankruptPlayer()
        {
            StartLocalGame(3);
            // Player 1 goes bankrupt on its first turn, after which turns go 2, 0, 2, skipping 1.
            Game.DeductMoney(1, 1100);
            Run("tap GameManager GameManager.EndTurn");
            Run("tap GameManager GameManager.DeclareBankruptcy");
            Assert.Equal(2, Game.GetActiveID());
            Run("tap GameManager GameManager.EndTurn");
            Assert.Equal(0, Game.GetActiveID());
            Run("tap GameManager GameManager.EndTurn");
            Assert.Equal(2, Game.GetActiveID());
        }
    }
}
