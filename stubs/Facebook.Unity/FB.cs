// Stand-in for the Facebook SDK for Unity (sign-in, requests, sharing): Init calls back at once; a
// login returns the token of setting BG_FB_TOKEN (BG_FB_CANCEL=1 cancels it); app requests and
// shares call back on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum ShareDialogMode { DEFAULT, WEB }

    public interface IResult { string Error { get; } bool Cancelled { get; } string RawResult { get; } }
    public interface ILoginResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : ILoginResult, IAppRequestResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static class Mobile { public static ShareDialogMode ShareDialogMode { get; set; } }

        public static void Init(InitDelegate onInitComplete) { IsInitialized = true; onInitComplete?.Invoke(); }
        public static void ActivateApp() { }
        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>
        /// Both logins ignore the permissions, which the Facebook SDK asks the player to grant.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(callback);
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(callback);

        static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            bool cancel = PlayerLoop.Setting("BG_FB_CANCEL", "0") == "1";
            PlayerLoop.Post(() =>
            {
                if (!cancel) AccessToken.CurrentAccessToken = new AccessToken { TokenString = PlayerLoop.Setting("BG_FB_TOKEN", "player1token") };
                callback?.Invoke(new Result { Cancelled = cancel });
            });
        }

        /// <summary>The friends picked: those the call names, else those of setting BG_FB_INVITE_TO
        /// (comma-separated ids, none by default); with none the answer has no "to".</summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            var ids = (to ?? PlayerLoop.Setting("BG_FB_INVITE_TO", "").Split(',', StringSplitOptions.RemoveEmptyEntries)).ToList();
            string raw = "{\"request\":\"" + NewId() + "\"" + (ids.Count > 0 ? ",\"to\":[\"" + string.Join("\",\"", ids) + "\"]" : "") + "}";
            Reply(callback, new Result { RawResult = raw });
        }

        /// <summary>
        /// The link, texts and picture are ignored here, while the Facebook SDK shows them in its
        /// share dialog.
        /// </summary>
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture,
            string mediaSource, FacebookDelegate<IShareResult> callback) =>
            Reply(callback, new Result { RawResult = "{\"postId\":\"" + NewId() + "\"}" });

        static string NewId() => System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString();
        static void Reply<T>(FacebookDelegate<T> callback, Result r) where T : IResult => PlayerLoop.Post(() => callback?.Invoke((T)(IResult)r));
    }
}
