namespace Poker.Enums;

/// <summary>
/// Members start at the small blind and run clockwise around the table to the button.
/// </summary>
public enum AbsolutePosition
{
	SB, // Small blind
	BB, // Big blind
	UTG, // Under the gun
	UTG1, // Under the gun +1
	UTG2, // Under the gun +2
	UTG3, // Under the gun +3
	LJ, // Lojack
	HJ, // Hijack
	CO, // Cutoff
	BTN, // Button
	SmallBlind = SB,
	BigBlind = BB,
	Button = BTN,
	WitOrFifthPosition = UTG2, // fifth seat clockwise, posts under a blitz straddle
}
