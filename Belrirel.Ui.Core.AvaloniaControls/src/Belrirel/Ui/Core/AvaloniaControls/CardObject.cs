/*
 * Holds a card string plus selected and enabled flags, with the toolkit generating
 * change-notifying IsSelected and IsEnabled properties from the attributed fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    public partial class CardObject : ObservableObject
    {
        [ObservableProperty] private bool _isSelected;
        [ObservableProperty] private bool _isEnabled;

        /// <summary>
        /// Plain property: changing Card raises no change notification.
        /// </summary>
        public string Card { get; set; }

        public CardObject(string card, bool isEnabled, bool isSelected)
        {
            Card = card;
            IsEnabled = isEnabled;
            IsSelected = isSelected;
        }
    }
}
