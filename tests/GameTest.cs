using System;
using System.Collections.Generic;
using System.IO;
using GARTAREN.Eleven.Monopoly;
using UnityEngine;
using TileTypes = GARTAREN.Eleven.Monopoly.Game.TileTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the program as the start does, with a preferences file of the test's own, and taps as a user.</summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Each test instance has its own preferences file, so saved settings never carry over
        /// between tests. Dispose deletes it.
        /// </summary>
        protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "monopoly-test-" + Guid.NewGuid().ToString("N") + ".json");
        protected readonly List<string> Errors = new List<string>();
        protected readonly List<string> Logs = new List<string>();

        /// <summary>
        /// The log event is static, so the handler must be removed in Dispose or earlier tests
        /// would keep collecting messages.
        /// </summary>
        protected GameTest() { Application.logMessageReceived += OnLog; }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            File.Delete(Prefs);
        }

        void OnLog(string text, string stack, LogType type)
        {
            Logs.Add(text);
            // Only errors and exceptions fail NoErrors. Warnings go to Logs alone.
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
        }

        protected void Start(string edition = "Business")
        {
            Host.Program.Begin(edition, Prefs);
            // A single frame lets startup run before the first command is executed.
            Frames.Step();
        }

        protected void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                string output = Host.Program.Execute(command);
                // Execute reports failure through its output prefix rather than by throwing. The
                // assertion message names the failing command.
                Assert.False(output.StartsWith("error") || output.StartsWith("unknown"), command + ": " + output);
            }
        }

        protected static T Find<T>(string name) where T : Component { return Host.Program.Find<T>(name); }
        protected static void Wait(float seconds) { Frames.Run(seconds); }
        /// <summary>
        /// These are looked up again on every access, so after a second Start they refer to the new
        /// objects.
        /// </summary>
        protected static GameManager Game { get { return Find<GameManager>("GameManager"); } }
        protected static UIManager UI { get { return Find<UIManager>("UIManager"); } }

        /// <summary>A first start, with the guest profile made on the profile screen.</summary>
        protected void StartWithProfile(string name = "Alice", string edition = "Business")
        {
            Start(edition);
            Run("tap UIManager UIManager.OnSetupProfile",
                "set mNameInputField TMP_InputField.text " + name,
                "tap mProfileScreen ProfileHandler.OnDoneComplete");
        }

        protected void NoErrors() { Assert.Empty(Errors); }

        /// <summary>From the title: the mode's players screen, the slider at that count, Play; waits out the opening animation.</summary>
        protected void StartGame(string mode, int players, string edition = "Business")
        {
            StartWithProfile("Alice", edition);
            Run("tap UIManager UIManager." + mode,
                "set playerSlider Slider.value " + players,
                "tap mVersusPlayerScreen SelectPlayerController.UpdateSlider",
                "tap mVersusPlayerScreen SelectPlayerController.OnPlay");
            Wait(7f);
        }

        protected void StartLocalGame(int players, string edition = "Business") { StartGame("StartLocalMultiplayer", players, edition); }

        /// <summary>The active player rolls these dice (as GameManager.OnRollDice does, with the dice chosen) and the piece moves.</summary>
        protected void Roll(int die1, int die2)
        {
            // OnRollDisplay is called directly, so the local-move flag is set first.
            Game.mIsLocalPlayerMove = true;
            Game.OnRollDisplay(die1, die2);
            // For a roll of 1 and 2 this waits 1 + 0.3 × 3 = 1.9 s of frames.
            WaitForTheMove(die1 + die2);
        }

        /// <summary>Runs frames until a piece moving that many tiles has landed, before a card it draws plays out.</summary>
        protected static void WaitForTheMove(int tiles) { Wait(1f + 0.3f * tiles); }

        protected static Player Active { get { return Game.mPlayers[Game.GetActiveID()]; } }
        protected static Player P(int index) { return Game.mPlayers[index]; }
        protected static Tile TileAt(int index) { return Game.mBoard.mTiles[index]; }

        /// <summary>The player buys these tiles from the bank at their price, as a buy does.</summary>
        protected static void Own(int player, params int[] tiles)
        {
            foreach (int tile in tiles)
            {
                // The buy methods act on the current tile, so it is set before each purchase.
                Game.SetCurrentTileID(tile);
                switch (TileAt(tile).mTileType)
                {
                    case TileTypes.City: Game.OnBuySite(player); break;
                    case TileTypes.Station: Game.OnBuyStation(player); break;
                    // Any other tile type is bought as a utility, so only purchasable tiles should
                    // be passed.
                    default: Game.OnBuyUtility(player); break;
                }
            }
        }

        /// <summary>Puts that card on top of the deck, refilling the decks first where it was drawn.</summary>
        protected static void OnTop(List<Card> deck, int id)
        {
            if (!deck.Exists(c => c.mCardID == id))
            {
                Game.mCardManager.RefillChanceCards();
                Game.mCardManager.RefillCommunityCards();
            }
            Card card = deck.Find(c => c.mCardID == id);
            // Removing the card before inserting it keeps a single copy in the deck.
            deck.Remove(card);
            deck.Insert(0, card);
        }

        /// <summary>Moves the active player's piece to a tile without passing GO, as a jump on the board.</summary>
        protected static void PlacePiece(int tile)
        {
            Piece piece = Active.mPiece;
            // Both the tile id and the transform parent change, so the next move starts from here
            // and the piece is shown here.
            piece.SetTileID(tile);
            piece.pieceTrans.SetParent(TileAt(tile).mTileContents);
        }
    }
}
