/*
 * Each frame, stop is set to whether cam's x has reached this object's x: greater or equal when
 * right is set, less or equal otherwise.
 */
using UnityEngine;

public class DoorStopper : MonoBehaviour {

	public Transform cam;
	public bool right;
	public bool stop;

	void Update() {
		stop = right ? cam.position.x >= transform.position.x : cam.position.x <= transform.position.x;
	}
}
