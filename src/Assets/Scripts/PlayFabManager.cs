/*
 * Logs this device into PlayFab, stores the player's name, login mode and ID as public user data,
 * posts a highscore, and reads the leaderboard around the player to fill six opponent slots. The
 * steps form one chain, where each success callback starts the next: Login, then
 * OnUpdatePlayerData, SubmitStats, GetLeaderboardAroundCurrentUser, then FetchUserData for each
 * other entry, which calls GetFakePlayersPhoto. Login must run first, because it creates the
 * mFakePlayersData slots, sets the title ID and records mMyPlayFabID. Each slot's photo comes
 * either from the guest picture list, indexed by the stored ID, or from a Facebook download
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GARTAREN.Eleven.Monopoly;

public class PlayFabManager : MonoBehaviour {
  /// <summary>
  /// One opponent slot for the UI; mode decides whether the photo is downloaded or taken from the
  /// guest picture list.
  /// </summary>
  public struct FakePlayerData {
    public string name;
    public string mode;
    public string id;
    public Sprite photo;
  }

  public GameManager mGame;
  public FakePlayerData[] mFakePlayersData;

  string mTitleID = "YOUR_PLAYFAB_TITLE_ID";
  /// <summary>
  /// Filled from the login result and used to skip the player's own leaderboard entry.
  /// </summary>
  string mMyPlayFabID = string.Empty;

  /// <summary>
  /// Shared by guest ID generation and the submitted score.
  /// </summary>
  System.Random r = new System.Random();

  /// <summary>
  /// Next(0, 20) excludes 20, so each ID is 0 to 19, kept as a string and parsed back to pick a
  /// guest picture; for example, ID "7" selects mGuestPictures[7]. mGuestPictures therefore needs
  /// at least 20 entries.
  /// </summary>
  void InitFakePlayers() {
    mFakePlayersData = new FakePlayerData[6];
    for (int i = 0; i < 6; ++i) {
      mFakePlayersData[i].name = "Guest";
      mFakePlayersData[i].mode = "Guest";
      mFakePlayersData[i].id = string.Empty + r.Next(0, 20);
      mFakePlayersData[i].photo = mGame.mUIManager.mGuestPictures[int.Parse(mFakePlayersData[i].id)];
    }
  }

  public void Login(string name, string mode, string id) {
    Debug.Log("PlayFab Login: Name - " + name + "; Mode - " + mode + "; ID - " + id);
    // Resets all six slots to guests on every login, before any server reply arrives.
    InitFakePlayers();

    // The title ID is set before the first client API call.
    PlayFab.PlayFabSettings.TitleId = mTitleID;

    var requestedInfo = new PlayFab.ClientModels.GetPlayerCombinedInfoRequestParams();
    requestedInfo.GetUserAccountInfo = false;
    var request = new PlayFab.ClientModels.LoginWithCustomIDRequest {
      TitleId = mTitleID,
      CreateAccount = true,
      InfoRequestParameters = requestedInfo,
      CustomId = SystemInfo.deviceUniqueIdentifier
    };
    PlayFab.PlayFabClientAPI.LoginWithCustomID(request,
      (PlayFab.ClientModels.LoginResult result) => {
        string playFabId = result.PlayFabId;
        mMyPlayFabID = playFabId;

        Dictionary<string, string> inputData = new Dictionary<string, string>();
        inputData.Add("Name", name);
        inputData.Add("Mode", mode);
        inputData.Add("ID", id);
        // These three keys are the same ones FetchUserData reads back for other players.
        OnUpdatePlayerData(playFabId, inputData);
        return;
      }
    , (PlayFab.PlayFabError error) => {
      Debug.Log("error with playfabid: " + error.ToString());
      return;
    }, null, null);
  }

  private void OnUpdatePlayerData(string playFabID, Dictionary<string, string> data) {
    var request = new PlayFab.ClientModels.UpdateUserDataRequest() {
      Data = data
    };

    // Public permission lets other clients read this data with GetUserData by PlayFabId.
    request.Permission = PlayFab.ClientModels.UserDataPermission.Public;
    PlayFab.PlayFabClientAPI.UpdateUserData(request,
      (PlayFab.ClientModels.UpdateUserDataResult result) => {
        Debug.Log("Data pushed successfully");
        // The submitted highscore is a random value from 1 to 999.
        SubmitStats("highscore", r.Next(1, 1000));
        return;
      },
    (PlayFab.PlayFabError error) => {
      Debug.Log("Got error setting user data " + error.Error);
    }, null, null);
  }

  public void SubmitStats(string statisticName, int statisticValue) {
    Debug.Log("SubmitStats : " + statisticValue);
    var statistic = new PlayFab.ClientModels.StatisticUpdate();
    statistic.StatisticName = statisticName;
    statistic.Value = statisticValue;
    var list = new System.Collections.Generic.List<PlayFab.ClientModels.StatisticUpdate>();
    list.Add(statistic);

    var req = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest();
    req.Statistics = list;
    PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(req,
      (PlayFab.ClientModels.UpdatePlayerStatisticsResult result) => {
        Debug.Log("SubmitScoreSuccess");
        // Six results match the six opponent slots.
        GetLeaderboardAroundCurrentUser("highscore", 6);
        return;
      },
    (PlayFab.PlayFabError error) => {
      Debug.LogError("SubmitStatsError: " + error.ToString());
    }, null, null);
  }

  public void GetLeaderboardAroundCurrentUser(string leaderboardName, int maxResultsCount) {
    Debug.Log("GetLeaderboardAroundCurrentUser");
    PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest request = new PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest();
    request.MaxResultsCount = maxResultsCount;
    request.StatisticName = leaderboardName;
    request.ProfileConstraints = new PlayFab.ClientModels.PlayerProfileViewConstraints() {
      ShowDisplayName = true,
      ShowStatistics = true
    };
    PlayFab.PlayFabClientAPI.GetLeaderboardAroundPlayer(request,
      (PlayFab.ClientModels.GetLeaderboardAroundPlayerResult result) => {
        Debug.Log("GetLeaderboardAroundCurrentUserSuccess count : " + result.Leaderboard.Count);
        int count = result.Leaderboard.Count;
        // The leaderboard position is used as the slot index, so if the player is at position 2,
        // slots 0, 1, 3, 4 and 5 are fetched and slot 2 keeps its guest data.
        for (int i = 0; i < count; ++i) {
          if (result.Leaderboard[i].PlayFabId != mMyPlayFabID) {
            FetchUserData(result.Leaderboard[i].PlayFabId, i);
          }
        }
        Debug.Log("Result: " + result.Leaderboard[0].PlayFabId);

      }, (PlayFab.PlayFabError error) => {
        Debug.LogError("GetLeaderboardAroundCurrentUserSuccessFailed " + error.ErrorMessage);
      }, null, null);
  }

  public void FetchUserData(string playfabId, int index) {
    var request = new PlayFab.ClientModels.GetUserDataRequest() {
      PlayFabId = playfabId,
      Keys = new List<string>() { "Name", "Mode", "ID" }
    };
    PlayFab.PlayFabClientAPI.GetUserData(request, (PlayFab.ClientModels.GetUserDataResult result) => {
      // When the player has no data, the slot keeps whatever it already holds.
      if (result.Data == null || result.Data.Count == 0) {
        Debug.Log("No user data available");
      }
      else {
        try {
          PlayFab.ClientModels.UserDataRecord[] rec = new PlayFab.ClientModels.UserDataRecord[3];
          // A missing key leaves its record null; reading Value then throws, the catch below logs
          // it, and the slot may be only partly overwritten.
          result.Data.TryGetValue("Name", out rec[0]);
          result.Data.TryGetValue("Mode", out rec[1]);
          result.Data.TryGetValue("ID", out rec[2]);

          mFakePlayersData[index].name = rec[0].Value;
          mFakePlayersData[index].mode = rec[1].Value;
          mFakePlayersData[index].id = rec[2].Value;

          // Only an empty name falls back to "Guest"; the mode and ID are kept as fetched.
          if (mFakePlayersData[index].name == string.Empty) {
            mFakePlayersData[index].name = "Guest";
          }
          GetFakePlayersPhoto(index);

          Debug.Log("Player Data fetched: Name - " + rec[0].Value + "; LoginMode - " + rec[1].Value + "; ID - " + rec[2].Value);
        }
        catch (System.Exception e) { Debug.Log("Exception caught: " + e.ToString()); }
      }
    },
    (PlayFab.PlayFabError error) => {
      Debug.Log("Got error retrieving user data:");
      Debug.Log(error.ErrorMessage);
    }, null, null);
  }

  private void GetFakePlayersPhoto(int index) {
    // Any mode other than these two keeps the slot's previous photo.
    if (mFakePlayersData[index].mode == "Facebook") {
      StartCoroutine(DownloadPicture(index));
    }
    else if (mFakePlayersData[index].mode == "Guest") {
      mFakePlayersData[index].photo = mGame.mUIManager.mGuestPictures[int.Parse(mFakePlayersData[index].id)];
    }
  }

  /// <summary>
  /// Waits for the request to finish across frames. On success it builds a sprite covering the
  /// whole texture with its pivot at the bottom-left corner; on error it uses the default avatar.
  /// </summary>
  IEnumerator DownloadPicture(int index) {
    string url = "https://graph.facebook.com/" + mFakePlayersData[index].id + "/picture?width=300&height=300";
    WWW www = new WWW(url);
    yield return www;
    if (www.error == null) {
      Debugger.Log("Fetched Facebook Profile", Debugger.UI);
      Texture2D texture = www.texture;
      mFakePlayersData[index].photo = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
    }
    else {
      mFakePlayersData[index].photo = mGame.mUIManager.mDefaultAvatar;
      Debugger.Log("www : " + www.error, Debugger.UI);
      Debugger.Log("Failed loading image", Debugger.UI);
    }
  }
}
