/*
 * Forces a fixed world rotation every frame, overriding any rotation inherited from parents.
 */
using UnityEngine;

public class ConstantWorldRotation : MonoBehaviour {

    public Vector3 eulerAngles = new Vector3(0,180,0);

    void Update()
    {
        transform.eulerAngles = eulerAngles;
    }
}
