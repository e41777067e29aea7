/*
 * Logs the user in through the Facebook SDK and reports the result through one stored callback.
 * CallFBInit saves the callback, initializes the SDK only if it is not ready yet, and then
 * requests the public_profile read permission. After a good login, a Graph API query for the name
 * runs. The callback receives success, the user id, the name and a picture address built from that
 * id.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
    private Action<bool, string, string, string> mOnLoginComplete;

    public void CallFBInit(Action<bool, string, string, string> onLoginComplete)
    {
        mOnLoginComplete = onLoginComplete;

        if (FB.IsInitialized)
        {
            Login();
        }
        else
        {
            // Login is passed as the init-complete callback, so the login request waits until the
            // SDK is ready.
            FB.Init(Login);
        }
    }

    private void Login()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, OnLoginResult);
    }

    private void OnLoginResult(ILoginResult result)
    {
        // An error, a cancelled dialog or a session that is not logged in all report failure with
        // three empty strings.
        if (result.Error != null || result.Cancelled || !FB.IsLoggedIn)
        {
            Debug.Log("Facebook login failed: " + result.Error);
            mOnLoginComplete(false, string.Empty, string.Empty, string.Empty);
            return;
        }

        string id = AccessToken.CurrentAccessToken.UserId;
        FB.API("/me?fields=name", HttpMethod.GET, (IGraphResult graph) =>
        {
            if (graph.Error != null)
            {
                // The id is known by this point, so it is still passed, but success is false and
                // the name and picture are empty.
                mOnLoginComplete(false, id, string.Empty, string.Empty);
                return;
            }
            mOnLoginComplete(true, id, (string)graph.ResultDictionary["name"], "https://graph.facebook.com/" + id + "/picture?width=300&height=300");
        });
    }

    public void OnLogout()
    {
        FB.LogOut();
    }
}
