/// <summary>
/// The scene's physics layers.
/// </summary>
public static class PhysicsLayer {
	public const int LEVEL = 8;
	public const int ENEMY = 9;
}
