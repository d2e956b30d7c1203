/*
 * Holds user-editable sizing options as plain mutable properties and announces each change through
 * INotifyPropertyChanged. Every setter follows the same path: it compares the incoming value with
 * its backing field, returns without an event if they match, and otherwise stores the value and
 * calls OnPropertyChanged with the property's name. The text options are kept as raw strings that
 * nothing here parses or validates, so interpreting them is left to whoever reads the properties.
 * No property depends on another, so they can be assigned in any order.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belrirel.Ui.Core.User;

/// <summary>
/// BrowserSettings
/// </summary>
public class BrowserSettings : INotifyPropertyChanged
{
    /// <summary>
    /// Raised synchronously on the setter's thread after the new value has been stored, so a
    /// handler that reads the property back sees the updated value.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Has no initializer, so it starts false, unlike the AddAllin flags below, which start true.
    /// </summary>
    private bool _isUsingQuickEditSizes;
    public bool IsUsingQuickEditSizes
    {
        get => _isUsingQuickEditSizes;
        set
        {
            // Equal values return early, so re-assigning the current value raises no event; every
            // setter in the class repeats this guard.
            if (_isUsingQuickEditSizes == value)
                return;

            _isUsingQuickEditSizes = value;
            OnPropertyChanged(nameof(IsUsingQuickEditSizes));
        }
    }

    /// <summary>
    /// Comma-separated list kept as text. This default has no spaces after the commas while the
    /// raise defaults ("2.5x, 5x") do, so a reader of these strings has to accept both forms.
    /// </summary>
    private string _ipTurnBetSizes = "30,60,120";
    public string IpTurnBetSizes
    {
        get => _ipTurnBetSizes;
        set
        {
            // String == compares contents ordinally, so an identical but separately built string
            // counts as no change; null is accepted, and assigning null twice raises the event
            // only the first time.
            if (_ipTurnBetSizes == value)
                return;

            _ipTurnBetSizes = value;
            OnPropertyChanged(nameof(IpTurnBetSizes));
        }
    }

    private string _ipTurnRaiseSizes = "2.5x, 5x";
    public string IpTurnRaiseSizes
    {
        get => _ipTurnRaiseSizes;
        set
        {
            if (_ipTurnRaiseSizes == value)
                return;

            _ipTurnRaiseSizes = value;
            OnPropertyChanged(nameof(IpTurnRaiseSizes));
        }
    }

    /// <summary>
    /// One of four independent flags, one for each combination of the Ip/Oop and Turn/River
    /// prefixes; all default to true and none affects the others.
    /// </summary>
    private bool _ipTurnAddAllin = true;
    public bool IpTurnAddAllin
    {
        get => _ipTurnAddAllin;
        set
        {
            if (_ipTurnAddAllin == value)
                return;

            _ipTurnAddAllin = value;
            OnPropertyChanged(nameof(IpTurnAddAllin));
        }
    }

    private string _ipRiverBetSizes = "30,60,120";
    public string IpRiverBetSizes
    {
        get => _ipRiverBetSizes;
        set
        {
            if (_ipRiverBetSizes == value)
                return;

            _ipRiverBetSizes = value;
            OnPropertyChanged(nameof(IpRiverBetSizes));
        }
    }

    private string _ipRiverRaiseSizes = "2.5x, 5x";
    public string IpRiverRaiseSizes
    {
        get => _ipRiverRaiseSizes;
        set
        {
            if (_ipRiverRaiseSizes == value)
                return;

            _ipRiverRaiseSizes = value;
            OnPropertyChanged(nameof(IpRiverRaiseSizes));
        }
    }

    private bool _ipRiverAddAllin = true;

    public bool IpRiverAddAllin
    {
        get => _ipRiverAddAllin;
        set
        {
            if (_ipRiverAddAllin == value)
                return;

            _ipRiverAddAllin = value;
            OnPropertyChanged(nameof(IpRiverAddAllin));
        }
    }

    private string _oopTurnBetSizes = "30,60,120";
    public string OopTurnBetSizes
    {
        get => _oopTurnBetSizes;
        set
        {
            if (_oopTurnBetSizes == value)
                return;

            _oopTurnBetSizes = value;
            OnPropertyChanged(nameof(OopTurnBetSizes));
        }
    }

    /// <summary>
    /// The Oop groups carry a Donk list alongside Bet and Raise, which the Ip groups do not have;
    /// like the bet lists it starts as "30,60,120".
    /// </summary>
    private string _oopTurnDonkSizes = "30,60,120";
    public string OopTurnDonkSizes
    {
        get => _oopTurnDonkSizes;
        set
        {
            if (_oopTurnDonkSizes == value)
                return;

            _oopTurnDonkSizes = value;
            OnPropertyChanged(nameof(OopTurnDonkSizes));
        }
    }

    private string _oopTurnRaiseSizes = "2.5x, 5x";
    public string OopTurnRaiseSizes
    {
        get => _oopTurnRaiseSizes;
        set
        {
            if (_oopTurnRaiseSizes == value)
                return;

            _oopTurnRaiseSizes = value;
            OnPropertyChanged(nameof(OopTurnRaiseSizes));
        }
    }

    private bool _oopTurnAddAllin = true;
    public bool OopTurnAddAllin
    {
        get => _oopTurnAddAllin;
        set
        {
            if (_oopTurnAddAllin == value)
                return;

            _oopTurnAddAllin = value;
            OnPropertyChanged(nameof(OopTurnAddAllin));
        }
    }

    private string _oopRiverBetSizes = "30,60,120";
    public string OopRiverBetSizes
    {
        get => _oopRiverBetSizes;
        set
        {
            if (_oopRiverBetSizes == value)
                return;

            _oopRiverBetSizes = value;
            OnPropertyChanged(nameof(OopRiverBetSizes));
        }
    }

    private string _oopRiverDonkSizes = "30,60,120";
    public string OopRiverDonkSizes
    {
        get => _oopRiverDonkSizes;
        set
        {
            if (_oopRiverDonkSizes == value)
                return;

            _oopRiverDonkSizes = value;
            OnPropertyChanged(nameof(OopRiverDonkSizes));
        }
    }

    private string _oopRiverRaiseSizes = "2.5x, 5x";
    public string OopRiverRaiseSizes
    {
        get => _oopRiverRaiseSizes;
        set
        {
            if (_oopRiverRaiseSizes == value)
                return;

            _oopRiverRaiseSizes = value;
            OnPropertyChanged(nameof(OopRiverRaiseSizes));
        }
    }

    private bool _oopRiverAddAllin = true;
    public bool OopRiverAddAllin
    {
        get => _oopRiverAddAllin;
        set
        {
            if (_oopRiverAddAllin == value)
                return;

            _oopRiverAddAllin = value;
            OnPropertyChanged(nameof(OopRiverAddAllin));
        }
    }

    /// <summary>
    /// Plain int with no range check: zero or negative values are stored and announced like any
    /// other.
    /// </summary>
    private int _allinThresholdStartingStack = 70;
    public int AllinThresholdStartingStack
    {
        get => _allinThresholdStartingStack;
        set
        {
            if (_allinThresholdStartingStack == value)
                return;

            _allinThresholdStartingStack = value;
            OnPropertyChanged(nameof(AllinThresholdStartingStack));
        }
    }

    private int _allinThresholdCurrentStack = 60;
    public int AllinThresholdCurrentStack
    {
        get => _allinThresholdCurrentStack;
        set
        {
            if (_allinThresholdCurrentStack == value)
                return;

            _allinThresholdCurrentStack = value;
            OnPropertyChanged(nameof(AllinThresholdCurrentStack));
        }
    }

    /// <summary>
    /// Defaults to 500, and the setter clamps nothing, so any int above or below that is kept as
    /// given.
    /// </summary>
    private int _addAllinIfLessThanPercentOfPot = 500;
    public int AddAllinIfLessThanPercentOfPot
    {
        get => _addAllinIfLessThanPercentOfPot;
        set
        {
            if (_addAllinIfLessThanPercentOfPot == value)
                return;

            _addAllinIfLessThanPercentOfPot = value;
            OnPropertyChanged(nameof(AddAllinIfLessThanPercentOfPot));
        }
    }

    /// <summary>
    /// Has no initializer, so both betting caps start at 0 until assigned.
    /// </summary>
    private int _bettingCapTurn;
    public int BettingCapTurn
    {
        get => _bettingCapTurn;
        set
        {
            if (_bettingCapTurn == value)
                return;

            _bettingCapTurn = value;
            OnPropertyChanged(nameof(BettingCapTurn));
        }
    }

    private int _bettingCapRiver;
    public int BettingCapRiver
    {
        get => _bettingCapRiver;
        set
        {
            if (_bettingCapRiver == value)
                return;

            _bettingCapRiver = value;
            OnPropertyChanged(nameof(BettingCapRiver));
        }
    }

    /// <summary>
    /// Setters pass nameof(...) explicitly, so [CallerMemberName] only matters for a call made with
    /// no argument, which then receives the calling member's name; with no subscribers the ?. makes
    /// the call do nothing.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
