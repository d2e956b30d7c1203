namespace Poker.UniversalSolver;

/// <summary>
/// A seat's chips put in on the current street and over the whole hand.
/// </summary>
public class ChipsOut
{
    public ChipsOut(float currentStreet, float total)
    {
        CurrentStreet = currentStreet;
        Total = total;
    }

    public float CurrentStreet { get; set; }
    public float Total { get; set; }
}
