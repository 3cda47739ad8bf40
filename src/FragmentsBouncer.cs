/*
 * Scatters the child fragments of a broken object: each child with ObjectBounceDrop is bounced
 * away from the object's centre and enabled, then this object is deactivated.
 */
using UnityEngine;

public class FragmentsBouncer : MonoBehaviour {
    
    Transform xForm;
    private const float FORCE_MULTIPLIER = 5;
    

	void Awake () {
        xForm = transform;
	}
	
    public void ExplodeFragments(Vector3 additionalForce)
    {
        for(int i = 0; i < xForm.childCount; i++)
        {
            ObjectBounceDrop obd = xForm.GetChild(i).GetComponent<ObjectBounceDrop>();
            if (obd)
            {
                // For a fragment 1 unit right of centre with no extra force, the push is (5, 2,
                // 0): 5 outward plus 2 up.
                obd.Bounce((obd.collider.bounds.center-xForm.position).normalized * FORCE_MULTIPLIER + additionalForce * 0.5f
                    + Vector3.up * 2);
                obd.gameObject.active = true;
                obd.enabled = true;
            }
        }
        this.gameObject.active = false;
    }
}
