/*
 * Passes each OnGUI pass to the Reporter component on this GameObject.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour {
	
	private Reporter reporter;
	
	void Awake () {
		reporter = gameObject.GetComponent<Reporter>();
	}
	
	void OnGUI () {
		reporter.OnGUIDraw();
	}
}
