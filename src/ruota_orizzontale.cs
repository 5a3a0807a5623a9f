/*
 * Turns the object 1 degree per frame about its up axis.
 */
using UnityEngine;

public class ruota_orizzontale : MonoBehaviour {
	
	void Update () {
        transform.Rotate(Vector3.up,1);
	}	
}
