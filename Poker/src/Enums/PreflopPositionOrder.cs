namespace Poker.Enums;

/// <summary>
/// Blinds come last here because they act last preflop, unlike the absolute order.
/// </summary>
public enum PreflopPositionOrder
{
	UTG, // Under the gun
	UTG1, // Under the gun +1
	UTG2, // Under the gun +2
	UTG3, // Under the gun +3
	LJ, // Lojack
	HJ, // Hijack
	CO, // Cutoff
	BTN, // Button
	SB, // Small blind
	BB, // Big blind
}
