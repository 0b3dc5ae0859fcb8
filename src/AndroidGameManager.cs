/*
 * Wraps Google Play Games behind Unity's Social API as one shared instance that handles sign-in,
 * achievements, two leaderboards and a score lookup. Authenticate activates the platform and
 * starts sign-in. Most other calls check Authenticated first and otherwise do nothing.
 * IncrementAchievement instead buffers steps per id in mPendingIncrements until FlushAchievements
 * sends them while signed in. Every report callback ignores its success flag.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using UnityEngine.UI;

public class AndroidGameManager
{
    /// <summary>
    /// Created eagerly when the class loads, and Instance returns this same object every time.
    /// </summary>
    private static AndroidGameManager sInstance = new AndroidGameManager();
    /// <summary>
    /// Set true by a successful sign-in and false by SignOut.
    /// </summary>
    public bool loginText;
    public const bool PlayGamesDebugLogsEnabled = true;
    public bool firstlogin;

    public static AndroidGameManager Instance
    {
        get
        {
            return sInstance;
        }
    }
	 
    public void CaptureScreenshot()
    {
        // A texture is not freed with its last reference, so the previous capture is destroyed.
        Object.Destroy(mScreenImage);
        mScreenImage = new Texture2D(Screen.width, Screen.height);
        mScreenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        mScreenImage.Apply();

        Debug.Log("Captured screen: " + mScreenImage);
    }

	/////////////////////////////////////////////////////////////////
	// ACHIEVEMENTS
	/////////////////////////////////////////////////////////////////
	
	public void UnlockAchievement(string achId) 
	{
        // While signed out nothing is recorded, so the id can be reported later. Once reported,
        // the id is marked whatever the result, so it is sent at most once per run.
        if (Authenticated && !mUnlockedAchievements.ContainsKey(achId))
        {
            Social.ReportProgress(achId, 100.0f, (bool success) => 
            {
            });
            mUnlockedAchievements[achId] = true;
        }
    }

	public void IncrementAchievement(string achId, int steps) 
    {
        // Steps add up per id, so calls with 2 and then 3 store 5. This runs even while signed
        // out.
        if (mPendingIncrements.ContainsKey(achId))
        {
            steps += mPendingIncrements[achId];
        }

        mPendingIncrements[achId] = steps;
	}

    public void FlushAchievements() 
    {
		if (Authenticated) 
        {
            foreach (string achId in mPendingIncrements.Keys) 
            {
                // The cast relies on Authenticate having activated PlayGamesPlatform as
                // Social.Active.
                PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
                platform.IncrementAchievement(achId, mPendingIncrements[achId], (bool success) => 
                {
                });
            }
			
            // Cleared only after a signed-in flush. While signed out, buffered steps stay for a
            // later flush.
            mPendingIncrements.Clear();
		}
	}

	/////////////////////////////////////////////////////////////////
	// AUTHENTICATION
	/////////////////////////////////////////////////////////////////

	public void Authenticate()
	{
        // Returns early once signed in or while a sign-in is pending, so Activate and the sign-in
        // request run at most once per signed-in session.
        if (Authenticated || mAuthenticating)
        {
            Debug.LogWarning("Ignoring repeated call to Authenticate().");
            return;
        }

        // Cleared inside the sign-in callback on both success and failure, so Authenticate can be
        // retried after a failure.
        mAuthenticating = true;

        // Enable S&S log
        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Play Games platform. This will make it the default
        // implementation of Social.Active
        PlayGamesPlatform.Activate();

        // Sign in to Google Play Games
        Social.localUser.Authenticate((bool success) => {
            mAuthenticating = false;
            if (success) {
				loginText = true;
				Debug.Log("Login successful!");
				// Runs only after a successful sign-in.
				GameManager.instance.UnlockButtons ();

					} else {
				// no error message - game works fine without logging in
				Debug.LogWarning("Failed to sign in with Google Play Games.");
			}
		});

	}
	
	public bool Authenticating
	{
		get { return mAuthenticating; }
	}
	
	public bool Authenticated
	{
		// Read live from the active platform on each access rather than cached.
		get { return Social.Active.localUser.authenticated; }
	}

    public void SignOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
		loginText = false;
    }
	
    /// <summary>
    /// Holds "Connecting..." and is never reassigned here.
    /// </summary>
    public string AuthProgressMessage
    {
        get { return mAuthProgressMessage; }
    }
	
    /////////////////////////////////////////////////////////////////
    // USER INTERFACE
    /////////////////////////////////////////////////////////////////

    public void ShowLeaderboardUI()
    {
		if (Authenticated)
		{
        	Social.ShowLeaderboardUI();
		}
    }

    public void ShowAchievementsUI()
    {
		if (Authenticated)
		{
        	Social.ShowAchievementsUI();
		}
    }

    /////////////////////////////////////////////////////////////////
    // POSTING SCORES
    /////////////////////////////////////////////////////////////////

    int mHighestPostedScore = 0;

    public void PostToLeaderboard(int score)
    {

      if (Authenticated)
        {
            Social.ReportScore(score, GameIds.LeaderBoard, (bool success) => 
            {
            });
        }
        else
        {
            Debug.LogWarning("Not reporting score, auth = " + Authenticated + " " +score+" <= " +mHighestPostedScore);
        }

    }

	public void PostToLeaderboard2(int score)
	{
		
		if (Authenticated)
		{
			Social.ReportScore(score, GameIds.LeaderBoard2, (bool success) => 
			{
			});
		}
		else
		{
			Debug.LogWarning("Not reporting score, auth = " + Authenticated + " " +score+" <= " +mHighestPostedScore);
		}
		
	}

	/// <summary>
	/// The scores load asynchronously, so the score is handed to callback once it has arrived.
	/// </summary>
	public void GetScore(System.Action<string> callback)
	{
		if (Authenticated)
		{
			// Requests one player-centred row from the public all-time scores of LeaderBoard2. The
			// result arrives later, and the callback gets the player's formatted score.
			PlayGamesPlatform.Instance.LoadScores(GameIds.LeaderBoard2, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
            {
				callback(data.PlayerScore.formattedValue);
			});
			return;
		}
		// While signed out, the callback runs at once with an empty string.
		callback(string.Empty);
	}

    /////////////////////////////////////////////////////////////////
    // PRIVATE
    /////////////////////////////////////////////////////////////////

    private bool mAuthenticating;
	private string mAuthProgressMessage = "Connecting...";

    private System.Collections.Generic.Dictionary<string, bool> mUnlockedAchievements
        = new System.Collections.Generic.Dictionary<string, bool>();

    private System.Collections.Generic.Dictionary<string, int> mPendingIncrements 
        = new System.Collections.Generic.Dictionary<string, int>();

    private bool mSaving;
    private string mAutoSaveName = null;
    private Texture2D mScreenImage;
}
