/*
 * A base behaviour whose collider property fetches the Collider and caches it.
 */
using UnityEngine;

public class MBehaviour : MonoBehaviour {

	Collider mCollider;

	public new Collider collider {
		get {
			if (mCollider == null)
				mCollider = GetComponent<Collider>();
			return mCollider;
		}
	}
}
