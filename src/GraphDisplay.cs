/*
 * Draws a stacked area chart of bacteria counts from the tracker's stats, plus year labels and
 * antibiotic-use markers cloned from template objects. CreateGraph must run first. It sets the x
 * step and the divisor, then builds one polygon for the resistant total and one per graph colour
 * through Mesh2D callbacks, each colour stacked on the running heights of the layers before it.
 * CreateAntibioticMarkers must run before AnimateGraph, which reveals the meshes by scale and
 * fades the markers in. Hide shrinks the meshes back to zero.
 */
using System.Collections.Generic;
using DG.Tweening;
using MeshTools;
using UnityEngine;
using UnityEngine.UI;

public class GraphDisplay : MonoBehaviour
{
	public Material GraphMaterial;
	public AnimationCurve GraphEase;
	public float GraphWidth = 300;
	public float GraphHeight = 100;
	public float GraphStartX = 200;
	public float GraphStarty = 440;
	private float _deltaX;
	private float _deltaY;
	private List<GameObject> _graphObjs;
	private List<Image> _antibioticMarkers;

	/// <summary>
	/// Z offset for the next built mesh, advanced once per Build callback.
	/// </summary>
	private int _pIndex = -5;

	public void CreateGraph()
	{
		var stats = Brararia.Services.Tracker.GetStats();
		// Every sixth entry, plus the last, becomes a point, so the width is split into (Count +
		// 1) / 6 steps; 59 entries give 10 steps of 30 units when GraphWidth is 300.
		_deltaX = GraphWidth / ((stats.Count + 1) / 6f);
		// Counts are divided by this total, so each height is a fraction of GraphHeight.
		_deltaY = Brararia.Services.Engine.TotalBacteria();

		_graphObjs = new List<GameObject>();

		BuildAllBacteriaGraph(stats);
	}
		
	void BuildAllBacteriaGraph(Dictionary<int, StatObject> stats)
	{
		// Restarts the z counter so the resistant layer and then each colour layer take -5, -4 and
		// so on, in callback order.
		_pIndex = -5;

		// total resistant bacteria
		List<float> prevYPoints = new List<float>();
		// This must run before the colour layers, because it fills prevYPoints with one resistant
		// fraction per sampled entry; each colour layer reads and adds to it by prevIndex.
		BuildResistantBacteriaGraph(stats, ref prevYPoints);

		for(int i = 0; i < Brararia.Services.Colours.GraphBacteriaColours.Count; i++)
		{
			var colour = Brararia.Services.Colours.GraphBacteriaColours[i];

			var points = new List<Vector2>();
			
			float xPos = GraphStartX;
			points.Add(new Vector2(xPos, GraphStarty));

			int index = 0;
			int prevIndex = 0;

			foreach(var entry in stats)
			{				
				// use this for the x axis
				if((index % 6 == 0 || index == stats.Count - 1))
				{
					// get the current stat
					float prevYPoint = 0;
					// prevIndex only stays in range because the sampling test matches
					// BuildResistantBacteriaGraph; with 14 entries, the points are indices 0, 6,
					// 12 and 13.
					prevYPoint = prevYPoints[prevIndex];

					float yPos = GraphStarty + 1;

					if (index == stats.Count - 1)
					{
						// The last entry is pinned one unit past the right edge, whatever the step
						// arithmetic gives.
						xPos = GraphStartX + 1f + GraphWidth;
					}

					if (entry.Value.AliveBacteria.ContainsKey(i))
					{
						yPos = (entry.Value.AliveBacteria[i] / _deltaY);

						prevYPoints[prevIndex] += Mathf.Abs(yPos);
						// The point sits on top of everything stacked so far at this sample, and
						// this layer's fraction has been added to that running height for the next
						// colour.
						var point = new Vector2(xPos, GraphStarty + 1f + (GraphHeight * (yPos  + prevYPoint)));
						points.Add(point);

					}
					else
					{	
						prevYPoints[prevIndex] += Mathf.Abs(0);

						var point = new Vector2(xPos, GraphStarty + 1f + (GraphHeight * prevYPoint));
						points.Add(point);
					}
					xPos += _deltaX;
					prevIndex++;
				}

				index++;
			}

			// After the loop, xPos is one step beyond the last point, so subtracting _deltaX drops
			// to the baseline at the last x; the next point returns to the start, closing the
			// polygon.
			points.Add(new Vector2((xPos - _deltaX), GraphStarty));
			points.Add(new Vector2(GraphStartX, GraphStarty));
			Mesh2D.Instance.Build(points,BacteriaGraphBuilt, colour, GraphMaterial);
		}
	}

