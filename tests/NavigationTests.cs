/*
 * Covers the screens outside a game: the profile screen's social log-in, and sound settings kept
 * across a restart through the per-test preferences file. It also covers the back key from the
 * title down to pause, and the update prompt driven by a remote version value. Most tests drive
 * the in-process host with commands. The last one writes the same commands to a separate host
 * process and checks what it prints, with settings taken from environment variables.
 */
using System;
using System.Diagnostics;
using System.IO;
using GARTAREN.Eleven.Monopoly;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class NavigationTests : GameTest
    {
        [Fact]
        public void FacebookLogInIsRefusedAndTheProfileStaysAGuestOne()
        {
            Start();
            // The log-in is expected to be refused, leaving the guest state: no log-in flag, Done
            // still usable and the log-in button shown.
            Run("tap UIManager UIManager.OnSetupProfile", "tap mProfileScreen ProfileHandler.OnFacebookLogin");
            ProfileHandler profile = UI.mProfileHandler;
            Assert.False(profile.mIsFacebookLogin);
            Assert.True(profile.mDoneButton.enabled);
            Assert.True(profile.mLoginButton.activeSelf);

            // Logging out after a refused log-in changes nothing and keeps the guest image.
            Run("tap mProfileScreen ProfileHandler.OnFacebookLogout");
            Assert.True(profile.mLoginButton.activeSelf);
            Assert.False(profile.mLogoutButton.activeSelf);
            Assert.StartsWith("Guest", profile.mSelectedProfileImage.sprite.name);

            // Done stores the guest mode and the typed name in the player preferences.
            Run("set mNameInputField TMP_InputField.text Alice", "tap mProfileScreen ProfileHandler.OnDoneComplete");
            Assert.True(UI.mTitleScreen.activeSelf);
            Assert.Equal("Guest", PlayerPrefs.GetString("LocalPlayer_Mode"));
            Assert.Equal("Alice", PlayerPrefs.GetString("LocalPlayer_Name"));
            NoErrors();
        }

        [Fact]
        public void SoundSettingsSwitchTheIconsAndAreRememberedAndHelpOpensAndCloses()
        {
            StartWithProfile();
            Run("tap UIManager UIManager.OnSettingsMenu");
            Assert.True(UI.mSettingsScreen.activeSelf);
            // Each toggle flips once, so music and effects both end up off and both screens' icons
            // follow.
            Run("tap AudioManager AudioManager.OnToggleMusic", "tap AudioManager AudioManager.OnToggleSFX");
            SettingsHandler settings = Find<SettingsHandler>("mSettingsScreen");
            Assert.Equal("MusicOff", settings.mTitleScreen_BGStatus.sprite.name);
            Assert.Equal("MusicOff", settings.mPauseScreen_BGStatus.sprite.name);
            Assert.Equal("SoundOff", settings.mTitleScreen_SFXStatus.sprite.name);
            Run("tap UIManager UIManager.OpenHelpWindow");
            Assert.True(UI.mHelpWindow.activeSelf);
            Run("tap UIManager UIManager.CloseHelpWindow");
            Assert.False(UI.mHelpWindow.activeSelf);

            // Starting again with the same preferences file should restore both settings,
            // including the background music source being off. One more toggle turns music back
            // on.
            Start();
            settings = Find<SettingsHandler>("mSettingsScreen");
            Assert.Equal("MusicOff", settings.mTitleScreen_BGStatus.sprite.name);
            Assert.Equal("SoundOff", settings.mPauseScreen_SFXStatus.sprite.name);
            Assert.False(AudioManager.instance.mBG.enabled);
            Run("tap AudioManager AudioManager.OnToggleMusic");
            Assert.Equal("MusicOn", settings.mTitleScreen_BGStatus.sprite.name);
            NoErrors();
        }

        [Fact]
        public void TheBackKeyOpensAndClosesTheQuitDialogAndPausesOrClosesInAGame()
        {
            StartWithProfile();
            // On the title screen the back key opens and closes the quit dialog.
            Run("key Escape");
            Assert.True(UI.mExitGameScreen.activeSelf);
            Run("key Escape");
            Assert.False(UI.mExitGameScreen.activeSelf);
            Assert.True(UI.mTitleScreen.activeSelf);

            Run("tap UIManager UIManager.StartLocalMultiplayer", "tap mVersusPlayerScreen SelectPlayerController.OnPlay");
            Wait(7f);
            // In a game the back key first closes whatever is open, here the log window and then
            // build mode. Only with nothing open does it toggle the pause screen.
            Run("tap Board Board.DisplayLogBoard", "key Escape");
            Assert.False(Game.mBoard.mBoardUI.mLogWindow.activeSelf);
            Assert.False(UI.mPauseScreen.activeSelf);
            Run("tap GameManager GameManager.BuildMode", "key Escape");
            Assert.Equal(GARTAREN.Eleven.Monopoly.Game.IngameMode.None, Game.GetIngameMode());
            Assert.False(Game.mBoard.mBoardUI.mBuildWindow.activeSelf);
            Run("key Escape");
            Assert.True(UI.mPauseScreen.activeSelf);
            Run("key Escape");
            Assert.False(UI.mPauseScreen.activeSelf);

            // Leaving from pause clears the board and keeps the profile name. A single audio
            // manager remains, and its toggle still updates the title's settings icon.
            Run("key Escape", "tap UIManager UIManager.OnLeaveGame");
            Wait(0.1f);
            Assert.True(UI.mTitleScreen.activeSelf);
            Assert.False(UI.mGameScreen.activeSelf);
            Assert.Empty(Game.mBoard.mTiles);
            Assert.Equal("Alice", UI.mTitleProfileName.text);
            Assert.Single(Frames.Roots, go => go.name == "AudioManager");
            Run("tap AudioManager AudioManager.OnToggleMusic");
            Assert.Equal("MusicOff", Find<SettingsHandler>("mSettingsScreen").mTitleScreen_BGStatus.sprite.name);
            NoErrors();
        }

        [Fact]
        public void ANewerVersionOpensTheUpdateScreenAndUpdateGamePrintsTheStoreAddress()
        {
            Host.Program.Begin("Business", Prefs);
            // The remote version is set after Begin but before the first frame, so the startup
            // check sees 1.4 and shows the update screen, while 1.3 does not.
            RemoteSettings.SetString("GameVersion", "1.4");
            Frames.Step();
            Assert.True(UI.mLatestBuildScreen.activeSelf);

            // Console output is captured around the tap so the address that UpdateGame prints can
            // be checked. It is restored in finally even if the check inside Run fails.
            var printed = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(printed);
            try { Run("tap UIManager UIManager.UpdateGame"); }
            finally { Console.SetOut(stdout); }
            Assert.Contains("https://play.google.com/store/apps/details?id=business.monopoly.city", printed.ToString());
            // Dismissing the update screen moves on to profile creation, since this preferences
            // file has no profile yet.
            Run("key Escape");
            Assert.False(UI.mLatestBuildScreen.activeSelf);
            Assert.True(UI.mProfileCreateScreen.activeSelf);

            Host.Program.Begin("Business", Prefs);
            RemoteSettings.SetString("GameVersion", "1.3");
            Frames.Step();
            Assert.False(UI.mLatestBuildScreen.activeSelf);
        }

        [Fact]
        public void TheStartTakesTheVersionAndTheInternetFromItsEnvironmentAndQuitEndsIt()
        {
            // A fresh HOME directory lets the test find the preferences file the child process
            // writes and delete it afterwards.
            string home = Path.Combine(Path.GetTempPath(), "monopoly-home-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " Monopoly")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.Environment["HOME"] = home;
            // The environment gives this edition a remote version of 1.1 and reports no internet,
            // so starting online play opens the no-internet screen.
            start.Environment["RemoteSettings_GameVersion_ReSkin1"] = "1.1";
            start.Environment["InternetReachability"] = "NotReachable";
            using (Process host = Process.Start(start))
            {
                // Each screen command prints the named object. The quit tap ends the process, so
                // the last screen command prints nothing and the no-internet screen is the final
                // output.
                host.StandardInput.WriteLine("screen mLatestBuildScreen");
                host.StandardInput.WriteLine("tap UIManager UIManager.UpdateGame");
                host.StandardInput.WriteLine("key Escape");
                host.StandardInput.WriteLine("tap UIManager UIManager.OnSetupProfile");
                host.StandardInput.WriteLine("tap mProfileScreen ProfileHandler.OnDoneComplete");
                host.StandardInput.WriteLine("screen mTitleProfileName");
                host.StandardInput.WriteLine("tap UIManager UIManager.StartOnlineMultiplayer");
                host.StandardInput.WriteLine("screen mNoInternetScreen");
                host.StandardInput.WriteLine("tap UIManager UIManager.OnQuitGame");
                host.StandardInput.WriteLine("screen mTitleProfileName");
                host.StandardInput.Flush();
                // Standard error is read in the background so the child cannot stall on a full
                // error pipe while standard output is read to the end.
                host.StandardError.ReadToEndAsync();
                string output = host.StandardOutput.ReadToEnd();
                // Waits up to 20 seconds for the exit that the quit command brings about.
                Assert.True(host.WaitForExit(20000));
                Assert.Equal(0, host.ExitCode);
                Assert.StartsWith("mLatestBuildScreen\nOpenURL: https://play.google.com/", output);
                Assert.EndsWith("mTitleProfileName \"Guest\"\nmNoInternetScreen", output.Trim());
            }
            // Preferences are written under HOME's .local/share, in a folder and file named after
            // the edition.
            Assert.True(File.Exists(Path.Combine(home, ".local", "share", "Monopoly", "Monopoly-PlayerPrefs.json")));
            Directory.Delete(home, true);
        }
    }
}
