/*
 * Keeps every live bacterium in a flat list and in lists grouped by type id, and drives their life
 * cycle: warming object pools at setup, creating new strains or clones, bathing them in
 * antibiotics, and removing them through a throttled death queue. StartGame clears old state and
 * starts a background loop. While unpaused, that loop recomputes each bacterium's free grow points
 * and resistance chance under _bacteriaLock. The main thread's UpdateLoop ticks every bacterium,
 * forwards counted resistance events and destroys at most one queued death per frame. Mutating
 * public methods take the same lock, so the lists and the shared _b1/_b2 scratch fields hold still
 * during a pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class BacteriaManager : ManagedMonoBehaviour
{
    /// <summary>
    /// Sum of the radii of all bacteria, rebuilt on each UpdateLoop; it is not a count of them.
    /// </summary>
    public float TotalBacteria;
    /// <summary>
    /// An index into this list is a bacterium's PrefabID; clones reuse their parent's index, while
    /// new strains draw one at random.
    /// </summary>
    public List<BaseBacteria> BacteriaPrefabs;

    /// <summary>
    /// Keyed by type id. Remove never deletes a key, so a type's list can stay here empty after its
    /// last member is removed.
    /// </summary>
    private Dictionary<int, List<BaseBacteria>> _bacteriaGroupedByType;
    private List<BaseBacteria> _allBacteria;
    private PetriDish _petridish;
    private float _timeToSpawn;

    /// <summary>
    /// Scratch references reused by the loops below and shared between the background pass and
    /// main-thread methods; both sides touch them only while holding _bacteriaLock.
    /// </summary>
    private BaseBacteria _b1;
    private BaseBacteria _b2;
    private List<BaseBacteria> _bacteriaToOperateOn;
    private System.Random _rand;
    /// <summary>
    /// Separate generators, so choosing a parent to clone and choosing the angle and radius of a
    /// new strain's spawn point each draw from their own sequence.
    /// </summary>
    private System.Random _bacteriaCloneRand;
    private System.Random _angleRand;
    private System.Random _radiusRand;
    /// <summary>
    /// Last issued bacterium ID; StartGame resets it to 0 and it is pre-incremented, so the first
    /// bacterium gets 1.
    /// </summary>
    private int _bacteriaID;
    /// <summary>
    /// Recorded creations as printed JSON, keyed by the record's size at insertion ("0", "1", ...);
    /// it is filled only when AppConfig.RECORD_PLAY is set.
    /// </summary>
    private Dictionary<string, string> _record;

    /// <summary>
    /// Deaths waiting for UpdateDeathQueue to destroy them one per frame; _deathQueuePool recycles
    /// the wrapper objects.
    /// </summary>
    List<BacteriaDeathObject> _deathQueue;
    List<BacteriaDeathObject> _deathQueuePool;
    /// <summary>
    /// Set by the main thread to request an overlap pass; the background loop reads it and clears
    /// it.
    /// </summary>
    private bool _shouldUpdateBacteria;
    private bool _runningGame;
    private bool _paused;
    private int _threadID;
    private int _bacteriaResistantMessageCount;
    /// <summary>
    /// True when the head of _deathQueue has already been destroyed and must be popped on the next
    /// UpdateDeathQueue.
    /// </summary>
    private bool _removeFromQueue;
    // Held by the background pass and by the main thread while it changes the bacteria lists.
    private readonly object _bacteriaLock = new object ();

    /// <summary>
    /// Seeds four generators from the engine and warms both pools; it must run before StartGame,
    /// which uses the collections made here.
    /// </summary>
    public override void Setup(params UnityEngine.Object[] args)
    {
        _rand = new System.Random (Brararia.Services.Engine.GetRandomSeed ());
        _bacteriaCloneRand = new System.Random (Brararia.Services.Engine.GetRandomSeed ());
        _angleRand = new System.Random(Brararia.Services.Engine.GetRandomSeed());
        _radiusRand = new System.Random(Brararia.Services.Engine.GetRandomSeed() / 2);
        _bacteriaGroupedByType = new Dictionary<int, List<BaseBacteria>>();
        _allBacteria = new List<BaseBacteria> ();
        _deathQueue = new List<BacteriaDeathObject> ();
        _record = new Dictionary<string, string> ();
        GenerateAllBacteriaPool ();
        GenerateDeathQueuePool ();
    }

    /// <summary>
    /// Creates maxBacteria / BacteriaPrefabs.Count instances of each prefab and returns them to the
    /// pool at once, so later createPooled calls can reuse them. Integer division with 100 and 3
    /// prefabs gives 33 each, 99 in all.
    /// </summary>
    void GenerateAllBacteriaPool ()
    {
        int prefabCount = 0;
		int bacteriaToMake = Brararia.Services.Config.maxBacteria / BacteriaPrefabs.Count;
        List<GameObject> newBacteria = new List<GameObject> ();
        for (int i = 0; i < BacteriaPrefabs.Count; i++)
        {
            for (int j = 0; j < bacteriaToMake; j++)
            {
                // prefabCount always equals i here, so each outer pass fills the pool for one
                // prefab.
                GameObject go = ObjectPoolManager.createPooled (BacteriaPrefabs [prefabCount].gameObject, Vector3.zero, Quaternion.identity);
                go.name = "Bacteria" + j;
                newBacteria.Add (go);
            }

            // Instances go back only after the whole batch exists, so the pool has to allocate
            // distinct objects instead of handing back the same one.
            for (int j = 0; j < bacteriaToMake; j++)
            {
                ObjectPoolManager.destroyPooled (newBacteria [j]);
            }
            newBacteria.Clear ();
            prefabCount++;
        }
    }

    /// <summary>
    /// Preallocates 20 death wrappers; GetDeathQueueObjectFromPool allocates more when these run
    /// out, and RemoveObject returns each one.
    /// </summary>
    void GenerateDeathQueuePool ()
    {
        _deathQueuePool = new List<BacteriaDeathObject> ();
        for (int i = 0; i < 20; i++)
        {
            _deathQueuePool.Add (new BacteriaDeathObject ());
        }
    }

    /// <summary>
    /// Takes from the front of the pool, or allocates a fresh wrapper when the pool is empty, so it
    /// never returns null.
    /// </summary>
    BacteriaDeathObject GetDeathQueueObjectFromPool ()
    {
        if (_deathQueuePool.Count > 0)
        {
            BacteriaDeathObject temp = _deathQueuePool [0];
            _deathQueuePool.RemoveAt (0);
            return temp;
        }

        return new BacteriaDeathObject ();
    }

    /// <summary>
    /// Destroy clears any previous round before the dish is looked up. _runningGame must be true
    /// before the background loop starts, or its while loop would exit at once.
    /// </summary>
    public void StartGame ()
    {
        Destroy ();
        _record = new Dictionary<string, string> ();
        _petridish = GameObject.FindObjectOfType<PetriDish>();
        _runningGame = true;
        _bacteriaID = 0;

        // ThreadedUpdate reads its argument as a thread id and stores it in _threadID, which
        // StopGame later passes to ThreadManager.Stop.
        StartCoroutine (ThreadManager.Start (ThreadedUpdate, null, 0));
    }

    public void StopGame ()
    {
        // Clearing this lets the background loop end after its current sleep, on top of the
        // request to ThreadManager.
        _runningGame = false;
        ThreadManager.Stop (_threadID);
    }

    /// <summary>
    /// Forwards the flag to each bacterium. The background loop checks _paused on each cycle and
    /// skips its work, but it keeps sleeping and looping.
    /// </summary>
    public void SetPaused(bool pause)
    {
        for (int i = 0; i < _allBacteria.Count; i++)
        {
            _allBacteria [i].SetPaused (pause);
        }
        _paused = pause;
    }

    /// <summary>
    /// Main-thread tick: each bacterium updates in list order, then pending resistance callbacks
    /// fire and the death queue advances one step.
    /// </summary>
    public override void UpdateLoop ()
    {
        TotalBacteria = 0f;
        for (int i = 0; i < _allBacteria.Count; i++)
        {
            _allBacteria [i].UpdateLoop ();
            TotalBacteria += _allBacteria [i].Radius;
        }

        // The counter is incremented by BacteriaBecameResistant and drained here, so the engine
        // callback runs on the main loop; the lock keeps the background pass from counting mid-drain.
        lock (_bacteriaLock)
        {
            for (int i = 0; i < _bacteriaResistantMessageCount; i++)
            {
                Brararia.Services.Engine.BacteriaBecameResistant ();
            }

            _bacteriaResistantMessageCount = 0;
        }

        UpdateDeathQueue ();
    }


    /// THIS STUFF RUNS ON ANOTHER THREAD /// <summary>
    /// All The stuff that runs on another Thread
    /// Thread: Overlap
    /// </summary>
    /// <param name="threadID">Thread identifier.</param>
    void ThreadedUpdate (object threadID)
    {
        // Loops until StopGame clears _runningGame; each cycle may run an overlap pass and then
        // updates every bacterium's resistance chance.
        _threadID = (int)threadID;
        while (_runningGame)
        {
            if (!_paused)
            {
                // The main thread creates, removes and bathes bacteria under the same lock, so the
                // lists and _b1/_b2 hold still for a whole pass; the lock is not held over the sleep.
                lock (_bacteriaLock)
                {
                    // Each stage has its own try, so an exception in the overlap pass still lets
                    // resistance update and keeps the loop alive.
                    try
                    {
                        if (_shouldUpdateBacteria)
                        {
                            // Cleared before the pass, so a request made during it gets a pass of its own.
                            _shouldUpdateBacteria = false;
                            CheckAllBacteriaForOverlappingPoints ();
                        }
                    } catch
                    {
                        Debug.Log("ERROR THROWN IN OVERLAPS");
                    }

                    try
                    {
                        for (int i = 0; i < _allBacteria.Count; i++)
                        {
                            _allBacteria [i].UpdateResistanceChance ();
                        }
                    } catch
                    {
                        Debug.Log("ERROR THROWN IN RESISTANCE");
                    }
                }
            }

            // Sleeps for one engine update interval; for example, 0.25 seconds rounds to 250 ms.
            // The sleep also runs while paused.
            System.Threading.Thread.Sleep (Mathf.RoundToInt (Brararia.Services.Engine.GetSecondsPerUpdate() * 1000));
        }
    }

    /// <summary>
    /// Also true for a type whose list Remove has emptied.
    /// </summary>
    public bool ContainsBacteriaOfID(int id)
    {
        return _bacteriaGroupedByType.ContainsKey (id);
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that was never created; ContainsBacteriaOfID can check
    /// first.
    /// </summary>
    public int BacteriaCount(int id)
    {
        return _bacteriaGroupedByType [id].Count;
    }

    public int FullBacteriaCount()
    {
        return _allBacteria.Count;
    }

    /// <summary>
    /// For each non-empty type, reports every resistant member one at a time and the non-resistant
    /// members as one total. Both reports use the index of the type's original colour in the colour
    /// list, which is -1 if the colour is absent.
    /// </summary>
    public void TrackAllBacteriaTypes (int month)
    {
        foreach (KeyValuePair<int, List<BaseBacteria>> pair in _bacteriaGroupedByType)
        {
            int growCount = 0;
            if (pair.Value.Count > 0)
            {
                int resID = Brararia.Services.Colours.AllBacteriaColours.IndexOf (pair.Value [0].OriginalColor);
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value [i].IsResistant ())
                    {
                        Brararia.Services.Tracker.TrackBacteriaTurnedResistant (month, resID, 1);     // Track Bacteria becoming resistant
                    } else
                    {
                        growCount++;
                    }
                }
                Brararia.Services.Tracker.TrackBacteriaGrown (month, resID, growCount);               // Track Bacteria grouped by type
            }
        }
    }

    /// <summary>
    /// A type may grow when it is new or when at least one member has free grow points. An existing
    /// type grows by cloning; a new one gets a random free spawn point and gives up if 11 tries
    /// find none.
    /// </summary>
    public void CreateBacteria(int id, int health, bool forceCheck)
    {
        lock (_bacteriaLock)
        {
            if (!_bacteriaGroupedByType.ContainsKey (id) || CanGrowBacteria (id))
            {
                BaseBacteria clone;
                GetBacteriaToClone(id, out clone);

                // Left at zero when cloning, because CreateBacteriaInternal replaces it with the
                // parent's grow point.
                Vector2 position = new Vector2();
                if (clone == null)
                {
                    if (!CalculatePoint (out position, 0.5f))
                    {
                        return;
                    }
                }
                CreateBacteriaInternal (clone, id, health, forceCheck, position);
            }
        }
    }

    /// <summary>
    /// Like CreateBacteria, but the caller supplies the spawn point for a new type, and a
    /// resistance of 0 also calls BlockResistance.
    /// </summary>
    public void CreateBacteriaTutorial(int id, int health, bool forceCheck, Vector2 position, int resistance)
    {
        lock (_bacteriaLock)
        {
            if (!_bacteriaGroupedByType.ContainsKey (id) || CanGrowBacteria (id))
            {
                BaseBacteria clone;
                GetBacteriaToClone(id, out clone);

                // Null means the point lay outside the dish margin and nothing was created.
                BaseBacteria newBacteria = CreateBacteriaInternal (clone, id, health, forceCheck, position);
                if (newBacteria == null)
                {
                    return;
                }
                if (resistance == 0)
                {
                    newBacteria.BlockResistance ();
                }
                newBacteria.Resistance = resistance;
            }
        }
    }

    /// <summary>
    /// Every caller shown holds _bacteriaLock. Builds one bacterium from the pool and registers it
    /// in both collections, or returns null when the point is too near the rim.
    /// </summary>
    BaseBacteria CreateBacteriaInternal(BaseBacteria clone, int id, int health, bool forceCheck, Vector2 position)
    {
        if (clone)
        {
            position = clone.GetPointToGrowNewBacteriaFrom ();
        }


        // Rejects points farther from the dish centre than its radius minus 0.5: with a radius of
        // 5, a point 4.6 away is refused and one 4.4 away is kept.
        if (Vector2.Distance (position, _petridish.Position) > (_petridish.Radius - 0.5f))
        {
            return null;
        }

        // New strains pick a random prefab; clones keep their parent's.
        int prefabID = clone == null ? _rand.Next (0, BacteriaPrefabs.Count) : clone.PrefabID;
        BaseBacteria b = ObjectPoolManager.createPooled (BacteriaPrefabs [prefabID].gameObject, Vector3.zero, Quaternion.identity).GetComponent<BaseBacteria>();
        b.gameObject.name = "Bacteria" + id;
        b.transform.SetParent (transform);
        b.PrefabID = prefabID;

        if (clone)          // Clone other bacteria
        {
            // Copying first and then setting Position leaves the parent's position as
            // SpawnPosition while the clone sits at the grow point.
            CloneBacteria (b, clone);
            b.Position = position;
            clone.Cloned ();
            Brararia.Services.Engine.BacteriaCloned ();
        } else
        {                   // New Bacteria
            b.Position = position;
            b.SpawnPosition = b.Position;
            // A new strain reserves a colour for this type id; Remove hands it back when the
            // type's last member goes.
            b.BacteriaColor = Brararia.Services.Colours.GetUnusedBacteriaColor (id);
            b.OriginalColor = b.BacteriaColor;
            Brararia.Services.Engine.BacteriaStrainCreated();
        }

        b.Setup (this);
        b.TypeID = id;
        // Pre-increment makes IDs start at 1 after StartGame resets the counter to 0.
        b.ID = ++_bacteriaID;
        b.Health = health;
        // Neighbours drop their free points inside a new clone once its position, rectangle and ID
        // are set.
        if (clone)
        {
            UpdateOverlapsOnNewGrownBacteria (b);
        }

        if (_bacteriaGroupedByType.ContainsKey (id))
        {
            _bacteriaGroupedByType [id].Add (b);
        } else
        {
            List<BaseBacteria> bacteriaOfType = new List<BaseBacteria> ();
            bacteriaOfType.Add (b);
            _bacteriaGroupedByType.Add (id, bacteriaOfType);
        }

        // Keys come from the record's current size, so entries are numbered in creation order.
        if (AppConfig.RECORD_PLAY)
        {
            JSONObject jsonData = new JSONObject (JSONObject.Type.OBJECT);
            jsonData.AddField ("Type", b.TypeID);
            jsonData.AddField ("ID", b.ID);
            jsonData.AddField ("Health", b.Health);
            jsonData.AddField ("Resistance", b.Resistance);
            jsonData.AddField ("PositionX", b.Position.x);
            jsonData.AddField ("PositionY", b.Position.y);
            jsonData.AddField ("SpawnPositionX", b.SpawnPosition.x);
            jsonData.AddField ("SpawnPositionY", b.SpawnPosition.y);
            jsonData.AddField ("Time", Time.realtimeSinceStartup);
            jsonData.AddField ("bacteriaPrefabID", prefabID);
            _record.Add (_record.Count.ToString (), jsonData.Print (false));
        }

        // Added to the flat list after the neighbour update; that update also skips the newcomer
        // by ID.
        _allBacteria.Add (b);

        // With forceCheck the full overlap pass runs now on the calling thread, which already
        // holds the lock. Otherwise the background loop runs it on its next cycle.
        if (forceCheck)
        {
            CheckAllBacteriaForOverlappingPoints ();
        } else
        {
	        _shouldUpdateBacteria = true;
        }
        NotifyBacteriaOfNewGrowth (id, b);
        return b;
    }

    /// <summary>
    /// Raises every bacterium to the configured maximum resistance and re-evaluates it.
    /// </summary>
    public void SetAllResistant()
    {
        lock (_bacteriaLock)
        {
            if (_allBacteria.Count > 0)
            {
                for (int i = 0; i < _allBacteria.Count; i++)
                {
                    _allBacteria [i].Resistance = Brararia.Services.Config.maximumResistance;
                    _allBacteria [i].CheckIfResistant (false);
                }
            }
        }
    }

    /// <summary>
    /// Only increments the counter; UpdateLoop later raises one engine event per increment, so
    /// three calls between frames give three BacteriaBecameResistant events.
    /// </summary>
    public void BacteriaBecameResistant()
    {
        _bacteriaResistantMessageCount += 1;
    }

    /// <summary>
    /// Rebuilds a recorded bacterium with its stored ID, prefab, positions and resistance, draws no
    /// random values and raises no engine creation events. _bacteriaID is left unchanged, and
    /// neighbour grow points are refreshed only by the later background pass.
    /// </summary>
    public void Playback (int id, int typeID, int prefabID, int health, int resistance, Vector2 position, Vector2 spawnPosition)
    {
        lock (_bacteriaLock)
        {
            if (!_bacteriaGroupedByType.ContainsKey (typeID) || CanGrowBacteria (typeID))
            {
                BaseBacteria b = ObjectPoolManager.createPooled (BacteriaPrefabs[prefabID].gameObject, Vector3.zero, Quaternion.identity).GetComponent<BaseBacteria>();
                b.gameObject.name = "Bacteria" + typeID;
                b.transform.SetParent (transform);
                b.PrefabID = prefabID;
                b.Position = position;
                b.SpawnPosition = spawnPosition;
                // The colour comes fresh from the colour service, not from the record.
                b.BacteriaColor = Brararia.Services.Colours.GetUnusedBacteriaColor (typeID);
                b.OriginalColor = b.BacteriaColor;
                b.Setup (this);
                b.TypeID = typeID;
                b.ID = id;
                b.Health = health;
                b.Resistance = resistance;

                if (_bacteriaGroupedByType.ContainsKey (typeID))
                {
                    _bacteriaGroupedByType [typeID].Add (b);
                } else
                {
                    List<BaseBacteria> bacteriaOfType = new List<BaseBacteria> ();
                    bacteriaOfType.Add (b);
                    _bacteriaGroupedByType.Add (typeID, bacteriaOfType);
                }

                _allBacteria.Add (b);
                _shouldUpdateBacteria = true;
                NotifyBacteriaOfNewGrowth (typeID, b);
            }
        }
    }

    /// <summary>
    /// Copies the parent (b2) onto the new bacterium (b1). The parent's position becomes the spawn
    /// position, colours and resistance are inherited, and rotation is inherited only when visuals
    /// are drawn and a shape exists.
    /// </summary>
    void CloneBacteria (BaseBacteria b1, BaseBacteria b2)
    {
        b1.SpawnPosition = b2.Position;
        b1.BacteriaColor = b2.BacteriaColor;
        b1.OriginalColor = b2.OriginalColor;
        if (AppConfig.DRAW_VISUALS && b2.Display && b2.Display.Shape)
        {
            b1.SpawnRotation = b2.Display.Shape.localRotation.eulerAngles;
        }
        b1.Resistance = b2.Resistance;
    }

    /// <summary>
    /// Lets each existing bacterium within twice its own radius of the newcomer trim its grow
    /// points; this is not a full pass.
    /// </summary>
    void UpdateOverlapsOnNewGrownBacteria (BaseBacteria b)
    {
        if (_allBacteria.Count > 0)
        {
            _b1 = _allBacteria [0];

            for (int i = 0; i < _allBacteria.Count; i++)
            {
                _b1 = _allBacteria [i];
                if ((_b1.ID != b.ID) && QuickDistance(_b1.Position, b.Position) < _b1.Radius * 2)
                {
                    _b1.UpdateGrowPointsWithBacteriaRange (b);
                }
            }
        }
    }

    /// <summary>
    /// False for an empty dish; true only when no bacterium of any type has a free grow point.
    /// </summary>
    public bool IsDishFull ()
    {
        lock (_bacteriaLock)
        {
            bool dishFull = true;

            if (_allBacteria.Count > 0)
            {
                _b1 = _allBacteria [0];

                for (int i = 0; i < _allBacteria.Count; i++)
                {
                    _b1 = _allBacteria [i];
                    if (_b1.CanGrowBacteria ())
                    {
                        dishFull = false;
                        break;
                    }
                }
            } else
            {
                dishFull = false;
            }

            return dishFull;
        }
    }

    /// <summary>
    /// False for an unknown id and for an empty list; true as soon as any member can grow.
    /// </summary>
    bool CanGrowBacteria (int id)
    {
        bool returnValue = false;
        if (_bacteriaGroupedByType.ContainsKey (id))
        {
            _bacteriaToOperateOn = _bacteriaGroupedByType [id];

            for (int i = 0; i < _bacteriaToOperateOn.Count; i++)
            {
                if (_bacteriaToOperateOn [i].CanGrowBacteria ())
                {
                    returnValue = true;
                    break;
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Full pass with n×n comparisons, so 100 bacteria means 10,000 checks. Each bacterium resets
    /// its grow points and drops those near any neighbour within twice its own radius. Only if
    /// points remain does it drop those near the rim.
    /// </summary>
    void CheckAllBacteriaForOverlappingPoints ()
    {
        if (_allBacteria.Count > 0)
        {
            _b1 = _allBacteria [0];

            for (int i = 0; i < _allBacteria.Count; i++)
            {
                _b1 = _allBacteria [i];
                _b1.ResetGrowPoints ();

                for (int j = 0; j < _allBacteria.Count; j++)
                {
                    _b2 = _allBacteria [j];
                    if (!(_b1.ID.Equals (_b2.ID)) && QuickDistance(_b1.Position, _b2.Position) < _b1.Radius * 2)
                    {
                        _b1.UpdateGrowPointsWithBacteriaRange (_b2);
                    }
                }

                if (_b1.CanGrowBacteria ())
                {
                    _b1.UpdateGrowPointsWithDistanceToEdge (_petridish);
                }
            }
        }
    }

    /// <summary>
    /// Edge-only variant of the pass above; the threadID argument is not read.
    /// </summary>
    void CheckAllBacteriaForProximityToEdge (object threadID)
    {
        if (_allBacteria.Count > 0)
        {
            _b1 = _allBacteria [0];

            for (int i = 0; i < _allBacteria.Count; i++)
            {
                _b1 = _allBacteria [i];
                if (_b1.CanGrowBacteria ())
                {
                    _b1.UpdateGrowPointsWithDistanceToEdge (_petridish);
                }
            }
        }
    }

    /// <summary>
    /// Throws if the id has no group, so callers add the bacterium to its group first. Every
    /// same-type bacterium except the newcomer gets a NewGrowth call.
    /// </summary>
    void NotifyBacteriaOfNewGrowth(int id, BaseBacteria newGrowth)
    {
        _bacteriaToOperateOn = _bacteriaGroupedByType [id];

        for (int i = 0; i < _bacteriaToOperateOn.Count; i++)
        {
            if (_bacteriaToOperateOn [i].ID != newGrowth.ID)
            {
                _bacteriaToOperateOn [i].NewGrowth ();
            }
        }
    }

    /// <summary>
    /// Picks random members until one can grow. Callers check CanGrowBacteria first, so for an
    /// existing type such a member exists. Yields null for an unknown type id.
    /// </summary>
    void GetBacteriaToClone (int id, out BaseBacteria clone)
    {
        _bacteriaToOperateOn = _bacteriaGroupedByType.ContainsKey (id) ? _bacteriaGroupedByType [id] : null;
        if (_bacteriaToOperateOn != null)
        {
            _b1 = _bacteriaToOperateOn [_bacteriaCloneRand.Next (0, _bacteriaToOperateOn.Count)];

            while (!_b1.CanGrowBacteria ())
            {
                _b1 = _bacteriaToOperateOn [_bacteriaCloneRand.Next (0, _bacteriaToOperateOn.Count)];
            }

            clone = _b1;
        } else
        {
            clone = null;
        }
    }

    /// <summary>
    /// Samples up to 11 random points in a disc of radius (dish radius - r) around the origin and
    /// accepts the first with no 2D collider within 0.2. If all fail, it returns false with the
    /// last point tried. With a dish radius of 5 and r = 0.5, the distance reaches up to 4.5.
    /// </summary>
    bool CalculatePoint (out Vector2 point, float r)
    {
        bool currentPointIsValid = false;
        Vector2 position = Vector2.zero;

        double angle = 0;
        double radius = 0;

        float x;
        float y;

        int count = 0;
        while (!currentPointIsValid)
        {
            angle = _angleRand.NextDouble () * Mathf.PI * 2.0f;
            // The distance is uniform in [0, R - r), so points fall more densely near the centre
            // than uniform-by-area sampling would place them.
            radius = ((_petridish.Radius - r) * _radiusRand.NextDouble ());
            x = (float)(radius * System.Math.Cos (angle));
            y = (float)(radius * System.Math.Sin (angle));

            position = new Vector2 (x, y);

            if (!Overlaps (position))
            {
                currentPointIsValid = true;
            }

            count++;
            if (count > 10)
            {
                break;
            }
        }

        point = position;
        return currentPointIsValid;
    }

    /// <summary>
    /// Any 2D collider within 0.2 units counts as an overlap, whatever object owns it.
    /// </summary>
    private bool Overlaps(Vector3 position)
    {
        Collider2D touching = Physics2D.OverlapCircle (position, 0.2f);

        if (touching)
        {
            return true;
        } else
        {
            return false;
        }
    }

    /// <summary>
    /// Only requests an overlap pass; the background loop runs it on its next cycle.
    /// </summary>
    public void Released ()
    {
        _shouldUpdateBacteria = true;
    }

    /// <summary>
    /// Under forced tap-and-hold, each bacterium in range gets Harm(0) and 0 is returned. Otherwise
    /// each one in range is marked bathed and takes the configured damage. It counts as killed when
    /// its health drops to 0 or below. Distance must be strictly less than range.
    /// </summary>
    public int BatheBacteriaInRange (Vector2 center, float range)
    {
        lock (_bacteriaLock)
        {
            if (Brararia.Services.Engine.IsForcingTapAndHold ())
            {
                if (_allBacteria.Count > 0)
                {
                    _b1 = _allBacteria [0];

                    // Walking backwards keeps the unvisited indexes valid if a bacterium leaves
                    // _allBacteria during the loop.
                    for (int i = _allBacteria.Count - 1; i > -1; i--)
                    {
                        _b1 = _allBacteria [i];
                        if (Vector2.Distance (center, _b1.Position) < range)
                        {
                            _b1.Harm (0);
                        }
                    }
                }

                return 0;
            }

            int killCount = 0;
            if (_allBacteria.Count > 0)
            {
                _b1 = _allBacteria [0];

                for (int i = _allBacteria.Count - 1; i > -1; i--)
                {
                    _b1 = _allBacteria [i];
                    if (Vector2.Distance (center, _b1.Position) < range)
                    {
                        _b1.BathedInAntibiotics ();                     // No of time antibiotic was applied to bacteria
                        _b1.Harm (Brararia.Services.Config.antibioticDamageRate);
                        if (_b1.Health <= 0)
                        {
                            killCount += 1;
                        }
                    }
                }
            }

            return killCount;
        }
    }

    /// <summary>
    /// Harms each bacterium by its full current health.
    /// </summary>
    public void KillAllBacteriaDuringTutorial()
    {
        lock (_bacteriaLock)
        {
            if (_allBacteria.Count > 0)
            {
                _b1 = _allBacteria [0];

                for (int i = _allBacteria.Count - 1; i > -1; i--)
                {
                    _b1 = _allBacteria [i];
                    _b1.Harm (_b1.Health);
                }
            }
        }
    }

    /// <summary>
    /// Applies one ReduceResistance step to every bacterium, from the end of the list.
    /// </summary>
    public void NewAntibioticsResearched()
    {
        lock (_bacteriaLock)
        {
            if (_allBacteria.Count > 0)
            {
                _b1 = _allBacteria [0];

                for (int i = _allBacteria.Count - 1; i > -1; i--)
                {
                    _b1 = _allBacteria [i];
                    _b1.ReduceResistance ();
                }
            }
        }
    }

    /// <summary>
    /// Zeroes resistance, re-evaluates, then calls BlockResistance, as CreateBacteriaTutorial does
    /// for resistance 0.
    /// </summary>
    public void NewAntibioticsResearchedTutorial()
    {
        lock (_bacteriaLock)
        {
            if (_allBacteria.Count > 0)
            {
                _b1 = _allBacteria [0];

                for (int i = _allBacteria.Count - 1; i > -1; i--)
                {
                    _b1 = _allBacteria [i];
                    _b1.Resistance = 0;
                    _b1.CheckIfResistant (false);
                    _b1.BlockResistance ();
                }
            }
        }
    }

    /// <summary>
    /// Unlinks the bacterium from both collections at once and returns its colour when its type
    /// empties. Destruction waits in the death queue when notify is set and fewer than 10 are
    /// queued; otherwise it happens immediately without sound, so an 11th notified death in a burst
    /// is destroyed silently at once.
    /// </summary>
    public void Remove (BaseBacteria b, bool notify = true)
    {
        lock (_bacteriaLock)
        {
            BacteriaDeathObject temp = GetDeathQueueObjectFromPool ();
            temp.b = b;
            temp.notify = notify;
            _allBacteria.Remove (temp.b);
            _bacteriaGroupedByType [temp.b.TypeID].Remove (temp.b);
            if (_bacteriaGroupedByType [temp.b.TypeID].Count == 0)
            {
                Brararia.Services.Colours.ReturnBacteriaColor (temp.b.TypeID, temp.b.OriginalColor);
            }
            if (notify && _deathQueue.Count < 10)
            {
                temp.playSound = true;
                _deathQueue.Add (temp);
            } else
            {
                temp.playSound = false;
                RemoveObject (temp);
            }
        }
    }

    /// <summary>
    /// Two-phase: the head is destroyed on one call and popped on the next, giving one death per
    /// frame. Three queued deaths are destroyed over three frames, and the queue empties on the
    /// fourth.
    /// </summary>
    void UpdateDeathQueue ()
    {
        if (_removeFromQueue)
        {
            _deathQueue.RemoveAt (0);
            _removeFromQueue = false;
        }
        if (_deathQueue.Count > 0 && !_removeFromQueue)
        {
            BacteriaDeathObject temp = _deathQueue [0];
            RemoveObject (temp);
            _removeFromQueue = true;
        }
    }

    /// <summary>
    /// Destroys the bacterium with BacteriaKilled as the callback and raises achievement and engine
    /// events only for notified deaths. The wrapper then goes back to the pool while still
    /// referencing the bacterium.
    /// </summary>
    void RemoveObject (BacteriaDeathObject d)
    {
        d.b.Destroy (BacteriaKilled, d.notify, d.playSound);
        if (d.notify)
        {   // Go through all the achievements and check if they need updating
            Brararia.Services.Achievements.AddToAchievement (AppConfig.AchievementTypes.BacteriaDestroyed);
            Brararia.Services.Engine.BacteriaRemoved (d.playSound);
        }
        _deathQueuePool.Add (d);
    }

    /// <summary>
    /// Callback passed to BaseBacteria.Destroy; returns the object to the pool.
    /// </summary>
    void BacteriaKilled (BaseBacteria b, bool notify = true)
    {
        ObjectPoolManager.destroyPooled (b.gameObject);
    }

    /// <summary>
    /// Removes every bacterium silently, then sweeps any child BaseBacteria still attached and
    /// destroys it too, then resets both collections and the death queue.
    /// </summary>
    public override void Destroy ()
    {   // Destroy all bacteria
        lock (_bacteriaLock)
        {
            for (int i = _allBacteria.Count - 1; i > -1; i--)
            {
                // With notify false, Remove destroys each one immediately instead of queueing it.
                Remove (_allBacteria [i], false);
            }

            // This is needed in case there is bacteria growing when back is called!
            foreach (Transform child in transform)
            {
                BaseBacteria go = child.GetComponent<BaseBacteria> ();
                if (go)
                {
                    go.Destroy (BacteriaKilled, false, false);
                }
            }

            _bacteriaGroupedByType = new Dictionary<int, List<BaseBacteria>> ();
            _allBacteria = new List<BaseBacteria> ();
            // Queued deaths were destroyed by the sweep above; left queued, they would later destroy
            // their objects again after the pool has reused them.
            _deathQueue.Clear ();
            _removeFromQueue = false;
        }
    }

    public void ClearBacteriaGroups ()
    {   // This is for the Playback! Previous bacteria was destroyed by the Destroy Method and then just need the lists cleared!
        lock (_bacteriaLock)
        {
            _bacteriaGroupedByType = new Dictionary<int, List<BaseBacteria>> ();
            _allBacteria = new List<BaseBacteria> ();
        }
    }

    /// <summary>
    /// Plain Euclidean distance, the same value Vector2.Distance gives.
    /// </summary>
    private float QuickDistance(Vector2 a, Vector2 b)
    {
        Vector2 distance = a - b;
        return distance.magnitude;
    }
}
