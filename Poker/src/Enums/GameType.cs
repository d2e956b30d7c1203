namespace Poker.Enums;

/// <summary>
/// Unknown is zero, so a default value means the variant was never set.
/// </summary>
public enum GameType
{
	Unknown,
	Holdem,
	Omaha, // includes ONLY PLO (no PLO5 or PLO-8 or others). 99.9999% of PLO is PLO so this is fine.
}
