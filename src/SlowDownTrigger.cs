using UnityEngine;

public class SlowDownTrigger : MonoBehaviour {
	
	/// <summary>
	/// Objects on the enemy layer get SlowDownAndDie. Receivers without that method are ignored.
	/// </summary>
	void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer == PhysicsLayer.ENEMY) {
			col.gameObject.SendMessage("SlowDownAndDie", SendMessageOptions.DontRequireReceiver);
		}
	}

    void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        // Assumes the collider is a SphereCollider, otherwise the cast throws.
        Gizmos.DrawWireSphere(transform.position, ((SphereCollider)collider).radius);
    }
}
