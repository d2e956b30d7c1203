namespace Poker.Enums;

/// <summary>
/// Bet opens the betting on a street, and Raise answers an existing bet.
/// </summary>
public enum ActionType
{
	PostAnte,
	PostSB,
	PostBB,
	PostSbAndBb,
	Fold,
	Check,
	Call, // includes complete
	Begin,
	Deal,
	Bet, // includes all in, these are all opens
	Raise, // includes all in
	AllIn,
}
