/*
 * On start, sets this Canvas's world camera to the Camera on the object tagged SceneCam.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CammeraAttach : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Canvas c=GetComponent<Canvas>();
		Camera cam=GameObject.FindWithTag("SceneCam").GetComponent<Camera>();
		c.worldCamera=cam;
	}
}
