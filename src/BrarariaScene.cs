/*
 * Plain data describing a scene: named objects made of layered items with position, scale,
 * optional text and a parent name, plus the scene's width and height.
 */
using System;

public class BrarariaScene
{
	public enum LayerType
	{
		standard = 0,
		text = 1,
	}

	public class Item
	{	
		public float Layer;
		public string Name;
		public LayerType Type;
		
		// Position
		public float x;
		public float y;

		// Scales
		public float sx;
		public float sy;
	
		// Text
		public string text;
		public string font;
		public string fontSize;
		
		// Parent
		public string parent;
		
		// 9 slice texture
		public bool nineSlice = false;
	}

	public class Obj
	{
		public Item[] Items;
		public String Name;
	}

	public Obj[] Objs;
	public int Width;
	public int Height;
}
