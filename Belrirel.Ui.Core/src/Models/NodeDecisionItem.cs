using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Poker;

namespace Belrirel.Ui.Core.Models;

/*
 This class represents a decision node, and the corresponding selection
 state associated with it.

 A decision node is the current street, its position, and the child 
 to that node. If there are 5 actions, there are 5 selections for a
 node of x street.
 */
public class NodeDecisionItem : INotifyPropertyChanged
{
    public Poker.Enums.Street Street { get; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    /// <summary>
    /// Position and parent id both start null. Setting null again, or an equal string, raises
    /// nothing.
    /// </summary>
    public string? Position { get; set { if (string.Equals(field, value, StringComparison.Ordinal)) return; field = value; OnPropertyChanged(); } }
    public string? ParentNodeId { get; set { if (string.Equals(field, value, StringComparison.Ordinal)) return; field = value; OnPropertyChanged(); } }
    public bool IsCurrentlyActive { get; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    /// <summary>
    /// Only replacing the whole collection raises PropertyChanged here. Adding or removing children
    /// is reported by the collection's own CollectionChanged event.
    /// </summary>
    public ObservableCollection<NodeChildItem> Children { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(); } } = new();

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
