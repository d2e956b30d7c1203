namespace Poker.Enums;

/// <summary>
/// This order has no lojack, so its values differ from the preflop order after UTG3.
/// </summary>
public enum PostflopPositionOrder
{
	UTG, // Under the gun
	UTG1, // Under the gun +1
	UTG2, // Under the gun +2
	UTG3, // Under the gun +3
	HJ, // Hijack
	CO, // Cutoff
	BTN, // Button
	SB, // Small blind
	BB, // Big blind
}
