/*
 * Cycles the frames textures on this renderer's material at ten per second, looping.
 */
using UnityEngine;
public class video : MonoBehaviour {
	public Texture[] frames;
	
	void Update () {
		int index = (int)(Time.time * 10) % frames.Length;
		this.GetComponent<Renderer>().material.mainTexture = frames[index];		
	}	
}
