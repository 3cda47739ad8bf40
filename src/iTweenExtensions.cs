using UnityEngine;

/// <summary>
/// Short forms of the iTween calls the game makes on its objects; a name lets iTween.StopByName
/// stop the tween.
/// </summary>
public static class iTweenExtensions {
	
	/// <summary>
	/// The ease type goes to iTween as its name string; name defaults to empty.
	/// </summary>
	public static void MoveTo(this GameObject target, Vector3 position, float time, float delay, EaseType easeType, string name = "") {
		iTween.MoveTo(target, iTween.Hash("position", position, "time", time, "delay", delay, "easetype", easeType.ToString(), "name", name));
	}
	
	public static void ScaleTo(this GameObject target, Vector3 scale, float time, float delay, EaseType easeType, string name = "") {
		iTween.ScaleTo(target, iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType.ToString(), "name", name));
	}
	
	public static void RotateTo(this GameObject target, Vector3 rotation, float time, float delay, EaseType easeType, string name = "") {
		iTween.RotateTo(target, iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", easeType.ToString(), "name", name));
	}
	
	/// <summary>
	/// MoveBy passes no easetype, so iTween's default easing applies.
	/// </summary>
	public static void MoveBy(this GameObject target, Vector3 amount, float time, float delay, string name) {
		iTween.MoveBy(target, iTween.Hash("amount", amount, "time", time, "delay", delay, "name", name));
	}
	
	/// <summary>
	/// The punch tweens take no name, so iTween.StopByName cannot target them.
	/// </summary>
	public static void PunchScale(this GameObject target, Vector3 amount, float time, float delay) {
		iTween.PunchScale(target, iTween.Hash("amount", amount, "time", time, "delay", delay));
	}
	
	public static void PunchRotation(this GameObject target, Vector3 amount, float time, float delay) {
		iTween.PunchRotation(target, iTween.Hash("amount", amount, "time", time, "delay", delay));
	}
}
