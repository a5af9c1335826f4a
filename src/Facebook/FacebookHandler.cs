/*
 * Keeps the users and scores of a Facebook leaderboard. The list is filled first from the saved
 * cache, then replaced by scores fetched through the Graph API. Awake loads the cache and starts
 * the SDK; once it is initialized, a player saved as logged in is logged in again. A successful
 * login and each posted score trigger a fetch of the app's scores. The fetch rebuilds the list,
 * rewrites the cache and raises OnListUpdated.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class User
{
    public string Id;
    public string Name;
    public int Score;
}

/// <summary>
/// Serializable copy of User, used for the saved cache.
/// </summary>
[Serializable]
public class SerializableUser
{
    public string id;
    public string name;
    public int score;
}

/// <summary>
/// The Facebook login, and the best scores of the player and friends.
/// </summary>
public class FacebookHandler : GenericSingletonMonoBehaviour<FacebookHandler>
{
    public event Action<List<User>> OnListUpdated;

    private List<User> users = new List<User>();

    private void Awake()
    {
        // Registers this object as the singleton before reading the saved data.
        base.Awake();
        foreach (SerializableUser cached in GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.FbCachedUsers)
        {
            users.Add(new User { Id = cached.id, Name = cached.name, Score = cached.score });
        }
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitialized);
        }
    }

    private void OnInitialized()
    {
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.FBLoggedIn)
        {
            Connect(false);
        }
    }

    public bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    public int FbLeaderboardCount
    {
        get { return users.Count; }
    }

    /// <summary>
    /// Logs in (asked by the player, or again at start for a player who logged in before) and fetches the scores.
    /// </summary>
    public void Connect(bool askedByPlayer)
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
        {
            // A cancelled or failed login leaves the saved flag and the list unchanged.
            if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
            {
                Debug.Log("Facebook login failed: " + result.Error);
                return;
            }
            // Saved, so the next start logs in again from OnInitialized.
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.FBLoggedIn = true;
            RequestScores();
        });
    }

    public void LogScore(int score)
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        // Scores are fetched again after the post returns, whatever its result.
        FB.API("/me/scores", HttpMethod.POST, result => RequestScores(), new Dictionary<string, string> { { "score", score.ToString() } });
    }

    private void RequestScores()
    {
        FB.API("/app/scores", HttpMethod.GET, result =>
        {
            // On error, the current list and the cache stay as they are.
            if (!string.IsNullOrEmpty(result.Error))
            {
                return;
            }
            // A new list is built rather than the old one cleared, so a list already handed to
            // listeners is not changed.
            users = new List<User>();
            var cache = new List<SerializableUser>();
            // Each entry holds a user object with an id and a name, plus a score. Convert.ToInt32
            // accepts the score whatever numeric type the parsed JSON gives it.
            foreach (object item in (List<object>)result.ResultDictionary["data"])
            {
                var entry = (Dictionary<string, object>)item;
                var user = (Dictionary<string, object>)entry["user"];
                var loaded = new User { Id = (string)user["id"], Name = (string)user["name"], Score = Convert.ToInt32(entry["score"]) };
                users.Add(loaded);
                cache.Add(new SerializableUser { id = loaded.Id, name = loaded.Name, score = loaded.Score });
            }
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.FbCachedUsers = cache;
            if (OnListUpdated != null)
            {
                OnListUpdated(users);
            }
        });
    }
}
