/// <summary>
/// Perks by number: 0 is the beginner perk, the chosen ones are 1 to 5 (prefs PERK_1 to PERK_5).
/// </summary>
public enum PerkType {
	None
}