	void BacteriaGraphBuilt(Shape s)
	{
		// Gives the mesh a RectTransform and puts it under this object on the UI layer, with its z
		// taken from _pIndex.
		var rectTransform = s.BuiltGameObject.AddComponent<RectTransform>();

		s.BuiltGameObject.transform.SetParent(transform);
		rectTransform.localScale = Vector3.one;
		rectTransform.anchoredPosition3D = new Vector3(0, 0, _pIndex);
		_pIndex++;
		rectTransform.SetLayer(LayerMask.NameToLayer("UI"));

		_graphObjs.Add(s.BuiltGameObject);

		// The shape starts with zero y-scale; AnimateGraph and Hide later set the scale of the
		// stored BuiltGameObject.
		s.transform.localScale = new Vector3(1f, 0f, 1f);
		s.BuiltGameObject.GetComponent<MeshRenderer>().sortingOrder = 10;

	}
		
	// animate the graph in
	public void AnimateGraph()
	{
		for (int i = 0; i < _graphObjs.Count; i++)
		{
			// The meshes appear at once; only the markers are tweened.
			_graphObjs[i].transform.localScale = Vector3.one;
		}

		float animDelay = 0.8f;
		// antibiotic ticks
		for(int i = 0; i < _antibioticMarkers.Count; i++)
		{
			// Marker i starts fading at 0.8 + (i + 1) / 5 seconds, so the first starts at 1.0 s
			// and the second at 1.2 s.
			_antibioticMarkers[i].DOFade(1f, 1f).
				SetEase(Ease.InOutQuad).
				SetDelay(animDelay + ((i + 1) / 5f));
		}
	}

	void BuildResistantBacteriaGraph(Dictionary<int, StatObject> stats, ref List<float> yPoints)
	{
		var points = new List<Vector2>();

		float xPos = GraphStartX;
		points.Add(new Vector2(xPos, GraphStarty));

		int index = 0;

		foreach(var entry in stats)
		{				
			// use this for the x axis
			if((index % 6 == 0 || index == stats.Count - 1))
			{
				if (index == stats.Count - 1)
				{
					xPos = GraphStartX + 1f + GraphWidth;
				}

				// The resistant total as a fraction of all bacteria; its absolute value seeds the
				// stacking heights.
				float yPos = (entry.Value.ResistantTotal / _deltaY);
				var point = new Vector2(xPos, GraphStarty + 1f + (GraphHeight * yPos));
				points.Add(point);
				yPoints.Add(Mathf.Abs(yPos));
				xPos += _deltaX;
			}

			index++;
		}

		points.Add(new Vector2((xPos - _deltaX), GraphStarty));
		points.Add(new Vector2(GraphStartX, GraphStarty));
		Mesh2D.Instance.Build(points,BacteriaGraphBuilt, Brararia.Services.Colours.GraphResistantColour, GraphMaterial);

	}

