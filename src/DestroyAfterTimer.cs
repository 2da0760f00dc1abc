/*
 * Destroys its GameObject timer seconds after Start, through a delayed Invoke.
 */
using UnityEngine;

public class DestroyAfterTimer : MonoBehaviour 
{
	public float timer;

	private void Start()
	{
		Invoke("Remove", timer);
	}

	private void Remove()
	{
		Destroy(this.gameObject);
	}
}
