namespace Poker.Enums;

/// <summary>
/// Unknown is zero, so a default value means the limit type was never set.
/// </summary>
public enum GameLimitType
{
	Unknown,
	NoLimit,
	PotLimit, // includes all pot limits like 2x or 15x
	FixedLimit,
}
