/*
 * Keeps drill options as mutable properties that notify listeners of changes through
 * INotifyPropertyChanged, using the same compare, store, then notify sequence in every setter.
 * String options are compared ordinally and the numbers and the enum by ==, and no setter
 * validates or clamps its input.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Belrirel.Core.Models.Drill;

namespace Belrirel.Ui.Core.User;

/// <summary>
/// DrillSettingsObject
/// </summary>
public class DrillSettingsObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Ordinal comparison is case-sensitive, so changing "OOP" to "oop" counts as a change and
    /// raises the event; any text, including null, is accepted.
    /// </summary>
    private string _heroPosition = "OOP";
    public string HeroPosition
    {
        get => _heroPosition;
        set
        {
            if (string.Equals(_heroPosition, value, StringComparison.Ordinal))
                return;

            _heroPosition = value;
            OnPropertyChanged(nameof(HeroPosition));
        }
    }

    /// <summary>
    /// Free-text default; no set of allowed values is enforced here.
    /// </summary>
    private string _endpoint = "First action";
    public string Endpoint
    {
        get => _endpoint;
        set
        {
            if (string.Equals(_endpoint, value, StringComparison.Ordinal))
                return;

            _endpoint = value;
            OnPropertyChanged(nameof(Endpoint));
        }
    }

    /// <summary>
    /// No lower bound: zero or negative counts are stored as given.
    /// </summary>
    private int _preloadDrillsCount = 5;
    public int PreloadDrillsCount
    {
        get => _preloadDrillsCount;
        set
        {
            if (_preloadDrillsCount == value)
                return;

            _preloadDrillsCount = value;
            OnPropertyChanged(nameof(PreloadDrillsCount));
        }
    }

    private int _handsPerFlop = 5;
    public int HandsPerFlop
    {
        get => _handsPerFlop;
        set
        {
            if (_handsPerFlop == value)
                return;

            _handsPerFlop = value;
            OnPropertyChanged(nameof(HandsPerFlop));
        }
    }

    private float _evBbDiffWarnThreshold = 0.1f;
    public float EvBbDiffWarnThreshold
    {
        get => _evBbDiffWarnThreshold;
        set
        {
            // Exact float equality: a value differing only in its last bit raises the event, and
            // assigning NaN raises it every time because NaN never equals itself.
            if (_evBbDiffWarnThreshold == value)
                return;

            _evBbDiffWarnThreshold = value;
            OnPropertyChanged(nameof(EvBbDiffWarnThreshold));
        }
    }

    /// <summary>
    /// Initialised from the int literal 5, which is stored as 5.0f.
    /// </summary>
    private float _evBbDiffWarnFreqCuttoff = 5;
    public float EvBbDiffWarnFreqCuttoff
    {
        get => _evBbDiffWarnFreqCuttoff;
        set
        {
            if (_evBbDiffWarnFreqCuttoff == value)
                return;

            _evBbDiffWarnFreqCuttoff = value;
            OnPropertyChanged(nameof(EvBbDiffWarnFreqCuttoff));
        }
    }

    private bool _syncReplayerWithGame = true;
    public bool SyncReplayerWithGame
    {
        get => _syncReplayerWithGame;
        set
        {
            if (_syncReplayerWithGame == value)
                return;

            _syncReplayerWithGame = value;
            OnPropertyChanged(nameof(SyncReplayerWithGame));
        }
    }


    private bool _useSingleRowOfButtons;
    public bool UseSingleRowOfButtons
    {
        get => _useSingleRowOfButtons;
        set
        {
            if (_useSingleRowOfButtons == value)
                return;

            _useSingleRowOfButtons = value;
            OnPropertyChanged(nameof(UseSingleRowOfButtons));
        }
    }

    /// <summary>
    /// Starts at DrillRngMode.Combo; an undefined numeric value cast to the enum passes the
    /// comparison and is stored like any other.
    /// </summary>
    private DrillRngMode _rngMode = DrillRngMode.Combo;
    public DrillRngMode RngMode
    {
        get => _rngMode;
        set
        {
            if (_rngMode == value)
                return;

            _rngMode = value;
            OnPropertyChanged(nameof(RngMode));
        }
    }

    private bool _pauseAfterHand = true;
    public bool PauseAfterHand
    {
        get => _pauseAfterHand;
        set
        {
            if (_pauseAfterHand == value)
                return;

            _pauseAfterHand = value;
            OnPropertyChanged(nameof(PauseAfterHand));
        }
    }

    /// <summary>
    /// Invokes handlers synchronously with the given property name; with no subscribers the
    /// null-conditional call does nothing.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
