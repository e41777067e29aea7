/*
 * Tests online play by driving the game with text commands ("tap" a method, "set" a member, "key"
 * a key) and moving time forward with Wait, then checking screens, Photon state and the move
 * queue. FindOnlineMatch is the shared entry point: it leaves the game searching for a match on
 * the matchmaking screen. Most tests then wait 24 seconds, the time by which the first test sees
 * the game screen with AI in the seats no one took. Moves are checked through mPhotonQueue, which
 * holds pending calls, and mExecutedQueueList, which holds finished ones. Each entry is the call
 * name and its arguments joined by commas.
 */
using System;
using System.IO;
using System.Linq;
using GARTAREN.Eleven.Monopoly;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OnlineTests : GameTest
    {
        /// <summary>
        /// Starts as "Alice" and opens online play. The slider is set to the player count before
        /// UpdateSlider and OnPlay are tapped, so the search uses that count. With 3, for example,
        /// the match has seats P(0) to P(2).
        /// </summary>
        void FindOnlineMatch(int players)
        {
            StartWithProfile("Alice");
            Run("tap UIManager UIManager.StartOnlineMultiplayer",
                "set playerSlider Slider.value " + players,
                "tap mVersusPlayerScreen SelectPlayerController.UpdateSlider",
                "tap mVersusPlayerScreen SelectPlayerController.OnPlay");
        }

        [Fact]
        public void WhenNoOneComesTheFakePlayersFillTheMatchAndMovesGoThroughTheCallQueue()
        {
            FindOnlineMatch(3);
            // Two seconds in, the local side already holds the room as master client, and the
            // first remote seat still shows "?".
            Assert.True(UI.mMatchMakerScreen.activeSelf);
            Wait(2f);
            Assert.True(PhotonNetwork.inRoom);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal("?", Find<TextMeshProUGUI>("RemoteProfileName1").text);

            // At 12 seconds the second remote seat shows "Guest". At 24 seconds the game has
            // started in Photon offline mode, with the local player in seat 0 and AI in the other
            // seats.
            Wait(10f);
            Assert.Equal("Guest", Find<TextMeshProUGUI>("RemoteProfileName2").text);
            Wait(12f);
            Assert.True(UI.mGameScreen.activeSelf);
            Assert.True(PhotonNetwork.offlineMode);
            Assert.Equal("Alice", P(0).mName);
            Assert.True(P(0).IsPlayer() && P(1).IsAI() && P(2).IsAI());
            Assert.Equal(0, Game.GetActiveID());

            // A roll tapped in the UI goes through the call queue. The piece starts on tile 0, so
            // it lands on the tile numbered by the dice sum: 3 and 4 put it on tile 7.
            Run("tap GameManager GameManager.OnRollDice");
            Assert.StartsWith("OnRollDice,", Game.mPhoton.mExecutedQueueList.Last());
            int moved = Game.mRollOnDice1 + Game.mRollOnDice2;
            WaitForTheMove(moved);
            Assert.Equal(moved, P(0).mPiece.GetTileID());
            Wait(4f);
            Assert.Empty(Game.mPhoton.mPhotonQueue);
            NoErrors();
        }

        [Fact]
        public void TheCallQueueRunsOneJobAtATimeInOrder()
        {
            FindOnlineMatch(2);
            Wait(24f);
            // The RPC methods are called directly with mIsLocalPlayerMove set. Both calls are
            // queued at once, with the roll at the front.
            Game.mIsLocalPlayerMove = true;
            Game.mPhoton.OnRollDice_RPC(1, 3, false);
            Game.mPhoton.OnEndTurn_RPC(false, false);
            Assert.Equal(2, Game.mPhoton.mPhotonQueue.Count);
            Assert.StartsWith("OnRollDice,", Game.mPhoton.mPhotonQueue.Peek());
            // One second later the turn is still 0 and both entries are still queued, so the
            // end-turn call waits while the roll is being played out.
            Wait(1f);
            Assert.Equal(0, Game.GetActiveID());
            Assert.Equal(2, Game.mPhoton.mPhotonQueue.Count);
            // By 3 seconds the piece is on tile 4 (1 + 3), the turn has passed to player 1, and
            // the two entries ran in the order they were sent. Booleans are recorded as "False".
            Wait(2f);
            Assert.Equal(4, P(0).mPiece.GetTileID());
            Assert.Equal(1, Game.GetActiveID());
            Assert.Empty(Game.mPhoton.mPhotonQueue);
            Assert.Equal(new[] { "OnRollDice,1,3,False", "OnEndTurn,False,False" }, Game.mPhoton.mExecutedQueueList.TakeLast(2));
        }

        [Fact]
        public void AnIdleTurnEndsWhenTheRoundTimeRunsOutAndTheThirdPutsThePlayerOut()
        {
            FindOnlineMatch(2);
            Wait(24f);
            Assert.Equal(0, Game.GetActiveID());
            // With no input for 31 seconds, an "OnTimeOut," call runs and the turn passes to
            // player 1.
            Wait(31f);
            Assert.Equal(1, Game.GetActiveID());
            Assert.Contains(Game.mPhoton.mExecutedQueueList, call => call.StartsWith("OnTimeOut,"));

            // Waits at most 300 seconds until the idle player 0 goes bankrupt. Whenever the
            // auction window is open with mCurrentBidSessionID at 0, it taps Fold so an auction
            // cannot hold the loop.
            for (int i = 0; i < 300 && !P(0).mIsBankrupt; i++)
            {
                if (Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf && Game.mAuctionHouse.mCurrentBidSessionID == 0) Run("tap GameManager GameManager.Fold");
                Wait(1f);
            }
            // The player who was put out is marked bankrupt with the reason "Kicked", and the
            // lost-game screen shows the disconnect message.
            Assert.True(P(0).mIsBankrupt);
            Assert.Equal("Kicked", UI.mPlayerObject[0].mGameOverReasonText.text);
            Assert.True(UI.mLostGameScreen.activeSelf);
            Assert.Contains("You were disconnected from the game", Host.Program.Screen("mLostGameScreen"));
        }

        [Fact]
        public void ATimeOutOnThePayOrTakeAChanceWindowLeavesTheNextSaleOffered()
        {
            FindOnlineMatch(2);
            Wait(24f);
            OnTop(Game.mCardManager.mCommunityChestCards, 2);
            // From tile 14, a roll of 1 + 2 lands on tile 17, and the pay-or-take-a-chance window
            // opens.
            PlacePiece(14);
            Game.mIsLocalPlayerMove = true;
            Game.mPhoton.OnRollDice_RPC(1, 2, false);
            Wait(5f);
            Assert.True(Game.mBoard.mBoardUI.mPayOrTakeChanceWindow.activeSelf);
            // The first loop waits up to 90 seconds for the window to time out and the turn to
            // leave player 0. The second loop waits up to 90 seconds for the turn to come back,
            // folding any auction on the way.
            for (int i = 0; i < 90 && Game.GetActiveID() == 0; i++) Wait(1f);
            for (int i = 0; i < 90 && Game.GetActiveID() != 0; i++)
            {
                if (Game.mBoard.mBoardUI.mAuctionHouseWindow.activeSelf && Game.mAuctionHouse.mCurrentBidSessionID == 0) Run("tap GameManager GameManager.Fold");
                Wait(1f);
            }
            // From tile 34 the same roll lands on tile 37. The buy button must show there, so the
            // earlier time-out left no window blocking the sale.
            PlacePiece(34);
            Game.mIsLocalPlayerMove = true;
            Game.mPhoton.OnRollDice_RPC(1, 2, false);
            Wait(5f);
            Assert.True(Game.mCardManager.mOptions.mBuySiteButton.activeSelf);
        }

        [Fact]
        public void LeavingTheQueueGoesBackToThePlayersScreen()
        {
            FindOnlineMatch(3);
            Wait(3f);
            // Leaving the queue three seconds in returns to the player-count screen and leaves the
            // room. Waiting 20 more seconds shows that the dropped search never starts a game.
            Run("tap UIManager UIManager.LeaveMMQueue");
            Assert.True(UI.mVersusPlayerScreen.activeSelf);
            Assert.False(UI.mMatchMakerScreen.activeSelf);
            Assert.False(PhotonNetwork.inRoom);
            Wait(20f);
            Assert.False(UI.mGameScreen.activeSelf);

            // The player-count screen is already open, so a new search only needs the slider and
            // Play, here with 4 players.
            Run("set playerSlider Slider.value 4",
                "tap mVersusPlayerScreen SelectPlayerController.UpdateSlider",
                "tap mVersusPlayerScreen SelectPlayerController.OnPlay");
            Wait(24f);
            Assert.True(UI.mGameScreen.activeSelf);
            NoErrors();
        }

        [Fact]
        public void WithoutInternetTheNoInternetScreenShows()
        {
            StartWithProfile("Alice");
            // Reachability is set to NotReachable before online play is chosen. The no-internet
            // screen then replaces the player-count screen.
            Application.internetReachability = NetworkReachability.NotReachable;
            Run("tap UIManager UIManager.StartOnlineMultiplayer");
            Assert.True(UI.mNoInternetScreen.activeSelf);
            Assert.False(UI.mVersusPlayerScreen.activeSelf);
        }

        [Fact]
        public void APrivateRoomGetsACodeWaitsForPlayersAndSharesTheInvitation()
        {
            StartWithProfile("Alice");
            Run("tap UIManager UIManager.StartPrivateOnlineMultiplayer", "tap GameManager GameManager.OnCreateRoom",
                "set playerSlider Slider.value 4", "tap mVersusPlayerScreen SelectPlayerController.UpdateSlider",
                "tap mVersusPlayerScreen SelectPlayerController.OnPlay");
            // In a private room the Play button reads "SET". After one second the room has a
            // four-digit code from 1111 to 9999, which is also the Photon room name.
            Assert.Equal("SET", UI.mSelectPlayerController.mPlayText.text);
            Wait(1f);
            int code = Game.mRoomCode;
            Assert.InRange(code, 1111, 9999);
            Assert.True(UI.mRoomCreatedScreen.activeSelf);
            Assert.Equal("Room Code: " + code, UI.mPrivateRoomCreatedController.mRoomCodeLabel.text);
            Assert.Equal(code.ToString(), PhotonNetwork.room.Name);

            // Once the creator joins, the waiting screen counts the creator as 1 of the 4 chosen
            // players.
            Run("tap GameManager GameManager.OnCreatorJoinRoom");
            Assert.True(UI.mWaitingForOthersScreen.activeSelf);
            Assert.Equal("Players joined: 1/4", UI.mWaitingController.mPlayersJoinedLabel.text);

            // Console output is captured so the text that ShareCode prints can be checked. The
            // finally block restores the console even if the command fails.
            var printed = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(printed);
            try { Run("tap UIManager UIManager.ShareCode"); }
            finally { Console.SetOut(stdout); }
            Assert.Contains("Room Code " + code, printed.ToString());
            Assert.Contains("Business", printed.ToString());

            // Escape leaves the room and returns to the create-or-join screen.
            Run("key Escape");
            Assert.True(UI.mCreateOrJoinRoomScreen.activeSelf);
            Assert.False(PhotonNetwork.inRoom);
            NoErrors();
        }

        [Fact]
        public void JoiningACodeNoRoomHasShowsTheInvalidCodeScreen()
        {
            StartWithProfile("Alice");
            Run("tap UIManager UIManager.StartPrivateOnlineMultiplayer", "tap GameManager GameManager.OnJoinPrivateRoom");
            Assert.True(UI.mJoinPrivateRoomScreen.activeSelf);
            // Joining a code first shows the joining screen. One second later, with no room for
            // code 4321, the invalid-code screen shows that code.
            Run("tap GameManager GameManager.OnJoinPrivateRoom 4321");
            Assert.True(UI.mJoiningRoomScreen.activeSelf);
            Wait(1f);
            Assert.True(UI.mInvalidRoomCodeScreen.activeSelf);
            Assert.Equal("Room Code: 4321", UI.mInvalidRoomController.mRoomCodeLabel.text);
            NoErrors();
        }

        [Fact]
        public void ChatLinesCarryTheSendersNameAndMarkNewChatWhileTheWindowIsClosed()
        {
            FindOnlineMatch(2);
            Wait(24f);
            // A sent message becomes the first line under mLogParent, written as "sender: text" in
            // the sender's piece colour. The chat window is closed, so the new-chat marker lights
            // up.
            Run("tap GameManager GameManager.SendChat hello");
            ChatHandler chat = Game.mChatHandler;
            TextMeshProUGUI line = chat.mLogParent.GetChild(0).GetComponent<TextMeshProUGUI>();
            Assert.Equal("Alice: hello", line.text);
            Assert.Equal(P(0).mColor, line.color);
            Assert.True(chat.mNewChatRecievedObject.activeSelf);

            // Opening the chat board puts mLogParent under mViewPort, which makes the earlier line
            // visible. A second message adds a second line.
            Run("tap Board Board.DisplayChatBoard");
            Assert.True(Game.mBoard.mBoardUI.mChatWindow.activeSelf);
            Assert.Equal(chat.mViewPort, chat.mLogParent.parent);
            Assert.True(line.gameObject.activeInHierarchy);
            Run("tap GameManager GameManager.SendChat again");
            Assert.Equal(2, chat.mLogParent.childCount);

            // Closing the chat board also clears the new-chat marker.
            Run("tap Board Board.CloseChatBoard");
            Assert.False(Game.mBoard.mBoardUI.mChatWindow.activeSelf);
            Assert.False(chat.mNewChatRecievedObject.activeSelf);
            NoErrors();
        }
    }
}
