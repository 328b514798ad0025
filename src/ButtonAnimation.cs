/*
 * An empty component: Start and Update have no bodies, so it does nothing.
 */
using UnityEngine;

public class ButtonAnimation : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
