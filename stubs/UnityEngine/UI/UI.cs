// Stand-in for the engine's UI (UnityEngine.UI): graphics, controls and layout keep their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public TextAnchor alignment;
		public int fontSize = 14;
		public FontStyle fontStyle;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		bool _isOn;

		/// <summary>Setting a new value tells the onValueChanged listeners.</summary>
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if( _isOn == value ) return;
				_isOn = value;
				onValueChanged.Invoke( value );
			}
		}
	}

	public class Slider : Selectable
	{
		public float minValue;
		public float maxValue = 1f;

		float _value;

		/// <summary>Kept within minValue..maxValue.</summary>
		public float value
		{
			get { return _value; }
			// This stub only clamps, whereas Unity also rounds when wholeNumbers is set and tells
			// onValueChanged listeners of a change.
			set { _value = Mathf.Clamp( value, minValue, maxValue ); }
		}
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}