	// creates year labels
	public void CreateYearTexts(GameObject clone)
	{
		int index = 0;
		float xPos = GraphStartX;

		// show every 12 months (every year)
		int ticksPerPoint = 12;
		int ticksPerYear = 1;
		int yearsLasted = Brararia.Services.Engine.GetYearsLasted();
		int monthsLasted = Brararia.Services.Engine.GetTotalMonthsLasted();
		int graphYear = System.DateTime.Now.Year;

		int additionalYears = 0;

		// set label and tick distance
		if (yearsLasted <= 10)
		{
			ticksPerPoint = 12;
			ticksPerYear = 1;
		}
		else
		{
			// Beyond ten years, the label step grows in fives: 11 to 50 years give a 5-year
			// (60-month) step, and 51 to 100 years give a 10-year step.
			int y = Mathf.FloorToInt((yearsLasted - 1) / 50f);
			y = (y + 1) * 5;
			ticksPerPoint *= y;
			ticksPerYear *= y;
			// graphYear / 5 is integer division, so t is the current year's remainder mod 5;
			// subtracting it puts every label after the first on a multiple of five when the step
			// is 5 or 10.
			int t = graphYear - (Mathf.RoundToInt(graphYear / 5) * 5);
			additionalYears -= t;
		}

		// The divisor is integer division: 60 months at 12 per label gives 5 gaps of 60 units when
		// GraphWidth is 300.
		float labelSpacing =  GraphWidth / (monthsLasted / ticksPerPoint);

		int currentMonth = System.DateTime.Now.Month;

		for (int i = 0; i < monthsLasted; i++)
		{
			if (index % ticksPerPoint == 0 ||
			    i == 0)
			{
				var clone1 = GameObject.Instantiate(clone);
				var rect = clone1.GetComponent<RectTransform>();
				rect.SetParent(transform);
				Text text = rect.GetComponent<Text>();

				if (i == 0)
				{
					text.text = graphYear.ToString();
				}
				else
				{
					text.text = (graphYear + additionalYears).ToString();
				}

				rect.anchoredPosition = new Vector2(xPos, clone.GetComponent<RectTransform>().anchoredPosition.y);
				rect.localScale = Vector3.one;

				xPos += labelSpacing;

				additionalYears += ticksPerYear;

				// Once the years pass the total, or the next slot would pass the right edge, this
				// label is rewritten to the final year, moved to the edge, and no further labels
				// are made.
				if (additionalYears > yearsLasted || xPos > (GraphStartX + GraphWidth))
				{
					text.text = (graphYear + yearsLasted).ToString();
					rect.anchoredPosition = new Vector2(GraphStartX + GraphWidth, clone.GetComponent<RectTransform>().anchoredPosition.y);
					break;
				}
			}
			index++;
		}
	}

	// create the antibiotic markers along the bottom
	public void CreateAntibioticMarkers(GameObject clone)
	{
		var stats = Brararia.Services.Tracker.GetStats();
		_antibioticMarkers = new List<Image>();
		float xPos = GraphStartX;
		float deltaXMarker = GraphWidth / stats.Count;
		int currentMonth = System.DateTime.Now.Month;
		// The first slot starts left of one step by an amount tied to the current calendar month;
		// for 60 entries in month 3, 200 + 5 - 300 / 20 gives 190.
		xPos += deltaXMarker - (GraphWidth / (stats.Count / currentMonth));

		int i = 0;
		foreach(var entry in stats)
		{
			if (entry.Value.UsedAntibiotic)
			{
				var clone1 = GameObject.Instantiate(clone);
				var rect = clone1.GetComponent<RectTransform>();
				rect.SetParent(transform);
				rect.anchoredPosition = new Vector2(xPos, clone.GetComponent<RectTransform>().anchoredPosition.y);
				rect.localScale = Vector3.one;
				var img = rect.GetComponent<Image>();
				// Markers start transparent until AnimateGraph fades them in.
				img.color = Brararia.Services.Colours.Clear;

				_antibioticMarkers.Add(img);
			}

			xPos += deltaXMarker;
			i++;
			// The loop stops once Count - 2 entries are done, so the last two entries never get a
			// marker; with 10 entries, only entries 0 to 7 are checked.
			if (i >= stats.Count - 2)
				break;
		}
	}

	public void Hide()
	{
		for (int i = 0; i < _graphObjs.Count; i++)
		{
			_graphObjs[i].transform.localScale = Vector3.zero;
		}
	}
}
