/*
 * Removes its object at start-up on devices at or below a chosen performance tier, which it reads
 * from ConditionalCompile.
 */
using UnityEngine;

public class DestroyOnLowEndDevice : MonoBehaviour {

    public DevicePerformance destroyIfDeviceIsOfType = DevicePerformance.Mid;

	void Awake () {
        // Low destroys the object only on Low devices, and Mid destroys it on Low and Mid devices;
        // any other setting keeps it.
        switch (destroyIfDeviceIsOfType)
        {
            case DevicePerformance.Low:
                if (ConditionalCompile.DeviceRange == DevicePerformance.Low)
                {
                    Destroy(gameObject);
                }
                break;
            case DevicePerformance.Mid:
                if (ConditionalCompile.DeviceRange == DevicePerformance.Low
                    || ConditionalCompile.DeviceRange == DevicePerformance.Mid)
                {
                    Destroy(gameObject);
                }
                break;
            default: break;
        }
	}

}
