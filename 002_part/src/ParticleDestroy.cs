/*
 * Returns a pooled effect to its ObjectTask after the particle duration or a given delay.
 */
using UnityEngine;

public class ParticleDestroy : MonoBehaviour {

	ObjectTask ptask;

	public void Set (ObjectTask task) {
		ptask = task;
		Invoke("Kill",GetComponent<ParticleSystem>().duration);
	}

	public void Set(ObjectTask task,float time){
		ptask = task;
		Invoke("Kill",time);
	}
	
	void Kill () {
		ptask.Destroy(gameObject);
	}
}
