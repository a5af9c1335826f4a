// Stand-in for the Facebook SDK (Facebook.Unity.FB): prints what it is asked; login gives a local user with
// no friends, whose posted score the app's scores list then holds. Answers come a moment later, as over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET, POST }

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public static class FB
    {
        private sealed class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
        }

        private const string LocalUserId = "local-user";
        private static int? postedScore;

        static FB() { Engine.ResetWork += () => { IsInitialized = false; IsLoggedIn = false; postedScore = null; }; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            Engine.Print("[facebook] initialized");
            onInitComplete?.Invoke();
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Engine.Print("[facebook] app event " + logEvent);
        }

        /// <summary>
        /// Logs in without a dialog and always answers with no error and not cancelled; the real
        /// SDK prompts the user, who may cancel, and the login may fail.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            Engine.Print("[facebook] login (" + string.Join(", ", permissions) + ") as " + LocalUserId);
            Engine.Schedule(0.1f, () => callback(new Result()));
        }

        /// <summary>The Graph API's score calls: POST /me/scores keeps the user's score, GET /app/scores lists the scores of the user and friends.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData = null)
        {
            Engine.Print("[facebook] " + method + " " + query + (formData == null ? "" : " " + string.Join(", ", formData.Select(p => p.Key + "=" + p.Value))));
            if (!IsLoggedIn)
            {
                Engine.Schedule(0.1f, () => callback?.Invoke(new Result { Error = "not logged in" }));
                return;
            }
            // The query path is ignored: any logged-in call answers with the locally posted score,
            // whereas the Graph API serves the requested path.
            if (method == HttpMethod.POST && formData != null && formData.TryGetValue("score", out var score)) postedScore = int.Parse(score);
            var data = new List<object>();
            if (postedScore.HasValue)
                data.Add(new Dictionary<string, object> { { "user", new Dictionary<string, object> { { "id", LocalUserId }, { "name", "Local Player" } } }, { "score", (long)postedScore.Value } });
            Engine.Schedule(0.1f, () => callback?.Invoke(new Result { ResultDictionary = new Dictionary<string, object> { { "data", data } } }));
        }
    }
}
