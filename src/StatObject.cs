/*
 * Plain per-month record of live and resistant bacteria counts by int key, totals, and antibiotic
 * flags.
 */
using System.Collections.Generic;

public class StatObject
{
    public int Month;
    public Dictionary<int, int> AliveBacteria;
    public Dictionary<int, int> ResistantBacteria;
    public int AliveTotal;
    public int ResistantTotal;
    public bool CreatedAntibiotic;
    public bool UsedAntibiotic;
}
