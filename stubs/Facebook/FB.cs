// Stand-in for the Facebook SDK for Unity (a sign-in service): FB.Init succeeds; logging in and the
// Graph API answer with an error, as there is no Facebook here.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { IDictionary<string, object> ResultDictionary { get; } }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }

    class Refused : ILoginResult, IGraphResult
    {
        public string Error { get { return "Facebook is not reachable from this device."; } }
        public bool Cancelled { get { return false; } }
        public AccessToken AccessToken { get { return null; } }
        public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Always false here; in the Facebook SDK it is true while a login has left a current
        /// access token.
        /// </summary>
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            callback?.Invoke(new Refused());
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            callback?.Invoke(new Refused());
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }
    }
}
