// Stand-in for the Facebook SDK (Facebook.Unity): no network; sign-in answers not signed in unless a test gives
// FB.SignInToken.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }
        public string UserId { get; }

        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }
    }

    public static class FB
    {
        sealed class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
            public AccessToken AccessToken { get; set; }
        }

        public const string NotSignedIn = "The user is not signed in to Facebook.";

        // The token a sign-in answers with: null (not signed in) unless a test sets it.
        public static AccessToken SignInToken { get; set; }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static FB()
        {
            Engine.Resetting += () =>
            {
                SignInToken = null;
                AccessToken.CurrentAccessToken = null;
                IsInitialized = false;
            };
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            // Initialization finishes at once and the callback runs before Init returns, while the
            // Facebook SDK initializes asynchronously.
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = SignInToken;
            // The callback runs before this method returns and the permissions are ignored, while
            // the Facebook SDK answers later, after its login dialog.
            callback?.Invoke(SignInToken != null
                ? new Result { AccessToken = SignInToken }
                : new Result { Cancelled = true, Error = NotSignedIn });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            // The query and method are ignored and no Graph request is made, so a signed-in caller
            // always gets an empty ResultDictionary.
            callback?.Invoke(IsLoggedIn
                ? new Result()
                : new Result { Error = NotSignedIn });
        }
    }

    public static class Utilities
    {
        public static long TotalSeconds(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            return false;
        }
    }
}
