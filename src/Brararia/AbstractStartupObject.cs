using UnityEngine;

namespace Brararia
{
	/// <summary>
	/// An object the app controller sets up at start; it reports back through SetupComplete once its
	/// work is done, which may be later than Setup.
	/// </summary>
	public class AbstractStartupObject : MonoBehaviour
	{
		protected BaseAppController _controller;

		public virtual void Setup( BaseAppController controller )
		{
			_controller = controller;
		}

		protected void SetupComplete()
		{
			_controller.StartupObjectComplete( this );
		}
	}
}
