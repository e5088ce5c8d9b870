/*
 * Sends custom Unity Analytics events, each made of a fixed event name and an attribute
 * dictionary. Most events carry no attributes. The loaded event reports whether the stored
 * first-play value is 0, the session event gathers the counters from Services.Tracker, and the
 * game-ended event sends the months lasted from Services.Engine. The session event goes out from
 * the pause handler when the app pauses and from the quit handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Brararia;

public class SuperBugsAnalytics : AbstractService {

    /// <summary>
    /// Event names and attribute keys as they appear in the analytics data; changing one changes
    /// what is reported.
    /// </summary>
    private const string GAME_STARTED = "GameStarted";
    private const string FIRST_TIME_PLAYING = "FirstTimePlaying";
    private const string GAME_PLAYED = "GamePlayed";

    private const string SESSION_DATA = "SessionData";
    private const string GAMES_PLAYED_IN_SESSION = "GamesPlayedInSession";
    private const string LENGTH_OF_SESSION = "SessionDurationInSeconds";
    private const string BACTERIA_DESTORYED_IN_SESSION = "BacteriaDestroyedInSession";
    private const string ANTIBIOTICS_CREATED_IN_SESSION = "AntibioticsCreatedInSession";

    private const string TWEET_SENT = "TweetSent";
    private const string HELP_VIEWED = "HelpViewed";
    private const string LONGITUDE_PAGE_VIEWED = "LongitudePageViewed";

    private const string GAME_ENDED = "GameEnded";
    private const string SCORE = "MonthsLasted";
    private const string BOARD_CLEARED = "BoardsCleared";

    public SuperBugsAnalytics() {
    }

    public override void Setup() {
    }

    /// <summary>
    /// Sends the loaded event when Start runs.
    /// </summary>
    private void Start() {
        TrackGameLoaded ();
    }

    //Custom Tracking

    public void TrackGameLoaded() {
        string e = GAME_STARTED;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        // Reports "TRUE" only when the stored value under FIRST_TIME_PLAY_KEY is 0, and "FALSE"
        // for any other value.
        eventAttributes.Add(FIRST_TIME_PLAYING, Services.Data.GetInt(AppConfig.FIRST_TIME_PLAY_KEY) == 0 ? "TRUE" : "FALSE");
        Analytics.CustomEvent(e, eventAttributes);
    }

    public void TrackGamePlayed() {
        string e = GAME_PLAYED;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        Analytics.CustomEvent(e, eventAttributes);
    }
        
    /// <summary>
    /// Reads the tracker's counters at call time, so each send reports running totals for the whole
    /// session, not the change since the last send.
    /// </summary>
    public void TrackSessionData() {
        string e = SESSION_DATA;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        eventAttributes .Add (GAMES_PLAYED_IN_SESSION, Services.Tracker.GetGamesPlayedInSession());
        eventAttributes .Add (LENGTH_OF_SESSION, Services.Tracker.GetSessionDuration());
        eventAttributes .Add (BACTERIA_DESTORYED_IN_SESSION, Services.Tracker.GetBacteriaDestroyedInSession());
        eventAttributes .Add (ANTIBIOTICS_CREATED_IN_SESSION, Services.Tracker.GetAntibioticsCreatedInSession());
        eventAttributes .Add (BOARD_CLEARED, Services.Tracker.GetBoardClearedAmountInSession());
        Analytics.CustomEvent(e, eventAttributes);
    }

    public void TrackGameEnded() {
        string e = GAME_ENDED;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        // Sent under the attribute name MonthsLasted.
        eventAttributes.Add(SCORE, Services.Engine.GetTotalMonthsLasted());
        Analytics.CustomEvent(e, eventAttributes);
    }
        
    public void TrackTweetSent() {
        string e = TWEET_SENT;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        Analytics.CustomEvent(e, eventAttributes);
    }
        
    public void TrackHelpViewed() {
        string e = HELP_VIEWED;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        Analytics.CustomEvent(e, eventAttributes);
    }

    public void TrackLongitudePageViewed() {
        string e = LONGITUDE_PAGE_VIEWED;
        Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
        Analytics.CustomEvent(e, eventAttributes);
    }

    /// <summary>
    /// pauseStatus is true when the app is being paused; resuming sends nothing.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            TrackSessionData ();
        }
    }

    private void OnApplicationQuit() {
        TrackSessionData ();
    }
}
