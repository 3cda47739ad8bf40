using UnityEngine;

public class SlowDownTrigger : MonoBehaviour {
	
	/// <summary>
	/// Objects on layer 9 get SlowDownAndDie. Receivers without that method are ignored.
	/// </summary>
	void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer == 9) {
			col.gameObject.SendMessage("SlowDownAndDie", SendMessageOptions.DontRequireReceiver);
		}
	}

    void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        // Assumes the collider is a SphereCollider, otherwise the cast throws.
        Gizmos.DrawWireSphere(transform.position, ((SphereCollider)collider).radius);
    }
}
