/*
 * Runs one game of spreading bacteria strains on a fixed-step coroutine loop. StartGame resets
 * per-game state, seeds the generators, starts either the tutorial or a normal game, and starts
 * UpdateLoop, which StopGame ends. Each unpaused pass counts frames and game months, schedules
 * antibiotic research, adds strains, spawns members of each strain at its own interval, updates
 * BacteriaManager, runs registered callbacks and checks the lose condition and achievements.
 * Spawns are recorded by frame and, with the seed and input data, sent as a three-line text whose
 * layout SetupReplayData reads back in the editor to replay a game.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using MiniJSON;

public class GameEngine : MonoBehaviour
{
    /// <summary>
    /// Found by Setup, which must run before StartGame or any other call that reaches these
    /// managers.
    /// </summary>
    private BacteriaManager _bacteriaManager;
    private DifficultyManager _difficultyManager;
    private TutorialEngine _tutorial;

    /// <summary>
    /// Every raise in this class passes true for animate.
    /// </summary>
    public delegate void GameEngineDisplayEvent(bool animate);
    public event GameEngineDisplayEvent EventAntibioticResearched;
    public event GameEngineDisplayEvent EventAntibioticsUsed;

    /// <summary>
    /// Each event is raised only after a null check, so raising with no listeners does nothing.
    /// </summary>
    public delegate void GameEngineEvent();
    public event GameEngineEvent EventGameOver;
    public event GameEngineEvent EventGameStarted;
    public event GameEngineEvent EventTutorialStarted;
    public event GameEngineEvent EventGameStopped;
    public event GameEngineEvent EventGameAllBacteriaCleared;
    public event GameEngineEvent EventBacteriaDied;
    public event GameEngineEvent EventBacteriaStrainCreated;
    public event GameEngineEvent EventBacteriaCloned;
    public event GameEngineEvent EventBacteriaBecameResistant;
    public event GameEngineEvent EventReleasingAntibiotics;
    public event GameEngineEvent EventInputUsed;

    private bool _runningGame;
    private bool _paused;
    private float _secondsPerUpdate;
    private float _time;
    /// <summary>
    /// Game months elapsed; divided by Config.graphDurationGame it gives the point on the
    /// difficulty curves, and it shifts the shown calendar date.
    /// </summary>
    private int _monthTime;
    /// <summary>
    /// Frames since the last month advance; AdvanceMonth sets it back to 0.
    /// </summary>
    private int _frameCounter;
    /// <summary>
    /// Frames since the last strain-creation chance.
    /// </summary>
    private int _spawnFrames;
    /// <summary>
    /// Frames counted by UpdateTime; it keys the spawn record and is compared with the times of
    /// replayed input.
    /// </summary>
    private int _totalFrames;
    /// <summary>
    /// Next strain id; restarted at 0 per game, so ids are unique within one game.
    /// </summary>
    private int _ids;
    /// <summary>
    /// Month at which the next antibiotic counts as researched.
    /// </summary>
    private int _nextResearchMilestone;
    /// <summary>
    /// Grows by 0.1 per used upgrade and is passed to GetNextResearchMilestone.
    /// </summary>
    private float _researchTime;
    /// <summary>
    /// Extra months added to each board-clear bonus, growing with every clear outside the tutorial.
    /// </summary>
    private int _bonusClearTime;

    private bool _playbackMode;
    public TextAsset ReplayFile;

    /// <summary>
    /// Both generators start from this seed but draw separately, so draws from one never shift the
    /// other's sequence.
    /// </summary>
    private int _randomSeed;
    /// <summary>
    /// Draws the strain-creation chances.
    /// </summary>
    private System.Random _rand;
    /// <summary>
    /// Draws the member counts of starting strains.
    /// </summary>
    private System.Random _startSpawnBacteria;

    /// <summary>
    /// Frame number to the strain ids spawned on that frame; filled while recording, read while
    /// replaying.
    /// </summary>
    private Dictionary<int, List<int>> _recordedSpawn;
    /// <summary>
    /// Touch records loaded from ReplayFile, played in order by UpdateLoop.
    /// </summary>
    private List<TouchRecord> _inputPlayback;

    private bool _playingTutorial;
    /// <summary>
    /// While true, CanRunInputs is false and UpdateLoop skips the update callbacks.
    /// </summary>
    private bool _blockingInput = false;

    public TutorialEngine Tutorial() { return _tutorial; }

    public bool CanRunInputs()
    {
        return _runningGame && !_paused && !_blockingInput;
    }

    public bool InGame() { return _runningGame; }

    public bool IsInPlaybackMode() { return _playbackMode; }

    public bool IsInTutorial() { return _playingTutorial; }

    public int GetRandomSeed() { return _randomSeed; }

    public int GetCurrentFrame() { return _totalFrames; }

    public float GetSecondsPerUpdate() { return _secondsPerUpdate; }

    /// <summary>
    /// Share of Config.maxBacteria held by BacteriaManager.TotalBacteria, scaled by 100 and
    /// rounded; the lose check and achievement checks compare it with their limits.
    /// </summary>
    public int BacteriaPercent() { return Mathf.RoundToInt((_bacteriaManager.TotalBacteria / Brararia.Services.Config.maxBacteria) * 100); }

    public int TotalBacteria() { return _bacteriaManager.FullBacteriaCount(); }

    /// <summary>
    /// Real seconds spent paused in this game, summed at each unpause.
    /// </summary>
    public float PauseTime() { return _pausedTime; }

    /// <summary>
    /// Active strains with their spawn timing; ResetData moves them all into the pool below.
    /// </summary>
    private List<BacteriaInfo> _bacteria;
    /// <summary>
    /// Pool of strain entries reused by AddNewBacteriaType before it creates new ones.
    /// </summary>
    private List<BacteriaInfo> _unusedBacteriaInfo;
    /// <summary>
    /// Run once per unpaused pass of UpdateLoop unless input is blocked.
    /// </summary>
    private List<Action> _updateCallbacks;
    /// <summary>
    /// Kept so StopGame can stop this exact coroutine.
    /// </summary>
    private IEnumerator _updateLoop;

    /// <summary>
    /// Set once the milestone month is reached; it blocks further research until
    /// UsedAntibioticUpgrade clears it.
    /// </summary>
    private bool _researchedNewAntibiotic;

    /// <summary>
    /// Set by ReplayTutorial so the next StartGame plays the tutorial; PlayTutorial clears it.
    /// </summary>
    private bool _replayTutorial = false;

    /// <summary>
    /// Starting strain count and member range for each wave of SpawnStartingSubBacteria; every
    /// board clear raises all three.
    /// </summary>
    private int _strainNumber;
    private int _minStrainMembers;
    private int _maxStrainMembers;

    /// <summary>
    /// Set by ForceTapAndHold; cleared by the next tutorial step or the next kill in the tutorial.
    /// </summary>
    private bool _tutorialForceTapAndHold;

    /// <summary>
    /// Real time at which the current pause began.
    /// </summary>
    private float _prePauseSeconds;

    /// <summary>
    /// True from the pass the percentage reaches the brink upper limit until it falls to the escape
    /// limit.
    /// </summary>
    private bool _atBrink;
    private float _brinkTime;

    /// <summary>
    /// Pause-free real time of the last input, or of the game start.
    /// </summary>
    private float _resistanceIsUselessTime;

    /// <summary>
    /// Subtracted from real time in every achievement timer so paused time doesn't count.
    /// </summary>
    private float _pausedTime;
    /// <summary>
    /// Wait of the current loop pass, shortened by how late the pass began.
    /// </summary>
    private float _deltaTime;
    private float _anticipatedFrameTime;

    /// <summary>
    /// Only ever set to true, so the achievement is awarded at most once per GameEngine.
    /// </summary>
    private bool _achieved;

    /// <summary>
    /// Pause-free time at which the percentage was last below the tier-one flash limit.
    /// </summary>
    private float _upHillBattleTime;
    private bool _achievedUpHillBattle;

    /// <summary>
    /// Equal to GetSecondsPerUpdate unless the last pass ran late, then smaller by the lateness.
    /// </summary>
    public float EngineDeltaTime()
    {
        return _deltaTime;
    }

    public bool IsForcingTapAndHold()
    {
        return _tutorialForceTapAndHold;
    }

    /// <summary>
    /// Must run before StartGame: it finds the managers, builds the lists the loop uses, sets the
    /// step length and, in the editor with ReplayFile set, loads the replay, whose seed replaces
    /// the one drawn here.
    /// </summary>
    public void Setup()
    {
        // Upper bound is exclusive, so int.MaxValue itself is never chosen as a seed. StartGame
        // draws each game's own seed; this one seeds what is set up before the first game.
        _randomSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

        // Outside the editor playback stays off whatever ReplayFile holds.
        if (Application.isEditor)
        {
            if (ReplayFile == null)
            {
                _playbackMode = false;
            }
            else
            {
                // Created before SetupReplayData, which appends the loaded records to it.
                _inputPlayback = new List<TouchRecord>();
                _playbackMode = true;

                SetupReplayData();
            }
        }

        _updateCallbacks = new List<Action>();

        _bacteriaManager = FindObjectOfType<BacteriaManager>();
        _bacteriaManager.Setup();
        _difficultyManager = FindObjectOfType<DifficultyManager>();

        _bacteria = new List<BacteriaInfo>();
        _unusedBacteriaInfo = new List<BacteriaInfo>();

        // With updatesPerSecond 20 this is 0.05.
        _secondsPerUpdate = 1f / Brararia.Services.Config.updatesPerSecond;

        _tutorial = GetComponent<TutorialEngine>();
        _tutorial.Setup(this);
    }

    /// <summary>
    /// Order matters: ResetData clears the previous game before seeding, the mode is chosen before
    /// the loop starts, and the loop then drives the tutorial or the game alike.
    /// </summary>
    public void StartGame()
    {
        ResetData();
        // Each game but a playback draws a new seed, and every game seeds the generators here, so
        // a record of any game of the scene carries the seed its spawns came from.
        if (!_playbackMode)
        {
            _randomSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }
        _rand = new System.Random(_randomSeed);
        _startSpawnBacteria = new System.Random(_randomSeed);
        _bacteriaManager.Setup();
        Brararia.Services.Audio.FadeOutLowPass();
        _bacteriaManager.StartGame();

        // At month 0 with milestone 0 research is reached at once and, unannounced,
        // UsedAntibioticUpgrade(false) applies the first antibiotic and sets the next milestone to
        // GetNextResearchMilestone(0) months ahead.
        UpdateAntibioticResearchTime(false);

        // The tutorial is skipped when the first-play key exists or reads 1, unless ReplayTutorial
        // asked for it; otherwise it plays.
        if (Brararia.Services.Data.HasKey(AppConfig.FIRST_TIME_PLAY_KEY) || Brararia.Services.Data.GetInt(AppConfig.FIRST_TIME_PLAY_KEY) == 1)
        {
            if (!_replayTutorial)
            {
                PlayGame();
            }
            else
            {
                PlayTutorial();
            }
        }
        else
        {
            PlayTutorial();
        }

        _updateLoop = UpdateLoop();
        StartCoroutine(_updateLoop);

        if (EventGameStarted != null) EventGameStarted();

        Brararia.Services.Analytics.TrackGamePlayed();
        Brararia.Services.Tracker.TrackGamesPlayedInSession();
    }

    /// <summary>
    /// Strain settings start one increase below the configured starting values, and
    /// AllBacteriaCleared adds the increase back before each new wave; with numberStartingStrain 3
    /// and an increase of 1, the first wave has 2 strains and the next 3.
    /// </summary>
    private void ResetData()
    {
        _runningGame = true;
        _monthTime = 0;
        _spawnFrames = 0;
        _frameCounter = 0;
        _time = 0;
        _ids = 0;
        _researchTime = 0;
        _nextResearchMilestone = 0;
        _totalFrames = 0;
        _bonusClearTime = 0;
        _atBrink = false;
        
        if (!_playbackMode)
        {
            // In playback the spawns loaded by SetupReplayData are kept for the replay.
            _recordedSpawn = new Dictionary<int, List<int>>();
        }

        _researchedNewAntibiotic = false;
        _resistanceIsUselessTime = Time.realtimeSinceStartup;
        _pausedTime = 0f;

        _strainNumber = Brararia.Services.Config.numberStartingStrain - Brararia.Services.Config.increaseNumberStartingStrain;
        _minStrainMembers = Brararia.Services.Config.minMembersStartingStrain - Brararia.Services.Config.increaseMinMembersStartingStrain;
        _maxStrainMembers = Brararia.Services.Config.maxMembersStartingStrain - Brararia.Services.Config.increaseMaxMembersStartingStrain;

        AllowInput();
        KillAllBacteria();

        // Walking backwards lets RemoveAt drop each entry without shifting those still to be
        // visited.
        for (int i = _bacteria.Count - 1; i > -1; i--)
        {
            _unusedBacteriaInfo.Add(_bacteria[i]);
            _bacteria.RemoveAt(i);
        }

        Brararia.Services.Tracker.ResetStats();
    }

    public void KillAllBacteria()
    {
        _bacteriaManager.Destroy();
    }

    /// <summary>
    /// Resets again and replaces the game seed with a fixed 10, so every tutorial, in playback too,
    /// draws the same numbers.
    /// </summary>
    private void PlayTutorial()
    {
        ResetData();
        KillAllBacteria();
        _replayTutorial = false;

        _randomSeed = 10;
        _rand = new System.Random(_randomSeed);
        _startSpawnBacteria = new System.Random(_randomSeed);

        _nextResearchMilestone = 8;
        _playingTutorial = true;
        _bacteriaManager.Setup();

        if (EventTutorialStarted != null) EventTutorialStarted();

        _tutorial.StartGame();
    }

    /// <summary>
    /// If no game is running, the flag waits for the next StartGame.
    /// </summary>
    public void ReplayTutorial()
    {
        _replayTutorial = true;
        if (_runningGame)
        {
            StopGame(false);
            StartGame();
        }
    }

    /// <summary>
    /// Stopping without game over skips the high score and EventGameOver and raises
    /// EventGameStopped.
    /// </summary>
    public void Restart()
    {
        if (_runningGame)
        {
            StopGame(false);
            StartGame();
        }
    }

    private void PlayGame()
    {
        // In playback, starting strains come from the recorded spawn frames, not from this spawn;
        // those of frame 0 are played here, as the loop counts the frame up before it plays spawns.
        if (!_playbackMode)
        {
            CreateStartingBacteria();
        }
        else
        {
            UpdateBacteriaTimes();
        }

        _playingTutorial = false;
    }

    /// <summary>
    /// Marks first play as done so later starts skip the tutorial; outside playback the board-clear
    /// path then adds the tutorial bonus months and starts the first wave, while _playingTutorial
    /// stays true for two more seconds.
    /// </summary>
    public void TutorialCompleted()
    {
        Brararia.Services.Data.SetInt(AppConfig.FIRST_TIME_PLAY_KEY, 1);

        if (!_playbackMode)
        {
            _bacteriaManager.ClearBacteriaGroups();
            AllBacteriaCleared();
        }

        Invoke("FinishedPlayingTutorial", 2f);
    }

    private void FinishedPlayingTutorial()
    {
        _playingTutorial = false;

        Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.Tutorial);
    }

    /// <summary>
    /// Reads the three-line layout EmailDebugData writes: seed, JSON touch records, and a JSON map
    /// of frame to spawned ids. A malformed seed or frame key throws from int.Parse.
    /// </summary>
    public void SetupReplayData()
    {
        string[] lines = ReplayFile.text.Split('\n');

        _randomSeed = int.Parse(lines[0]);
        _rand = new System.Random(_randomSeed);
        _startSpawnBacteria = new System.Random(_randomSeed);

        JSONObject inputObj = new JSONObject(lines[1]);
        readData(inputObj);

        _recordedSpawn = new Dictionary<int, List<int>>();
        Dictionary<string, object> des = Json.Deserialize(lines[2]) as Dictionary<string, object>;
        foreach ( var kpair in des )
        {
            int frame = int.Parse(kpair.Key);
            _recordedSpawn.Add(frame, new List<int>());

            List<object> objects = kpair.Value as List<object>;
            for (int i = 0; i < objects.Count; i++)
            {
                int id = int.Parse(objects[i].ToString());
                _recordedSpawn[frame].Add(id);
            }
        }
        Debug.Log(_recordedSpawn.Count);
    }

    /// <summary>
    /// Only a top-level JSON object is read, one touch record per member; other types are ignored.
    /// </summary>
    private void readData(JSONObject obj)
    {
        switch (obj.type)
        {
            case JSONObject.Type.OBJECT:
            {
                for (int i = 0; i < obj.list.Count; i++)
                {
                    JSONObject j = obj.list[i];
    
                    ReadInputData(j);
                }
                break;
            }
        }
    }

    /// <summary>
    /// An object's fields are read by position: x, y, a released flag where 1 means released, and
    /// time; a string holds the record as nested JSON and is parsed and read again.
    /// </summary>
    private void ReadInputData(JSONObject obj)
    {
        switch (obj.type)
        {
            case JSONObject.Type.OBJECT:
                {
                    float x = obj.list[0].n;
                    float y = obj.list[1].n;
                    int released = (int)obj.list[2].n;
                    // UpdateLoop compares this with _totalFrames, so it counts loop frames.
                    float time = obj.list[3].n;
                    
                    TouchRecord record = new TouchRecord();
                    record.Position = new Vector2(x, y);
                    record.Released = released == 1 ? true : false;
                    record.Time = time;

                    _inputPlayback.Add(record);
                    break;
                }
            case JSONObject.Type.STRING:
                {
                    JSONObject j = new JSONObject(obj.str);
                    ReadInputData(j);
                    break;
                }
        }
    }

    /// <summary>
    /// Clearing _runningGame also ends the loop's while condition.
    /// </summary>
    public void StopGame(bool gameOver = true)
    {
        StopCoroutine(_updateLoop);
        // A cleared board's bonus months and refill strains end with the game, so none reach the next.
        StopAllCoroutines();
        _runningGame = false;

        _bacteriaManager.StopGame();

        if (gameOver)
        {
            SetHighScore();
            Brararia.Services.Analytics.TrackGameEnded();
            if (EventGameOver != null) EventGameOver();
        }
        else
        {
            if (EventGameStopped != null) EventGameStopped();
        }
    }

    /// <summary>
    /// Example: paused at 100 s and resumed at 112 s adds 12 s to _pausedTime.
    /// </summary>
    public void SetPaused(bool pause)
    {
        _paused = pause;

        if (!pause)
        {
            _pausedTime += Time.realtimeSinceStartup - _prePauseSeconds;
        }
        else
        {
            _prePauseSeconds = Time.realtimeSinceStartup;
        }

        _bacteriaManager.SetPaused(pause);
    }

    /// <summary>
    /// A paused pass still waits a step, so the loop resumes on its own when unpaused.
    /// </summary>
    private IEnumerator UpdateLoop()
    {
        var ad = FindObjectOfType<AntibioticDistribution>();

        // Index of the next replayed touch record.
        int frame = 0;
        while (_runningGame)
        {
            if (!_paused)
            {
                // One record is used per pass, once its frame is reached, so two records sharing a
                // frame (a quick tap) play back on consecutive passes.
                if (_playbackMode && frame < _inputPlayback.Count)
                {
                    float time = _inputPlayback[frame].Time;
                    if (time <= _totalFrames)
                    {
                        if (_inputPlayback[frame].Released)
                        {
                            ad.InputReleased();
                        }
                        else
                        {
                            ad.InputPressed(_inputPlayback[frame].Position, _inputPlayback[frame].Radius);
                        }

                        frame++;
                        if (frame >= _inputPlayback.Count)
                        {
                            Debug.LogError("PLAYBACK COMPLETE");
                        }
                    }
                }

                // In the tutorial months, research, strain creation and scheduled spawns stand
                // still, while BacteriaManager still updates.
                if (!_playingTutorial)
                {
                    UpdateTime();
                    UpdateAntibioticResearchTime();
                    CheckToSpawnNewBacteriaStrain();
                    UpdateBacteriaTimes();
                }

                _bacteriaManager.UpdateLoop();

                if (!_blockingInput)
                {
                    for (int i = 0; i < _updateCallbacks.Count; i++)
                    {
                        _updateCallbacks[i]();
                    }
                }

                //check lose condition
                if (BacteriaPercent() >= AppConfig.MAX_PERCENT || _bacteriaManager.IsDishFull() || Input.GetKeyDown(KeyCode.Escape))
                {
                    // Reaching a lose trigger ends the game only above
                    // MIN_BACTERIA_TO_END_GAME_WITH bacteria; TotalBacteria is then set to the
                    // maximum before StopGame.
                    if (_bacteriaManager.TotalBacteria > AppConfig.MIN_BACTERIA_TO_END_GAME_WITH)
                    {
                        _bacteriaManager.TotalBacteria = Brararia.Services.Config.maxBacteria;
                        StopGame(true);
                    }
                }

                CheckIfEscapedFromBrink();
                CheckIfResistanceIsUselessAchievement();
                CheckIfUpHillBattleComplete();
            }

            // Example: with a 0.05 s step, a pass expected at 10.00 s that runs at 10.02 s waits
            // 0.03 s. Until more than one frame is counted, never in the tutorial, every wait is
            // the full step.
            _deltaTime = _secondsPerUpdate;
            if (_totalFrames > 1 && _anticipatedFrameTime < Time.realtimeSinceStartup)
            {
                _deltaTime -= (Time.realtimeSinceStartup - _anticipatedFrameTime);
            }

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                // Pressing 0 advances 1200 months, 100 game years, in one pass.
                for (int i = 0; i < 1200; i++)
                {
                    AdvanceMonth();
                }
            }

            // Expected start time of the next pass, taken as the wait begins; the following pass
            // measures its lateness against it.
            _anticipatedFrameTime = Time.realtimeSinceStartup + _deltaTime;

            yield return new WaitForSeconds(_deltaTime);
        }
    }

    /// <summary>
    /// Writes the seed, the input replay data and the spawn record, one per line, in the layout
    /// SetupReplayData reads.
    /// </summary>
    public void EmailDebugData(Action callback)
    {
        string filedata = string.Empty;
        filedata += _randomSeed + "\n";
        filedata += FindObjectOfType<AntibioticDistribution>().GetInputReplayData() + "\n";
        filedata += Json.Serialize(_recordedSpawn) + "\n";

        Brararia.Services.Emailer.EmailData(filedata, callback);
    }

    /// <summary>
    /// Recording: a strain spawns one member once _totalFrames passes its LastTimeStamp, then is
    /// next due after frame + TimeBetweenBacteria; with 40 and a spawn at frame 101 the next comes
    /// on frame 142. Playback spawns only the ids recorded for this frame.
    /// </summary>
    private void UpdateBacteriaTimes()
    {
        if (!_playbackMode)
        {
            if (_bacteria.Count > 0)
            {
                BacteriaInfo bacteriaInfo = _bacteria[0];

                for (int i = 0; i < _bacteria.Count; i++)
                {
                    bacteriaInfo = _bacteria[i];
                    if (_totalFrames > bacteriaInfo.LastTimeStamp)
                    {
                        SpawnBacteria(bacteriaInfo.ID, false);
                        bacteriaInfo.LastTimeStamp = _totalFrames + bacteriaInfo.TimeBetweenBacteria;
                        // Writing the entry back keeps the new timestamp in the list.
                        _bacteria[i] = bacteriaInfo;
                    }
                }
            }
        }
        else
        {
            if (_recordedSpawn.ContainsKey(_totalFrames))
            {
                List<int> idList = _recordedSpawn[_totalFrames];
                for (int i = 0; i < idList.Count; i++)
                {
                    SpawnBacteria(idList[i]);
                }
            }
        }
    }

    /// <summary>
    /// The float cast keeps the curve position fractional; month 6 of a 60-month graph reads 0.1,
    /// where integer division would give 0.
    /// </summary>
    internal void SpawnBacteria(int id, bool force = false)
    {
        RecordBacteriaSpawn(id);

        int enduranceVal = _difficultyManager.GetEnduranceValueAtTime((float)_monthTime / Brararia.Services.Config.graphDurationGame);
        _bacteriaManager.CreateBacteria(id, enduranceVal, force);
    }

    /// <summary>
    /// Uses the fixed tutorial endurance and the caller's position and resistance, and records
    /// nothing.
    /// </summary>
    internal void SpawnBacteriaTutorial(int id, bool force, Vector2 position, int resitance)
    {
        int enduranceVal = Brararia.Services.Config.tutorialStartHealth;
        _bacteriaManager.CreateBacteriaTutorial(id, enduranceVal, force, position, resitance);
    }

    public void BacteriaStrainCreated()
    {
        if (EventBacteriaStrainCreated != null) EventBacteriaStrainCreated();
    }

    public void BacteriaCloned()
    {
        if (EventBacteriaCloned != null) EventBacteriaCloned();
    }

    public void BacteriaBecameResistant()
    {
        if (EventBacteriaBecameResistant != null) EventBacteriaBecameResistant();
    }

    public void ReleasingAntibiotics()
    {
        if (EventReleasingAntibiotics != null) EventReleasingAntibiotics();
    }

    internal void SetAllResistant()
    {
        _bacteriaManager.SetAllResistant();
    }

    public void NextTutorialStep()
    {
        _tutorialForceTapAndHold = false;
        _tutorial.NextStep();
    }

    internal void BlockInput()
    {
        _blockingInput = true;
    }

    internal void AllowInput()
    {
        _blockingInput = false;
    }

    internal void ForceTapAndHold()
    {
        _tutorialForceTapAndHold = true;
    }

    /// <summary>
    /// Groups ids by the current frame; one id can appear several times on a frame.
    /// </summary>
    private void RecordBacteriaSpawn(int id)
    {
        if (AppConfig.RECORD_PLAY && !_playbackMode)
        {
            if (_recordedSpawn == null)
            {
                _recordedSpawn = new Dictionary<int, List<int>>();
            }

            if (!_recordedSpawn.ContainsKey(_totalFrames))
            {
                _recordedSpawn.Add(_totalFrames, new List<int>());
            }

            _recordedSpawn[_totalFrames].Add(id);
        }
    }

    /// <summary>
    /// In the tutorial each kill is reported to the tutorial; EventBacteriaDied fires only when
    /// playSound is true.
    /// </summary>
    public void BacteriaRemoved(bool playSound)
    {
        if (_playingTutorial)
        {
            // The forced press is done once it kills, so a press held on past the step kills nothing
            // more.
            _tutorialForceTapAndHold = false;
            _tutorial.BacteriKilled();
        }

        Brararia.Services.Tracker.TrackBacteriaDestroyed();

        if (playSound && EventBacteriaDied != null) EventBacteriaDied();
    }

    /// <summary>
    /// Interval in frames is the virulence value over the step length; a value of 2 with 0.05 gives
    /// 40. LastTimeStamp set to now makes the first spawn due on the next counted frame.
    /// </summary>
    private int AddNewBacteriaType()
    {
        BacteriaInfo info;
        if (_unusedBacteriaInfo.Count > 0)
        {
            info = _unusedBacteriaInfo[0];
            _unusedBacteriaInfo.RemoveAt(0);
        }
        else
        {
            info = new BacteriaInfo();
        }

        info.TimeBetweenBacteria = _difficultyManager.GetVirulenceValueAtTime((float)_monthTime / Brararia.Services.Config.graphDurationGame) / _secondsPerUpdate;
        info.LastTimeStamp = _totalFrames;
        info.ID = _ids++;
        _bacteria.Add(info);

        return info.ID;
    }

    /// <summary>
    /// Example: graphDurationReal 600 at 20 updates per second is 12000 frames; over a
    /// graphDurationGame of 120 that is 100 frames per month, truncated by integer division.
    /// </summary>
    private int GetSegmentsPerMonth()
    {
        int segmentsPerMonth = 0;

        int realFrames = Brararia.Services.Config.graphDurationReal * Brararia.Services.Config.updatesPerSecond;
        int gameFrames = Brararia.Services.Config.graphDurationGame;
        segmentsPerMonth = realFrames / gameFrames;
        
        return segmentsPerMonth;
    }

    /// <summary>
    /// The counter rises first, so the month advances on the Nth frame of a segment.
    /// </summary>
    private void UpdateTime()
    {
        _frameCounter ++;
        if (_frameCounter >= GetSegmentsPerMonth())
        {
            AdvanceMonth();
        }

        _time += _secondsPerUpdate;
        _totalFrames++;
    }

    /// <summary>
    /// Also called by the board-clear bonus and the 0 key; resetting _frameCounter makes the next
    /// month wait a full segment.
    /// </summary>
    public void AdvanceMonth()
    {
        _monthTime++;

        Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.TimeSurvived);
        _bacteriaManager.TrackAllBacteriaTypes(_monthTime);

        _frameCounter = 0;
    }

    public void AddUpdateCallback(Action callback)
    {
        _updateCallbacks.Add(callback);
    }

    /// <summary>
    /// List.Remove drops only the first match, so a callback added twice stays once.
    /// </summary>
    public void RemoveUpdateCallback(Action callback)
    {
        if (_updateCallbacks.Contains(callback))
        {
            _updateCallbacks.Remove(callback);
        }
    }

    private void CreateStartingBacteria()
    {
        StartCoroutine(SpawnStartingSubBacteria());
    }

    /// <summary>
    /// Next's upper bound is exclusive, so min 3 and max 6 give 3 to 5 members; two end-of-frame
    /// waits follow every spawn and every strain, spreading the wave over rendered frames.
    /// </summary>
    private IEnumerator SpawnStartingSubBacteria()
    {
        for (int i = 0; i < _strainNumber; i++)
        {
            int id = AddNewBacteriaType();
            int am = _startSpawnBacteria.Next(_minStrainMembers, _maxStrainMembers);
            for (int j = 0; j < am; j++)
            {
                SpawnBacteria(id, true);
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Only while recording: an empty board triggers the clear path, and each time the spawn
    /// curve's rounded frame count is reached one strain-creation chance is drawn.
    /// </summary>
    public void CheckToSpawnNewBacteriaStrain()
    {
        if (!_playbackMode)
        {
            _spawnFrames++;
            if (_bacteriaManager.FullBacteriaCount() == 0)
            {
                AllBacteriaCleared();
            }

            float val = _difficultyManager.GetSpawnValueAtTime((float)_monthTime / Brararia.Services.Config.graphDurationGame);
            int actualFrame = Mathf.RoundToInt(val);

            if (_spawnFrames >= actualFrame)
            {
                //check spawn rate value
                if (_rand.Next(0, 7) > Brararia.Services.Config.globalSpawnRate)
                {
                    AddNewBacteriaType();
                }

                _spawnFrames = 0;
            }
        }
    }

    private void IncrementBoardClearBonusTime()
    {
        if (!_playingTutorial)
        {
            _bonusClearTime += Brararia.Services.Config.clearedBonusMonthsIncrement;
        }
    }

    /// <summary>
    /// The increment runs before this is read, so with 6 base months and an increment of 2 the
    /// first clear adds 8 and the second 10.
    /// </summary>
    public int GetBonusClearTime()
    {
        if (_playingTutorial)
        {
            return Brararia.Services.Config.tutorialClearedBonusMonths;
        }
        else
        {
            return Brararia.Services.Config.clearedBonusMonths + _bonusClearTime;
        }
    }

    /// <summary>
    /// Bonus, tracking and event come first; the strain settings then rise so the new wave is
    /// larger than the last.
    /// </summary>
    private void AllBacteriaCleared()
    {
        IncrementBoardClearBonusTime();
        StartCoroutine(AddToMonthTime(GetBonusClearTime()));

        Brararia.Services.Tracker.TrackBoardClearedInSession();
        Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.BoardClear);

        if (EventGameAllBacteriaCleared != null) EventGameAllBacteriaCleared();

        _minStrainMembers += Brararia.Services.Config.increaseMinMembersStartingStrain;
        _maxStrainMembers += Brararia.Services.Config.increaseMaxMembersStartingStrain;
        _strainNumber += Brararia.Services.Config.increaseNumberStartingStrain;

        CreateStartingBacteria();
    }

    /// <summary>
    /// Adds one month every 0.05 s without checking _paused; StopGame's StopAllCoroutines ends it.
    /// </summary>
    private IEnumerator AddToMonthTime(int am)
    {
        for (int i = 0; i < am; i++)
        {
            yield return new WaitForSeconds(.05f);
            AdvanceMonth();
        }
    }

    /// <summary>
    /// Once reached, the flag blocks repeats until an upgrade is used; announced research waits for
    /// the player, unannounced research is applied at once.
    /// </summary>
    private void UpdateAntibioticResearchTime(bool broadCast = true)
    {
        if (_monthTime >= _nextResearchMilestone && !_researchedNewAntibiotic)
        {
            _researchedNewAntibiotic = true;

            if (broadCast)
            {
                Brararia.Services.Tracker.TrackAntibioticCreated(_monthTime);
                Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.AntibioticsResearched);
                if (EventAntibioticResearched != null) EventAntibioticResearched(broadCast);
            }
            else
            {
                UsedAntibioticUpgrade(false);
            }
        }
    }

    /// <summary>
    /// The next milestone counts from the current month, with _researchTime growing 0, 0.1, 0.2
    /// over successive upgrades.
    /// </summary>
    public void UsedAntibioticUpgrade(bool broadCast = true)
    {
        if (broadCast)
        {
            if (EventAntibioticsUsed != null) EventAntibioticsUsed(true);

            Brararia.Services.Tracker.TrackAntibioticUsed(_monthTime);

            if (_playingTutorial)
            {
                TutorialAntibioticsUpgraded();
            }
        }

        _bacteriaManager.NewAntibioticsResearched();
        _nextResearchMilestone = _monthTime + _difficultyManager.GetNextResearchMilestone(_researchTime);
        _researchTime += .1f;
        _researchedNewAntibiotic = false;
    }

    /// <summary>
    /// This milestone is an absolute month, not added to _monthTime.
    /// </summary>
    internal void TutorialAntibioticsResearched()
    {
        _nextResearchMilestone = _difficultyManager.GetNextResearchMilestone(0);
        if (EventAntibioticResearched != null) EventAntibioticResearched(true);
    }

    internal void TutorialAntibioticsUpgraded()
    {
        _bacteriaManager.NewAntibioticsResearchedTutorial();
        _tutorial.NextStep();
    }

    public string GetCurrentMonth()
    {
        return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(GetCurrentMonthNumber());
    }

    /// <summary>
    /// Real current month shifted by game months, kept in 1 to 12; month 3 with _monthTime 11 gives
    /// (2 + 11) % 12 + 1 = 2.
    /// </summary>
    public int GetCurrentMonthNumber()
    {
        return (System.DateTime.Now.Month - 1 + _monthTime) % 12 + 1;
    }

    /// <summary>
    /// Same sum divided by 12 gives whole years to add; month 3 with _monthTime 11 adds 1.
    /// </summary>
    public string GetCurrentYear()
    {
        int addYears = (System.DateTime.Now.Month - 1 + _monthTime) / 12;
        return (System.DateTime.Now.Year + addYears).ToString();
    }

    public string GetNextMilestoneMonth()
    {
        return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((System.DateTime.Now.Month - 1 + _nextResearchMilestone) % 12 + 1);
    }

    public int GetMonthsUntilMilestone()
    {
        // Never below 0, even after the milestone month has passed.
        return Mathf.Max((_nextResearchMilestone - _monthTime), 0);
    }

    /// <summary>
    /// Example: 27 months lasted gives 2 years here and 3 months from GetMonthsLasted.
    /// </summary>
    public int GetYearsLasted()
    {
        return _monthTime / 12;
    }

    public int GetMonthsLasted()
    {
        return _monthTime % 12;
    }

    /// <summary>
    /// Years compare first, then months; only an improvement is saved and uploaded.
    /// </summary>
    public void SetHighScore()
    {
        int months = GetMonthsLasted();
        int years = GetYearsLasted();

        int highestYear = Brararia.Services.Data.GetInt(AppConfig.LONGEST_DATE_YEAR_KEY);
        int highestMonth = Brararia.Services.Data.GetInt(AppConfig.LONGEST_DATE_MONTH_KEY);

        if (years > highestYear || (years == highestYear && months > highestMonth))
        {
            Brararia.Services.Data.SetInt(AppConfig.LONGEST_DATE_MONTH_KEY, months);
            Brararia.Services.Data.SetInt(AppConfig.LONGEST_DATE_YEAR_KEY, years);
            Brararia.Services.Data.Save();

            Brararia.Services.Achievements.UploadHighscoreToLeaderboards();
        }
    }

    /// <summary>
    /// The in-game calendar date now, not the stored best.
    /// </summary>
    public string GetHighScoreString()
    {
        return GetCurrentMonth() + " " + GetCurrentYear();
    }

    public int GetTotalMonthsLasted()
    {
        return _monthTime;
    }

    /// <summary>
    /// Returns whole years only.
    /// </summary>
    public int GetDateLastedAsDecimal()
    {
        return GetYearsLasted();
    }

    private void Destroy()
    {
        _bacteriaManager.Destroy();
    }

    /// <summary>
    /// Subtracting the pause total at both ends leaves only unpaused seconds since the climb:
    /// reached at 100 s with 5 s paused gives 95, and at 130 s with 12 s paused that is 23 seconds.
    /// </summary>
    private void CheckIfEscapedFromBrink()
    {
        if (BacteriaPercent() >= Brararia.Services.Config.achievementBrinkUpperLimit)
        {
            if (!_atBrink)
            {
                _brinkTime = Time.realtimeSinceStartup - _pausedTime;
            }

            _atBrink = true;
        }

        if (_atBrink)
        {
            if (BacteriaPercent() <= Brararia.Services.Config.achievementBrinkEscapeLimit)
            {
                if ((Time.realtimeSinceStartup - _brinkTime - _pausedTime) < Brararia.Services.Config.achievementBrinkTimeLimit)
                {
                    Debug.Log("ESCAPED");
                    Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.EscapeFromBrink);
                }
                // Escaped in time or not, the next climb to the upper limit starts a new timing.
                _atBrink = false;
            }
        }
    }

    /// <summary>
    /// Awarded once pause-free time since the last input, or game start, exceeds the target.
    /// </summary>
    private void CheckIfResistanceIsUselessAchievement()
    {
        if ((Time.realtimeSinceStartup - _resistanceIsUselessTime - _pausedTime) > Brararia.Services.Config.achievementResistanceIsUselessTarget)
        {
            if (!_achieved)
            {
                Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.ReistanceIsUseless);
                _achieved = true;
            }
        }
    }

    /// <summary>
    /// Restarts the resistance achievement's timer.
    /// </summary>
    public void InputUsed()
    {
        _resistanceIsUselessTime = (Time.realtimeSinceStartup - _pausedTime);

        if (EventInputUsed != null) EventInputUsed();
    }

    /// <summary>
    /// Time counts while the percentage stays at or above the tier-one limit; any pass below it
    /// moves the start to now.
    /// </summary>
    private void CheckIfUpHillBattleComplete()
    {
        if (BacteriaPercent() >= Brararia.Services.Config.percentAtWhichToFlashBacteriaBarTierOne)
        {
            if ((Time.realtimeSinceStartup - _upHillBattleTime - _pausedTime) > Brararia.Services.Config.achievementUphillBattleTarget)
            {
                if (!_achievedUpHillBattle)
                {
                    Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.UpHill);
                    _achievedUpHillBattle = true;
                }
            }
        }
        else
        {
            _upHillBattleTime = (Time.realtimeSinceStartup - _pausedTime);
        }
    }
}
