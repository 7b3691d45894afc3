/*
 * Spawns balls on a timer by stepping through a fixed pattern: 0 waits, 1 drops one ball, 2 drops
 * a pair one unit left and right, and 3 raises difficulty. Balls come from the pool `task`, and
 * crash effects from `ptask`. Both pools are handed to each ball's ChackObject. Nothing spawns
 * unless `active` is set, and Reset restores the interval and zeroes the counters.
 */
using UnityEngine;

public class Jeneretor : MonoBehaviour {

	public GameObject ball;
	public GameObject crashEffect;
	float time;
	int counter;
	float randomValue;
	float speed;
	
	/// <summary>
	/// Two pools, bound in Awake to the ball prefab and the crash-effect prefab, each with a count
	/// of 10.
	/// </summary>
	ObjectTask task = new ObjectTask();
	ObjectTask ptask = new ObjectTask();

	public float startTimeInterval = 1f;
	float timeInterval = 0.5f;

	/// <summary>
	/// The pattern has 18 steps and wraps around, so the difficulty step 3 at its end runs once per
	/// full cycle.
	/// </summary>
	int[] order = new int[]{1,1,2,0,1,1,2,0,1,2,1,2,1,1,2,0,0,3};

	public bool active;

	public void Reset(){
		timeInterval = startTimeInterval;
		OnEnable();
	}

	void Awake(){
		task.Set(ball,10);
		ptask.Set(crashEffect,10);
	}

	void OnEnable () {
		counter = 0;
		time = 0;
		randomValue = 0;
		speed = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(!active){
			return;
		}
		// After OnEnable, `time` is 0, so the first active frame fires a step at once. After that,
		// a step fires every `timeInterval` seconds.
		time -= Time.deltaTime;
		if(time < 0){
			time = timeInterval;
			switch(order[counter]){
			case 0:
				break;
			case 1:
				GameObject go = task.Instantiate(ball,transform.position,Quaternion.identity);
				// The horizontal speed is random within plus or minus `randomValue`. Both it and
				// the vertical `speed` start at 0.
				go.GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(randomValue,-randomValue),speed,0);
				go.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				go.GetComponent<ChackObject>().task = task;
				go.GetComponent<ChackObject>().ptask = ptask;
				break;
			case 2:
				GameObject go2 = task.Instantiate(ball,transform.position + new Vector3(-1, 0, 0),Quaternion.identity);
				go2.GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(randomValue,-randomValue),speed,0);
				go2.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				go2.GetComponent<ChackObject>().task = task;
				go2.GetComponent<ChackObject>().ptask = ptask;
				GameObject go3 = task.Instantiate(ball,transform.position + new Vector3(1, 0, 0),Quaternion.identity);
				go3.GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(-randomValue,randomValue),speed,0);
				go3.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				go3.GetComponent<ChackObject>().task = task;
				go3.GetComponent<ChackObject>().ptask = ptask;
				break;
			case 3:
				// Each cycle shortens the interval by 0.04 s, pauses 2 s, widens the spread by 0.1
				// and makes the vertical speed 0.2 more negative. For example, starting from 1 s,
				// three cycles give 0.88 s.
				timeInterval -= 0.04f;
				time = 2f;
				GameObject.Find("GameMaster").SendMessage("LevelUp");
				randomValue += 0.1f;
				speed -= 0.2f;
				break;
			}
			counter ++;
			if(counter == order.Length){
				counter = 0;
			}
		}
	}
}
