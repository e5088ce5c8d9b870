/*
 * Collects play statistics as a service: per-month records in a dictionary keyed by month number,
 * plus session-wide counters for antibiotics created, bacteria destroyed, games played and boards
 * cleared. The Track methods create a month's StatObject on first use and add into it afterwards.
 * Setup must run before any of them, since it creates the dictionary and stamps the session start
 * time. The getters hand these values to other code, such as the analytics service's session
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brararia;

public class StatTracker : AbstractService {

    /// <summary>
    /// Keyed by month; each value holds per-id counts and running totals for that month.
    /// </summary>
    private Dictionary<int, StatObject> _stats;

    private int _antibioticsCreated;
    private int _bacteriaDestroyed;

    private int _gamesPlayedInSession;
    private int _boardsClearedInSession;
    private DateTime _sessionStartTime;

    public StatTracker() {
    }

    public override void Setup() {
        _stats = new Dictionary<int, StatObject>();
        _sessionStartTime = DateTime.Now;
    }

    /// <summary>
    /// Clears only the per-month records; the session counters and start time keep their values.
    /// </summary>
    public void ResetStats() {
        _stats = new Dictionary<int, StatObject>();
    }

    /// <summary>
    /// Adds total to the count for this bacteria id and to the month's alive total. A month seen
    /// for the first time, e.g. (3, 7, 2), gets a new record with AliveBacteria {7: 2} and
    /// AliveTotal 2.
    /// </summary>
    public void TrackBacteriaGrown(int month, int id, int total) {
        if (_stats.ContainsKey(month)) {
            StatObject statObject = _stats [month];
            statObject.Month = month;
            if (statObject.AliveBacteria != null && statObject.AliveBacteria.ContainsKey (id)) {
                statObject.AliveBacteria [id] += total;
                statObject.AliveTotal += total;
                _stats [month] = statObject;
            } else {
                // A month created by another Track method may not have this dictionary yet, so it
                // is made on demand.
                if (statObject.AliveBacteria == null) {
                    statObject.AliveBacteria = new Dictionary<int, int> (); 
                } 
                statObject.AliveBacteria.Add (id, total);
                statObject.AliveTotal += total;
                _stats [month] = statObject;
            }
        } else {
            StatObject statObj = new StatObject ();
            statObj.Month = month;
            statObj.AliveBacteria = new Dictionary<int, int> (); 
            statObj.AliveBacteria.Add (id, total);
            statObj.AliveTotal = total;
            _stats.Add (month, statObj);
        }

    }

    /// <summary>
    /// Same shape as TrackBacteriaGrown, but total goes to the resistant count and to both
    /// ResistantTotal and AliveTotal.
    /// </summary>
    public void TrackBacteriaTurnedResistant(int month, int id, int total) {
        if (_stats.ContainsKey(month)) {
            StatObject statObject = _stats [month];
            statObject.Month = month;
            if (statObject.ResistantBacteria != null && statObject.ResistantBacteria.ContainsKey (id)) {
                statObject.ResistantBacteria [id] += total;
                statObject.ResistantTotal += total;
                statObject.AliveTotal += total;
            } else {
                if (statObject.ResistantBacteria == null) {
                    statObject.ResistantBacteria = new Dictionary<int, int> (); 
                } 
                statObject.ResistantBacteria.Add (id, total);
                statObject.ResistantTotal += total;
                statObject.AliveTotal += total;
            }
        } else {
            StatObject statObj = new StatObject ();
            statObj.Month = month;
            statObj.ResistantBacteria = new Dictionary<int, int> (); 
            statObj.ResistantBacteria.Add (id, total);
            statObj.ResistantTotal = total;
            statObj.AliveTotal = total;
            _stats.Add (month, statObj);
        }

    }

    /// <summary>
    /// Flags the month as one in which an antibiotic was created, creating the month with empty
    /// dictionaries if needed; the session counter rises either way.
    /// </summary>
    public void TrackAntibioticCreated(int month) {
        if (_stats.ContainsKey(month)) {
            StatObject statObject = _stats [month];
            statObject.CreatedAntibiotic = true;
        } else {
            StatObject statObject = new StatObject ();
            statObject.Month = month;
            statObject.ResistantBacteria = new Dictionary<int, int> (); 
            statObject.AliveBacteria = new Dictionary<int, int> (); 
            statObject.CreatedAntibiotic = true;
            _stats.Add (month, statObject);
        }

        _antibioticsCreated++;
    }

    /// <summary>
    /// Like TrackAntibioticCreated, but sets UsedAntibiotic and keeps no session counter.
    /// </summary>
    public void TrackAntibioticUsed(int month) {
        if (_stats.ContainsKey(month)) {
            StatObject statObject = _stats [month];
            statObject.UsedAntibiotic = true;
        } else {
            StatObject statObject = new StatObject ();
            statObject.Month = month;
            statObject.ResistantBacteria = new Dictionary<int, int> (); 
            statObject.AliveBacteria = new Dictionary<int, int> (); 
            statObject.UsedAntibiotic = true;
            _stats.Add (month, statObject);
        }
    }

    public void TrackBacteriaDestroyed() {
        _bacteriaDestroyed++;
    }

    public void TrackGamesPlayedInSession() {
        _gamesPlayedInSession++;
    }

    public void TrackBoardClearedInSession() {
        _boardsClearedInSession++;
    }

    /// <summary>
    /// Elapsed wall-clock time since Setup, truncated to whole seconds: 90.7 seconds gives 90.
    /// </summary>
    public int GetSessionDuration() {
        return (int)DateTime.Now.Subtract(_sessionStartTime).TotalSeconds;
    }

    public int GetAntibioticsCreatedInSession() {
        return _antibioticsCreated;
    }

    public int GetGamesPlayedInSession() {
        return _gamesPlayedInSession;
    }

    public int GetBacteriaDestroyedInSession() {
        return _bacteriaDestroyed;
    }

    public int GetBoardClearedAmountInSession() {
        return _boardsClearedInSession;
    }

    /// <summary>
    /// Writes each month's alive and resistant totals to the Unity log, in dictionary enumeration
    /// order.
    /// </summary>
    public void DumpTracking() {
        foreach (KeyValuePair<int, StatObject> pair in _stats) {
            Debug.Log(pair.Value.AliveTotal);
            Debug.Log(pair.Value.ResistantTotal);
        }
    }

    /// <summary>
    /// Returns the live dictionary, so callers see later updates and can change it.
    /// </summary>
    public Dictionary<int, StatObject> GetStats() {
        return _stats;
    }
}
