using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// Turns a suit (letter or symbol) into its colour: spades black, hearts red, diamonds blue,
    /// clubs green; anything else gets no colour.
    /// </summary>
    public class CardSuitToColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            (value as string)?.Trim().ToLowerInvariant() switch
            {
                "s" or "♠" => Brushes.Black,
                "h" or "♥" => Brushes.Red,
                "d" or "♦" => Brushes.RoyalBlue,
                "c" or "♣" => Brushes.Green,
                _ => null,
            };

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
