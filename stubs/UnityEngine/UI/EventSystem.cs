// Stand-in for the engine's UnityEngine.EventSystems: touches are not routed through the UI, so nothing is selected or pointed at.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem _current;

		/// <summary>The scene's event system; a detached one when the scene has none.</summary>
		public static EventSystem current
		{
			get
			{
				if( _current == null ) _current = FindObjectOfType<EventSystem>() ?? new EventSystem();
				return _current;
			}
		}

		public GameObject currentSelectedGameObject { get { return null; } }

		public bool IsPointerOverGameObject() { return false; }
	}
}
