using UnityEngine;

/// <summary>
/// A ball from Jeneretor: on a hit it leaves a crash effect and goes back to its pool.
/// </summary>
public class ChackObject : MonoBehaviour {
	public ObjectTask task;
	public ObjectTask ptask;

	void OnCollisionEnter(Collision collision){
		GameObject effect = ptask.Instantiate(ptask.prefab, transform.position, Quaternion.identity);
		effect.GetComponent<ParticleDestroy>().Set(ptask);
		task.Destroy(gameObject);
	}
}
