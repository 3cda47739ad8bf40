/*
 * Reads positions, scales and box collider bounds of the gameplay controls from a template
 * hierarchy once. It keeps them as copies and then destroys the template. Every public getter
 * initializes lazily, so values are ready even if read before Awake. Subclasses can override Awake
 * and InitializeGUITransforms to change when and how the values are captured.
 */
using UnityEngine;

public class MainGUILayout : MonoBehaviour {

	/// <summary>
	/// Captured copies; they keep their values after the template objects are destroyed.
	/// </summary>
	protected Vector3 arrowLeftLocalPosition;
	protected Vector3 arrowLeftLocalScale;
	protected Vector3 arrowLeftColliderCenter;
	protected Vector3 arrowLeftColliderSize;
	
	protected Vector3 arrowRightLocalPosition;
	protected Vector3 arrowRightLocalScale;
	protected Vector3 arrowRightColliderCenter;
	protected Vector3 arrowRightColliderSize;
			
	/// <summary>
	/// Only the scale of the top-left UI is kept, and it is captured in InitializeGUITransforms
	/// rather than SetPropertyValues.
	/// </summary>
	protected Vector3 topLeftUILocalScale;
	
	protected Vector3 attackButtonLocalPosition;
	protected Vector3 attackButtonLocalScale;
	protected Vector3 attackButtonColliderCenter;
	protected Vector3 attackButtonColliderSize;
	
	protected Vector3 jumpButtonLocalPosition;
	protected Vector3 jumpButtonLocalScale;
	protected Vector3 jumpButtonColliderCenter;
	protected Vector3 jumpButtonColliderSize;
	
	protected Vector3 perkButtonLocalPosition;
	protected Vector3 perkButtonLocalScale;
	protected Vector3 perkButtonColliderCenter;
	protected Vector3 perkButtonColliderSize;
		
	protected Vector3 pauseButtonLocalPosition;
	protected Vector3 pauseButtonLocalScale;
	protected Vector3 pauseButtonColliderCenter;
	protected Vector3 pauseButtonColliderSize;
	
	protected Vector3 rageMeterLocalPosition;
	protected Vector3 rageMeterLocalScale;
	
