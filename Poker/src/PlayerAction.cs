/*
 * Holds one player action and renders it as text three ways: raw amount, amount in big blinds, or
 * share of the pot.
 */
using System;
using Poker.Enums;

namespace Poker;

public class PlayerAction
{
	public PlayerAction(ActionType type, float amount, float percentOfPot, bool isAllin = false)
	{
		Type = type;
		Amount = amount;
		PercentOfPot = percentOfPot;
		IsAllin = isAllin;
	}

	public PlayerAction()
	{
	}

	public ActionType Type { get; set; }
	public float Amount { get; set; }
	/// <summary>
	/// Set only by the constructor; the parameterless one leaves it at zero.
	/// </summary>
	public float PercentOfPot { get; }
	public bool IsAllin { get; set; }

	public override string ToString()
	{
		// Types ordered before Bet print only their name; all-in hides the amount.
		if (Type < ActionType.Bet)
		{
			return Type.ToString();
		}

		if (IsAllin)
		{
			return "ALL-IN";
		}

		var str = Amount.ToString("0.##");
		return $"{Type} {str}";
	}

	public string ToString(float bbInChips)
	{
		if (Type < ActionType.Bet)
		{
			return Type.ToString();
		}

		if (IsAllin)
		{
			return "ALL-IN";
		}

		// E.g. 250 chips with a 100-chip big blind shows as 2.5.
		var bbFormat = Math.Round(Amount / bbInChips, 2);
		var str = bbFormat.ToString("0.##");
		return $"{Type} {str}";
	}

	public string ToString(bool showInPercent)
	{
		if (!showInPercent)
		{
			return ToString();
		}

		if (Type < ActionType.Bet)
		{
			return Type.ToString();
		}

		if (IsAllin)
		{
			return "ALL-IN";
		}

		// P0 shows a fraction as a whole percent, so 0.5 gives 50 percent.
		return $"{Type} {PercentOfPot:P0}";
	}
}
