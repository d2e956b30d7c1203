/*
 * Holds user preferences as one graph of bindable properties: solver paths, recalculation limits,
 * matrix and bet-size display choices, window placements and nested settings objects. Each setter
 * compares the incoming value with the stored one and raises PropertyChanged only when they
 * differ, after storing it, so handlers read the new value. The two force-recalc flags exclude
 * each other through their setters. Nested objects, the window list and the pack dictionary raise
 * an event here only when the whole object is replaced.
 */
#pragma warning disable CS8618, CS1591

using Serilog;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Belrirel.Ui.Core.Models;
using Poker;

// ReSharper disable once CheckNamespace
namespace Belrirel.Ui.Core.User;
public class UserSettingsObject : INotifyPropertyChanged
{
    /// <summary>
    /// Has no initializer, so a new object reports version 0 until it is set.
    /// </summary>
    private int _settingsVersion;

    public int SettingsVersion
    { get => _settingsVersion; set { if (_settingsVersion == value) return; _settingsVersion = value; OnPropertyChanged(); } }

    private string _pioSolverExePath = "";
    public string PioSolverExePath
    { get => _pioSolverExePath; set { if (string.Equals(_pioSolverExePath, value, StringComparison.Ordinal)) return; _pioSolverExePath = value; OnPropertyChanged(); } }

    private string _jesolverExePath = "";
    public string JesolverExePath
    { get => _jesolverExePath; set { if (string.Equals(_jesolverExePath, value, StringComparison.Ordinal)) return; _jesolverExePath = value; OnPropertyChanged(); } }

    /// <summary>
    /// Equals decides whether to notify, so assigning the same instance raises nothing, and edits
    /// made inside the nested object never raise this class's event.
    /// </summary>
    public UserColorsObject Colors
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();

    public DrillSettingsObject DrillSettings
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();

    public SimFilterObject SimFilter
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();

    public BrowserSettings BrowserSettings
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();

    public HhAnalysisSettings HhAnalysisSettings
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();


    private bool _isForcingRecalcTurns;
    public bool IsForcingRecalcTurns
    {
        get => _isForcingRecalcTurns;
        set
        {
            if (_isForcingRecalcTurns == value) return;
            // Setting turns to true first clears rivers through its setter, so listeners see the
            // rivers change before the turns change. For example, with rivers true, setting turns
            // true makes rivers false with one event, then turns true with a second. Setting false
            // leaves rivers alone, and the cascade only ever assigns false, so the two setters
            // cannot loop.
            if (value) IsForcingRecalcRivers = false;
            _isForcingRecalcTurns = value; OnPropertyChanged();
        }
    }

    private bool _isForcingRecalcRivers;
    public bool IsForcingRecalcRivers
    {
        get => _isForcingRecalcRivers;
        set
        {
            if (_isForcingRecalcRivers == value) return;
            // Mirrors the turns setter, so after any single assignment at most one of the two
            // flags is true.
            if (value) IsForcingRecalcTurns = false;

            _isForcingRecalcRivers = value; OnPropertyChanged();
        }
    }

