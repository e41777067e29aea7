// Stand-in for the PlayFab client SDK (the game's backend and sign-in): an in-memory service for the
// run, with accounts by custom id, user data, statistics and the leaderboard around a player, answering
// at once through the callbacks the calls hand in.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabError
    {
        public string Error;
        public string ErrorMessage;
        public override string ToString() { return Error + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public string id;
            public Dictionary<string, string> data = new Dictionary<string, string>();
            public Dictionary<string, int> statistics = new Dictionary<string, int>();
        }

        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static Account current;

        static PlayFabClientAPI() { UnityEngine.Frames.OnReset += () => { accounts.Clear(); current = null; }; }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // TitleId and InfoRequestParameters are ignored. Ids are the account count plus one in
            // 16 hex digits, so the first is 0000000000000001, not an id issued by PlayFab.
            if (!accounts.TryGetValue(request.CustomId ?? string.Empty, out Account account))
            {
                if (!request.CreateAccount)
                {
                    errorCallback(new PlayFabError { Error = "AccountNotFound", ErrorMessage = "User not found" });
                    return;
                }
                account = new Account { id = (accounts.Count + 1).ToString("X16") };
                accounts[request.CustomId ?? string.Empty] = account;
            }
            current = account;
            resultCallback(new LoginResult { PlayFabId = account.id });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback)) return;
            // Permission is ignored, and GetUserData hands any account's keys to any logged-in
            // caller. PlayFab returns another player's data only for keys saved as Public.
            foreach (KeyValuePair<string, string> item in request.Data) current.data[item.Key] = item.Value;
            resultCallback(new UpdateUserDataResult());
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback)) return;
            foreach (StatisticUpdate s in request.Statistics) current.statistics[s.StatisticName] = s.Value;
            resultCallback(new UpdatePlayerStatisticsResult());
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback)) return;
            List<Account> ranked = accounts.Values.Where(a => a.statistics.ContainsKey(request.StatisticName))
                .OrderByDescending(a => a.statistics[request.StatisticName]).ToList();
            int max = request.MaxResultsCount ?? 10;
            int start = Math.Max(0, Math.Min(ranked.IndexOf(current) - max / 2, ranked.Count - max));
            // Entries carry only PlayFabId here; PlayFab's entries also hold each player's
            // position and statistic value.
            var board = ranked.Skip(start).Take(max).Select(a => new PlayerLeaderboardEntry { PlayFabId = a.id }).ToList();
            resultCallback(new GetLeaderboardAroundPlayerResult { Leaderboard = board });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback)) return;
            Account account = accounts.Values.FirstOrDefault(a => a.id == (request.PlayFabId ?? current.id));
            if (account == null)
            {
                errorCallback(new PlayFabError { Error = "AccountNotFound", ErrorMessage = "User not found" });
                return;
            }
            var data = new Dictionary<string, UserDataRecord>();
            foreach (KeyValuePair<string, string> item in account.data)
                if (request.Keys == null || request.Keys.Contains(item.Key)) data[item.Key] = new UserDataRecord { Value = item.Value };
            resultCallback(new GetUserDataResult { Data = data });
        }

        static bool LoggedIn(Action<PlayFabError> errorCallback)
        {
            if (current != null) return true;
            errorCallback(new PlayFabError { Error = "NotAuthenticated", ErrorMessage = "Must be logged in to call this method" });
            return false;
        }
    }
}

namespace PlayFab.ClientModels
{
    public enum UserDataPermission { Private, Public }

    public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; }

    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public bool CreateAccount;
        public string CustomId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult { public string PlayFabId; }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult { }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowStatistics;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class PlayerLeaderboardEntry { public string PlayFabId; }

    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class UserDataRecord { public string Value; }

    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
}
