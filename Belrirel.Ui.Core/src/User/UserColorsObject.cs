/*
 * Stores the colors used to paint the matrix as sixteen string properties: a text color, separate
 * backgrounds for pair and non-pair cells, range, fold, check/call, nine bet slots and an all-in
 * color. Values are kept as plain strings rather than color types, so any text is accepted and
 * nothing here parses or checks it. Turning a value into a brush or color is left to whatever
 * reads these properties. Each setter follows the same compare, store, notify order, so handlers
 * see the new value. A notification is raised only on a real change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Numerics;

namespace Belrirel.Ui.Core.User
{
    public class UserColorsObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The default is a color name, while every other default is a hex string in #AARRGGBB
        /// form, so stored values are not in one uniform notation.
        /// </summary>
        private string matrixColorText = "Black";
        public string MatrixColorText
        {
            get => matrixColorText;
            set
            {
                // Ordinal, case-sensitive comparison: "#ffa9a9a9" replacing "#FFA9A9A9" counts as
                // a change and raises an event even though only the letter case differs.
                if (matrixColorText == value)
                    return;
                matrixColorText = value;
                NotifyPropertyChanged();
            }
        }
        
        /// <summary>
        /// Kept separate from MatrixBackgroundNonPair, so the two cell groups can be recolored
        /// independently.
        /// </summary>
        private string matrixBackgroundPairs = "#FFA9A9A9";
        public string MatrixBackgroundPairs
        {
            get => matrixBackgroundPairs;
            set
            {
                if (matrixBackgroundPairs == value)
                    return;
                matrixBackgroundPairs = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixBackgroundNonPair = "#FF808080";
        public string MatrixBackgroundNonPair
        {
            get => matrixBackgroundNonPair;
            set
            {
                if (matrixBackgroundNonPair == value)
                    return;
                matrixBackgroundNonPair = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorRange = "#FFFFCC00";
        public string MatrixColorRange
        {
            get => matrixColorRange;
            set
            {
                if (matrixColorRange == value)
                    return;
                matrixColorRange = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorFold = "#FF6DA2C0";
        public string MatrixColorFold
        {
            get => matrixColorFold;
            set
            {
                if (matrixColorFold == value)
                    return;
                matrixColorFold = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorCheckCall = "#FF8FBC8B";
        public string MatrixColorCheckCall
        {
            get => matrixColorCheckCall;
            set
            {
                if (matrixColorCheckCall == value)
                    return;
                matrixColorCheckCall = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Bets1 through Bets9 are nine independent slots. Bets1 to Bets5 start with five distinct
        /// values, and Bets6 to Bets9 then share one value, so those four slots draw identically
        /// until changed.
        /// </summary>
        private string matrixColorBets1 = "#FFDD8A70";
        public string MatrixColorBets1
        {
            get => matrixColorBets1;
            set
            {
                if (matrixColorBets1 == value)
                    return;
                matrixColorBets1 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets2 = "#FFCF7D65";
        public string MatrixColorBets2
        {
            get => matrixColorBets2;
            set
            {
                if (matrixColorBets2 == value)
                    return;
                matrixColorBets2 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets3 = "#FFC16D59";
        public string MatrixColorBets3
        {
            get => matrixColorBets3;
            set
            {
                if (matrixColorBets3 == value)
                    return;
                matrixColorBets3 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets4 = "#FFB15B4A";
        public string MatrixColorBets4
        {
            get => matrixColorBets4;
            set
            {
                if (matrixColorBets4 == value)
                    return;
                matrixColorBets4 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets5 = "#FF9F4236";
        public string MatrixColorBets5
        {
            get => matrixColorBets5;
            set
            {
                if (matrixColorBets5 == value)
                    return;
                matrixColorBets5 = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// From here to Bets9 the same default repeats, but each slot has its own field, so
        /// changing one of these four leaves the others as they were.
        /// </summary>
        private string matrixColorBets6 = "#FFFF0000";
        public string MatrixColorBets6
        {
            get => matrixColorBets6;
            set
            {
                if (matrixColorBets6 == value)
                    return;
                matrixColorBets6 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets7 = "#FFFF0000";
        public string MatrixColorBets7
        {
            get => matrixColorBets7;
            set
            {
                if (matrixColorBets7 == value)
                    return;
                matrixColorBets7 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets8 = "#FFFF0000";
        public string MatrixColorBets8
        {
            get => matrixColorBets8;
            set
            {
                if (matrixColorBets8 == value)
                    return;
                matrixColorBets8 = value;
                NotifyPropertyChanged();
            }
        }

        private string matrixColorBets9 = "#FFFF0000";
        public string MatrixColorBets9
        {
            get => matrixColorBets9;
            set
            {
                if (matrixColorBets9 == value)
                    return;
                matrixColorBets9 = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// All-in has its own slot, separate from the nine bet slots, and its default differs from
        /// every one of them.
        /// </summary>
        private string matrixColorAllin = "#FF8B0000";
        public string MatrixColorAllin
        {
            get => matrixColorAllin;
            set
            {
                if (matrixColorAllin == value)
                    return;
                matrixColorAllin = value;
                NotifyPropertyChanged();
            }
        }

        protected void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Raises one event per changed property, so setting all sixteen colors in turn sends
            // up to sixteen separate notifications, each naming its property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
