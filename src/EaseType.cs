/// <summary>
/// The iTween curves the game tweens with.
/// </summary>
public enum EaseType {
	easeOutExpo,
	easeOutQuint,
	easeInElastic,
	spring
}
