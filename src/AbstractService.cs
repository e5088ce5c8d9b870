using UnityEngine;

/// <summary>
/// Base of the services Services creates or finds; Services calls Setup once it holds the service.
/// </summary>
public class AbstractService : MonoBehaviour
{
	public virtual void Setup()
	{
	}
}
