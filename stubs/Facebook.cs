// Stand-in for the Facebook SDK (Facebook.Unity): no dialog and no network. Its login signs in the account
// that the FB_USER_ID setting names; with the setting unset the viewer has cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface ILoginResult
    {
    }

    public class AccessToken
    {
        private AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; private set; }

        public string UserId { get; }

        internal static void LogIn(string userId) => CurrentAccessToken = string.IsNullOrEmpty(userId) ? null : new AccessToken(userId);
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            AccessToken.LogIn(Environment.GetEnvironmentVariable("FB_USER_ID"));
            callback(new LoginResult());
        }

        private class LoginResult : ILoginResult
        {
        }
    }
}
