/*
 * Spins the object 10 degrees per frame about its forward axis.
 */
using UnityEngine;

public class ruota : MonoBehaviour {
	
	void Update () {
        transform.Rotate(Vector3.forward,10);
	}	
}
