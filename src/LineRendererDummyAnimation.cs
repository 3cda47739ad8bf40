using UnityEngine;

/// <summary>
/// Draws a straight line of a given length from this object toward the side it faces (the sign
/// of its x scale), as the frog's tongue.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class LineRendererDummyAnimation : MonoBehaviour {

	LineRenderer lineRenderer;
	Transform xForm;
	float length;

	public Vector3 StartPointPosition {
		get { return xForm.position; }
	}

	public Vector3 EndPointPosition {
		get { return xForm.position + Vector3.right * Mathf.Sign(xForm.lossyScale.x) * length; }
	}

	void Awake()
	{
		xForm = transform;
		lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.enabled = false;
	}

	public void ShowLine(float lineLength)
	{
		length = lineLength;
		DrawLine();
		lineRenderer.enabled = true;
	}

	public void HideLine()
	{
		lineRenderer.enabled = false;
	}

	/// <summary>
	/// Shortens the line to maxLength if it is longer.
	/// </summary>
	public void LimitLineLength(float maxLength)
	{
		length = Mathf.Min(length, maxLength);
		DrawLine();
	}

	void DrawLine()
	{
		lineRenderer.SetPosition(0, StartPointPosition);
		lineRenderer.SetPosition(1, EndPointPosition);
	}
}
