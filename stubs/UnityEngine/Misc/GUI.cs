// Stand-in for the engine's immediate-mode GUI: OnGUI is never called, so drawing does nothing and styles keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
	}

	public class GUISkin : Object
	{
		Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>();

		/// <summary>The named style, made on first request and shared after.</summary>
		public GUIStyle GetStyle( string styleName )
		{
			GUIStyle style;
			if( !_styles.TryGetValue( styleName, out style ) ) _styles[styleName] = style = new GUIStyle();
			return style;
		}
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;

		public static void DrawTexture( Rect position, Texture image )
		{
		}

		public static void Label( Rect position, string text, GUIStyle style )
		{
		}
	}
}
