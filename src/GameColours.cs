using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Hands out bacteria colours without repeats while any remain, and antibiotic colours in a cycle.
/// </summary>
public class GameColours : Brararia.AbstractStartupObject {
	
	public List<Color> BacteriaColours;
	public List<Color> AntibioticColours;

	public Color ResistantColour;
	public Color ResistantBlinkColour;
	public Color Clear = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	public List<Color> AllBacteriaColours;

	public List<Color> GraphBacteriaColours;
	public Color GraphResistantColour;

	private System.Random _rand;
	
	private int _lastColorCount;

	private Dictionary<int, Color> _usedBacteriaColours = new Dictionary<int, Color>();
	
	public override void Setup(Brararia.BaseAppController controller)
	{
		base.Setup (controller);
		// Snapshot of the full palette, since BacteriaColours shrinks as colours are taken.
		AllBacteriaColours = new List<Color>(BacteriaColours);
		// Seeded from the engine so colour choice repeats for the same seed.
		_rand = new System.Random(Brararia.Services.Engine.GetRandomSeed());

		
		SetupComplete();
	}

	public Color GetUnusedBacteriaColor(int bacteriaID)
	{
		// An ID that already holds a colour gets the same one back.
		if (_usedBacteriaColours.ContainsKey(bacteriaID))
		{
			return _usedBacteriaColours[bacteriaID];
		}

		Color c;
		if (BacteriaColours.Count > 0)
		{
			c = BacteriaColours[_rand.Next(0, BacteriaColours.Count)];
			// Removes the first equal colour, so duplicate palette entries come back one at a
			// time.
			BacteriaColours.Remove(c);

			if (!_usedBacteriaColours.ContainsKey(bacteriaID))
			{
				_usedBacteriaColours.Add(bacteriaID, c);
			}

		}
		else
		{
			// randomly get existing colour in use
			List<int> allIds = _usedBacteriaColours.Keys.ToList();
			// Once the palette is empty colours are shared; throws if no IDs hold one either. The ID
			// keeps its shared colour, so later lookups give the same one.
			c = _usedBacteriaColours[allIds[_rand.Next(0, allIds.Count)]];
			_usedBacteriaColours.Add(bacteriaID, c);
		}


		return c;
	}

	public void ReturnBacteriaColor(int bacteriaID, Color c)
	{
		if (_usedBacteriaColours.ContainsKey(bacteriaID))
		{
			_usedBacteriaColours.Remove(bacteriaID);
		}
		// Avoids duplicates so a returned colour is not handed out twice; a colour another ID still
		// shares stays out of the pool.
		if (!BacteriaColours.Contains(c) && !_usedBacteriaColours.ContainsValue(c))
		{
			BacteriaColours.Add(c);
		}
	}

	public Color GetUnusedAntibioticColor(){
		Color c = AntibioticColours[_lastColorCount];
		_lastColorCount ++;
		if (_lastColorCount >= AntibioticColours.Count) {
			_lastColorCount = 0;
		}
		return c;
	}

	public Color GetCurrentAntibioticColour()
	{
		// The colour last returned by GetUnusedAntibioticColor; with count 0 this wraps to the
		// last entry.
		int index = _lastColorCount - 1;
		if (_lastColorCount == 0)
		{
			index = AntibioticColours.Count - 1;
		}
		return AntibioticColours[index];
	}

	public Color GetNextAntibioticColour()
	{
		return AntibioticColours[_lastColorCount];
	}

	public void ResetAntibioticColours()
	{
		_lastColorCount = 0;
	}
}
