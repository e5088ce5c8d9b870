using UnityEngine;

/// <summary>
/// A behaviour driven by its owner instead of the engine: the owner calls Setup, then UpdateLoop
/// each tick, then Destroy.
/// </summary>
public class ManagedMonoBehaviour : MonoBehaviour
{
	public virtual void Setup( params Object[] args )
	{
	}

	public virtual void UpdateLoop()
	{
	}

	public virtual void Destroy()
	{
	}
}
