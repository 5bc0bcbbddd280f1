using UnityEngine;

public class testSortID : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Needs a SpriteRenderer on the same GameObject, or this throws NullReferenceException.
        Debug.Log(GetComponent<SpriteRenderer>().sortingLayerID);
	}
}
