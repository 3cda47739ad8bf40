/*
 * Component whose Update is empty, so it does nothing each frame.
 */
using UnityEngine;

public class iCadePoller : MonoBehaviour {
	
	void Update () {
	}
}
