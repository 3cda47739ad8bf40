using UnityEngine;
using System.Collections;

/// <summary>
/// The camera rig, parent of the main camera: it follows the live players inside the level's
/// limits, zooms along z and shakes. The game mode hands it the level's limit points and calls
/// RecalculateLimits whenever they move.
/// </summary>
public class Camera2D : MonoBehaviour {

	/// <summary>
	/// Switches between two cameras: the new one shows at once, the old one goes off after the fade.
	/// </summary>
	public class CameraFader
	{
		readonly Camera2D rig;

		public CameraFader(Camera2D rig)
		{
			this.rig = rig;
		}

		public void CrossFade(Camera from, Camera to, float time)
		{
			to.enabled = true;
			rig.fadeTime = time;
			rig.StopCoroutine("FadeOut");
			rig.StartCoroutine("FadeOut", from);
		}

		public void StopFading(Camera keep)
		{
			rig.StopCoroutine("FadeOut");
			keep.enabled = true;
		}
	}

	public Transform cameraLimitDown;
	public Transform cameraLimitUp;
	/// <summary>
	/// Levels are centred on x = 0, so the right limit mirrors this one.
	/// </summary>
	public Transform cameraLimitLeft;
	/// <summary>
	/// Its z is the farthest zoom out.
	/// </summary>
	public Transform cameraZoomOutPoint;
	public float followSpeed = 3f;
	public float zoomSpeed = 10f;
	/// <summary>
	/// The nearest z the player can zoom in to.
	/// </summary>
	public float zoomInLimit = -8f;

	public CameraFader cameraFader;

	Transform xForm;
	float minX = -Mathf.Infinity, maxX = Mathf.Infinity, minY = -Mathf.Infinity, maxY = Mathf.Infinity, zoomOutLimit = -Mathf.Infinity;
	float targetZ;
	float currentZoomSpeed;
	bool moveFast;
	float fadeTime;
	Vector3 shakeOffset;
	Vector3 appliedShake;

	void Awake()
	{
		xForm = transform;
		cameraFader = new CameraFader(this);
		targetZ = xForm.position.z;
	}

	public void RecalculateLimits()
	{
		minX = cameraLimitLeft.position.x;
		maxX = -minX;
		minY = cameraLimitDown.position.y;
		maxY = cameraLimitUp.position.y;
		zoomOutLimit = cameraZoomOutPoint.position.z;
	}

	void LateUpdate()
	{
		// Others may move the rig too, so the follow starts from where it stands.
		Vector3 position = xForm.position - appliedShake;
		Vector3 players = Vector3.zero;
		int count = 0;
		foreach (PlayerController player in FindObjectsOfType(typeof(PlayerController)))
		{
			if (player.Alive)
			{
				players += player.XForm.position;
				count++;
			}
		}
		if (count > 0)
		{
			float t = moveFast ? 1 : followSpeed * Time.deltaTime;
			position.x = Mathf.Lerp(position.x, Mathf.Clamp(players.x / count, minX, maxX), t);
			position.y = Mathf.Lerp(position.y, Mathf.Clamp(players.y / count, minY, maxY), t);
		}
		position.z = Mathf.MoveTowards(position.z, targetZ, currentZoomSpeed * Time.deltaTime);
		appliedShake = shakeOffset;
		xForm.position = position + appliedShake;
	}

	/// <summary>
	/// A positive amount zooms in.
	/// </summary>
	public void ZoomManually(float amount)
	{
		targetZ = Mathf.Clamp(targetZ + amount, zoomOutLimit, zoomInLimit);
		currentZoomSpeed = zoomSpeed;
	}

	public void ZoomToZPosition(float z, float time)
	{
		targetZ = z;
		currentZoomSpeed = Mathf.Abs(z - xForm.position.z) / time;
	}

	public void ZoomOutToScreenExtents()
	{
		ZoomToZPosition(zoomOutLimit, 0.5f);
	}

	/// <summary>
	/// The rig keeps up with the players at once for the next frames, e.g. through a portal.
	/// </summary>
	IEnumerator MoveFastForNow(int frames)
	{
		moveFast = true;
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		moveFast = false;
	}

	/// <summary>
	/// x is the strength, y the length in seconds; the shake fades out.
	/// </summary>
	public void StartShaker(Vector2 shakeData)
	{
		StopCoroutine("Shake");
		StartCoroutine("Shake", shakeData);
	}

	IEnumerator Shake(Vector2 shakeData)
	{
		float timer = shakeData.y;
		while (timer > 0)
		{
			shakeOffset = Random.insideUnitCircle * 0.1f * shakeData.x * timer / shakeData.y;
			timer -= Time.deltaTime;
			yield return null;
		}
		shakeOffset = Vector3.zero;
	}

	IEnumerator FadeOut(Camera from)
	{
		yield return new WaitForSeconds(fadeTime);
		from.enabled = false;
	}
}