    private string _selectedRecalcConfigId = "";
    public string SelectedRecalcConfigId
    {
        get => _selectedRecalcConfigId;
        set { if (string.Equals(_selectedRecalcConfigId, value, StringComparison.Ordinal)) return; _selectedRecalcConfigId = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Compared with exact float equality, so even a tiny difference in value counts as a change.
    /// </summary>
    private float _recalcAccuracyTurn = 0.5f;
    public float RecalcAccuracyTurn
    {
        get => _recalcAccuracyTurn;
        set { if (_recalcAccuracyTurn == value) return; _recalcAccuracyTurn = value; OnPropertyChanged(); }
    }

    private float _recalcAccuracyRiver = 0.1f;
    public float RecalcAccuracyRiver
    {
        get => _recalcAccuracyRiver;
        set { if (_recalcAccuracyRiver == value) return; _recalcAccuracyRiver = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// No range check is made, so zero or negative seconds are stored as given.
    /// </summary>
    private int _recalcSecondsTurn = 60;
    public int RecalcSecondsTurn
    {
        get => _recalcSecondsTurn;
        set { if (_recalcSecondsTurn == value) return; _recalcSecondsTurn = value; OnPropertyChanged(); }
    }

    private int _recalcSecondsRiver = 20;
    public int RecalcSecondsRiver
    {
        get => _recalcSecondsRiver;
        set { if (_recalcSecondsRiver == value) return; _recalcSecondsRiver = value; OnPropertyChanged(); }
    }

    private string _lastPostflopSimDirectory = "";
    public string LastPostflopSimDirectory
    { get => _lastPostflopSimDirectory; set { if (string.Equals(_lastPostflopSimDirectory, value, StringComparison.Ordinal)) return; _lastPostflopSimDirectory = value; OnPropertyChanged(); } }

    private string _lastPreflopSimDirectory = "";
    public string LastPreflopSimDirectory
    { get => _lastPreflopSimDirectory; set { if (string.Equals(_lastPreflopSimDirectory, value, StringComparison.Ordinal)) return; _lastPreflopSimDirectory = value; OnPropertyChanged(); } }

    /// <summary>
    /// Starts true, so a new settings object has chip conversion on.
    /// </summary>
    private bool _isConvertingChipsToBb = true;
    public bool IsConvertingChipsToBb
    {
        get => _isConvertingChipsToBb;
        set { if (_isConvertingChipsToBb == value) return; _isConvertingChipsToBb = value; OnPropertyChanged(); }
    }



    private bool _isMatrixZoomed;
    public bool IsMatrixZoomed
    {
        get => _isMatrixZoomed;
        set { if (_isMatrixZoomed == value) return; _isMatrixZoomed = value; OnPropertyChanged(); }
    }
    private bool _isMatrixNormalized;
    public bool IsMatrixNormalized
    {
        get => _isMatrixNormalized;
        set { if (_isMatrixNormalized == value) return; _isMatrixNormalized = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// A new object starts in Strategy mode.
    /// </summary>
    private MatrixDisplayType _handMatrixDisplayMode = MatrixDisplayType.Strategy;
    public MatrixDisplayType HandMatrixDisplayMode
    {
        get => _handMatrixDisplayMode;
        set { if (_handMatrixDisplayMode == value) return; _handMatrixDisplayMode = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// A new placement object is created for each window, so reading it never yields null unless
    /// null is assigned.
    /// </summary>
    public TablePositionInfo MainWindow
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();


    /// <summary>
    /// Adding or removing positions raises no change event.
    /// </summary>
    public List<TablePositionInfo> DrillWindowPositions { get; set; } = new();

    public TablePositionInfo BrowserWindow
    { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();

    private bool _isRngHigherAggressive = true;
    public bool IsRngHigherAggressive
    {
        get => _isRngHigherAggressive;
        set { if (_isRngHigherAggressive == value) return; _isRngHigherAggressive = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Only assigning a new dictionary raises an event. Adding, removing or changing entries in the
    /// current one goes unannounced.
    /// </summary>
    private Dictionary<Guid, Guid> _lastSelectedPacks = new();
    public Dictionary<Guid, Guid> LastSelectedPacks
    {
        get => _lastSelectedPacks;
        set { if (Equals(_lastSelectedPacks, value)) return; _lastSelectedPacks = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// A new object shows bet sizes as a percent of the pot.
    /// </summary>
    private BetSizeDisplayType _betSizeDisplayType = BetSizeDisplayType.PercentPot;
    public BetSizeDisplayType BetSizeDisplayType
    {
        get => _betSizeDisplayType;
        set { if (_betSizeDisplayType == value) return; _betSizeDisplayType = value; OnPropertyChanged(); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter reports itself without
    /// passing a string.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
