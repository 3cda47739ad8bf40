/// <summary>
/// Ranks device speed from slowest to fastest; its int value (Low 0, High 2) serves as a rank, so
/// order matters.
/// </summary>
public enum DevicePerformance {
	Low,
	Mid,
	High
}
