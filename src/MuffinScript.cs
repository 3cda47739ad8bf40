using System;
using UnityEngine;

/// <summary>
/// A muffin on layer 13. It drops from where it spawns (its ObjectDrop), and a player (layer 10)
/// touching it is reported to the Handler, which counts it. In multiplayer each muffin pool has an
/// owner and a colour.
/// </summary>
public class MuffinScript : MonoBehaviour
{
	public Renderer muffinCookieRenderer;
	public Renderer muffinCupRenderer;
	public Transform lightRays;

	protected ObjectDrop objectDropComponent;

	PlayerController owner;
	MuffinSpawnPoint spawnPoint;

	protected virtual void Awake()
	{
		objectDropComponent = GetComponent<ObjectDrop>();
		objectDropComponent.onLand += OnLandOccured;
	}

	protected virtual void OnEnable()
	{
		objectDropComponent.enabled = true;
	}

	void OnLandOccured(object sender, EventArgs args)
	{
		if (objectDropComponent.hitCollider.gameObject.layer == 10)
		{
			OnFallOnPlayerOccured(objectDropComponent.hitCollider, args);
		}
	}

	/// <summary>
	/// sender is the player's collider. A plain muffin is collected by its trigger instead.
	/// </summary>
	protected virtual void OnFallOnPlayerOccured(object sender, EventArgs args)
	{
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 10)
		{
			GamePlayController.Handler.OnPlayerCollectedMuffin(col.GetComponent<PlayerController>(), this);
		}
	}

	public void SetMuffinColor(Color cookieColor, Color cupColor)
	{
		muffinCookieRenderer.material.color = cookieColor;
		muffinCupRenderer.material.color = cupColor;
	}

	public PlayerController Owner
	{
		get { return owner; }
		set { owner = value; }
	}

	public MuffinSpawnPoint SpawnPoint
	{
		get { return spawnPoint; }
		set { spawnPoint = value; }
	}
}
