/*
 * Holds a set of simulation filter values (Street, TableSize, Matchup and the
 * EfStackMin/EfStackMax range) plus two list-expanded flags. Each is a property that stores a new
 * value and then raises PropertyChanged with its own name, but only when the value differs from
 * the stored one. The properties are independent of one another and share only the PropertyChanged
 * event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Numerics;

namespace Belrirel.Ui.Core.User
{
    public class SimFilterObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Both string filters start as empty strings, not null.
        /// </summary>
        private string street = string.Empty;
        public string Street
        {
            get => street;
            set
            {
                if (street == value)
                    return;
                street = value;
                NotifyPropertyChanged();
            }
        }
        
        private int tableSize = 0;
        public int TableSize
        {
            get => tableSize;
            set
            {
                if (tableSize == value)
                    return;
                tableSize = value;
                NotifyPropertyChanged();
            }
        }

        private string matchup = string.Empty;
        public string Matchup
        {
            get => matchup;
            set
            {
                if (matchup == value)
                    return;
                matchup = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the nullable stack filters in HhAnalysisSettings, these have no unset state; zero
        /// is the starting value for both ends.
        /// </summary>
        private float efStackMin = 0.0f;
        public float EfStackMin
        {
            get => efStackMin;
            set
            {
                // Plain float == is used here. Assigning NaN when NaN is already stored compares
                // unequal, so it stores and raises again every time, while switching between +0
                // and -0 compares equal and raises nothing.
                if (efStackMin == value)
                    return;
                efStackMin = value;
                NotifyPropertyChanged();
            }
        }
        
        private float efStackMax = 0.0f;
        public float EfStackMax
        {
            get => efStackMax;
            set
            {
                if (efStackMax == value)
                    return;
                efStackMax = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The cloud list starts expanded and the local list collapsed. The two flags are
        /// independent, so both may be true at once.
        /// </summary>
        private bool isCloudListExpanded = true;
        public bool IsCloudListExpanded
        {
            get => isCloudListExpanded;
            set
            {
                if (isCloudListExpanded == value)
                    return;
                isCloudListExpanded = value;
                NotifyPropertyChanged();
            }
        }

        private bool isLocalListExpanded = false;
        public bool IsLocalListExpanded
        {
            get => isLocalListExpanded;
            set
            {
                if (isLocalListExpanded == value)
                    return;
                isLocalListExpanded = value;
                NotifyPropertyChanged();
            }
        }

        protected void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // With no subscribers this does nothing. The name passed is the calling property's,
            // supplied through CallerMemberName.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