	/// <summary>
	/// Each getter below follows the same pattern: capture on first access, then return the cached
	/// copy, so order of Awake calls between scripts does not matter.
	/// </summary>
	public Vector3 ArrowLeftLocalPosition{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowLeftLocalPosition; 
		}
	}
	
	public Vector3 ArrowLeftLocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowLeftLocalScale; 
		}
	}
	
	public Vector3 ArrowLeftColliderCenter{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowLeftColliderCenter; 
		}
	}
	
	public Vector3 ArrowLeftColliderSize{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowLeftColliderSize; 
		}
	}
	
	public Vector3 ArrowRightLocalPosition{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowRightLocalPosition; 
		}
	}
	
	public Vector3 ArrowRightLocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowRightLocalScale; 
		}
	}
	
	public Vector3 ArrowRightColliderCenter{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowRightColliderCenter; 
		}
	}
	
	public Vector3 ArrowRightColliderSize{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return arrowRightColliderSize; 
		}
	}

	public Vector3 TopLeftUILocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return topLeftUILocalScale; 
		}
	}

	public Vector3 AttackButtonLocalPosition{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return attackButtonLocalPosition; 
		}
	}
	
	public Vector3 AttackButtonLocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return attackButtonLocalScale; 
		}
	}
	
	public Vector3 AttackButtonColliderCenter{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return attackButtonColliderCenter; 
		}
	}
	
	public Vector3 AttackButtonColliderSize{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return attackButtonColliderSize; 
		}
	}

	public Vector3 JumpButtonLocalPosition{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return jumpButtonLocalPosition; 
		}
	}
	
	public Vector3 JumpButtonLocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return jumpButtonLocalScale; 
		}
	}
	
	public Vector3 JumpButtonColliderCenter{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return jumpButtonColliderCenter; 
		}
	}
	
	public Vector3 JumpButtonColliderSize{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return jumpButtonColliderSize; 
		}
	}
	
	public Vector3 PerkButtonLocalPosition{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return perkButtonLocalPosition; 
		}
	}
	
	public Vector3 PerkButtonLocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return perkButtonLocalScale; 
		}
	}
	
	public Vector3 PerkButtonColliderCenter{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return perkButtonColliderCenter; 
		}
	}
	
	public Vector3 PerkButtonColliderSize{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return perkButtonColliderSize; 
		}
	}
	
	public Vector3 PauseButtonLocalPosition{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return pauseButtonLocalPosition; 
		}
	}
	
	public Vector3 PauseButtonLocalScale{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return pauseButtonLocalScale; 
		}
	}
	
	public Vector3 PauseButtonColliderCenter{
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return pauseButtonColliderCenter; 
		}
	}
	
	public Vector3 PauseButtonColliderSize{
			get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return pauseButtonColliderSize; 
		}
	}
	
	/// <summary>
	/// The rage meter has no collider values, only position and scale.
	/// </summary>
	public Vector3 RageMeterLocalPosition { 
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return rageMeterLocalPosition;
		}
	}
	
	public Vector3 RageMeterLocalScale { 
		get{ 
			if (!initialized)
			{
				InitializeGUITransforms();
			}
			return rageMeterLocalScale;
		}
	}

	/// <summary>
	/// The template whose children supply the layout; it is destroyed once its values are read.
	/// </summary>
	public GameObject tempGUIParent;
	public Transform arrowLeft;
	public Transform arrowRight;
	public Transform topLeftUI;
	public Transform attackButton;
	public Transform jumpButton;
	public Transform perkButton;
	public Transform pauseButton;
	public Transform rageMeter;
	
	/// <summary>
	/// Set after the first capture attempt, even a failed one, so capture never runs twice.
	/// </summary>
	protected bool initialized;
	
	/// <summary>
	/// Virtual and protected so subclasses can extend it; a getter may already have initialized
	/// before this runs.
	/// </summary>
	protected virtual void Awake()
	{
		if(!initialized)
		{
			InitializeGUITransforms();
		}
	}
	
	protected virtual void InitializeGUITransforms()
	{
		// If the template is already gone, the values stay at their zero defaults and only an
		// error is logged.
		if(tempGUIParent)
		{
			SetPropertyValues();
			
			topLeftUILocalScale = topLeftUI.localScale;
			
			// Destroy is deferred to the end of the frame, so the values above are read from live
			// objects.
			Destroy(tempGUIParent);
		}
		else
		{
			DebugMuffin.LogError("trying to set up the UI but it's been destroyed");
		}
		// Marked done whether or not the template existed, so later getters return the zero values
		// without retrying.
		initialized = true;
	}
	
	/// <summary>
	/// Public, so it can be called again to recapture from the current transforms; it does not
	/// refresh the top-left UI scale.
	/// </summary>
	public void SetPropertyValues()
	{
		arrowLeftLocalPosition = arrowLeft.localPosition;
		arrowLeftLocalScale = arrowLeft.localScale;
		// Each of the six controls must carry a BoxCollider, or this cast fails.
		arrowLeftColliderCenter = ((BoxCollider)arrowLeft.collider).center;
		arrowLeftColliderSize = ((BoxCollider)arrowLeft.collider).size;
		
		arrowRightLocalPosition = arrowRight.localPosition;
		arrowRightLocalScale = arrowRight.localScale;
		arrowRightColliderCenter = ((BoxCollider)arrowRight.collider).center;
		arrowRightColliderSize = ((BoxCollider)arrowRight.collider).size;
		
		attackButtonLocalPosition =  attackButton.localPosition;
		attackButtonLocalScale = attackButton.localScale;
		attackButtonColliderCenter = ((BoxCollider)attackButton.collider).center;
		attackButtonColliderSize = ((BoxCollider)attackButton.collider).size;
		
		jumpButtonLocalPosition = jumpButton.localPosition;
		jumpButtonLocalScale = jumpButton.localScale;
		jumpButtonColliderCenter = ((BoxCollider)jumpButton.collider).center;
		jumpButtonColliderSize = ((BoxCollider)jumpButton.collider).size;
		
		perkButtonLocalPosition = perkButton.localPosition;
		perkButtonLocalScale = perkButton.localScale;
		perkButtonColliderCenter = ((BoxCollider)perkButton.collider).center;
		perkButtonColliderSize = ((BoxCollider)perkButton.collider).size;
		
		pauseButtonLocalPosition = pauseButton.localPosition;
		pauseButtonLocalScale = pauseButton.localScale;
		pauseButtonColliderCenter = ((BoxCollider)pauseButton.collider).center;
		pauseButtonColliderSize = ((BoxCollider)pauseButton.collider).size;
		
		// The rage meter is read last and needs no collider.
		rageMeterLocalPosition = rageMeter.localPosition;
		rageMeterLocalScale = rageMeter.localScale;
	}
}
