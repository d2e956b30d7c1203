/*
 * Holds the hand-history analysis filters and display switches as mutable properties. Each
 * property raises PropertyChanged only when its setter receives a value different from the stored
 * one. Every setter compares against its backing field, stores the new value, then calls
 * NotifyPropertyChanged, which passes that property's own name so listeners can reread just that
 * value. No property reads or updates another, so there is no required call order. The only state
 * the properties share is the single PropertyChanged event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Numerics;

namespace Belrirel.Ui.Core.User
{
    public class HhAnalysisSettings : INotifyPropertyChanged
    {
        private int selectedPlayerId;
        private int filterTableSize;
        /// <summary>
        /// Null means no bound on that side. The nullable setters use Nullable.Equals, so assigning
        /// null over null, or NaN over NaN, counts as unchanged and raises nothing.
        /// </summary>
        private float? filterEfStackMin;
        private float? filterEfStackMax;
        /// <summary>
        /// Starts as the string "ANY" rather than null, so a fresh instance reports a non-null
        /// matchup until a caller assigns null.
        /// </summary>
        private string? filterSelectedMatchup = "ANY";
        private DateTime? filterStartDate;
        private DateTime? filterEndDate;
        private bool isShowingVillainCards;
        /// <summary>
        /// Both sim sources start enabled, while the two sim-size switches further down start
        /// disabled.
        /// </summary>
        private bool isUsingLocalSims = true;
        private bool isUsingCloudSims = true;

        public event PropertyChangedEventHandler? PropertyChanged;

        public int SelectedPlayerId 
        { 
            get => selectedPlayerId;
            set
            {
                // The early return means writing back an unchanged value produces no notification
                // at all.
                if (selectedPlayerId == value)
                    return;
                // The field is written before the notification, so any handler that reads
                // SelectedPlayerId back sees the new value.
                selectedPlayerId = value;
                NotifyPropertyChanged();
            }
        }
        
        public int FilterTableSize 
        {
            get => filterTableSize;
            set
            {
                if (filterTableSize == value)
                    return;
                filterTableSize = value;
                NotifyPropertyChanged();
            }
        }
        
        public float? FilterEfStackMin 
        {
            get => filterEfStackMin;
            set
            {
                if (Nullable.Equals(filterEfStackMin, value))
                    return;
                filterEfStackMin = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stored independently of FilterEfStackMin; nothing here relates the two bounds to each
        /// other.
        /// </summary>
        public float? FilterEfStackMax 
        {
            get => filterEfStackMax;
            set
            {
                if (Nullable.Equals(filterEfStackMax, value))
                    return;
                filterEfStackMax = value;
                NotifyPropertyChanged();
            }
        }

        public string? FilterSelectedMatchup 
        {
            get => filterSelectedMatchup;
            set
            {
                // String == is an ordinal, case-sensitive comparison, so "any" replacing "ANY" is
                // reported as a change.
                if (filterSelectedMatchup == value)
                    return;
                filterSelectedMatchup = value;
                NotifyPropertyChanged();
            }
        }
       
        public DateTime? FilterStartDate 
        {
            get => filterStartDate;
            set
            {
                // The lifted DateTime == compares ticks only. Assigning the same instant with a
                // different DateTimeKind therefore counts as unchanged and raises nothing.
                if (filterStartDate == value)
                    return;
                filterStartDate = value;
                NotifyPropertyChanged();
            }
        }
        public DateTime? FilterEndDate 
        {
            get => filterEndDate;
            set
            {
                if (filterEndDate == value)
                    return;
                filterEndDate = value;
                NotifyPropertyChanged();
            }
        }
       
        public bool IsShowingVillainCards 
        {
            get => isShowingVillainCards;
            set
            {
                if (isShowingVillainCards == value)
                    return;
                isShowingVillainCards = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsUsingLocalSims 
        {
            get => isUsingLocalSims;
            set
            {
                if (isUsingLocalSims == value)
                    return;
                isUsingLocalSims = value;
                NotifyPropertyChanged();
            }
        }
        
        public bool IsUsingCloudSims 
        {
            get => isUsingCloudSims;
            set
            {
                if (isUsingCloudSims == value)
                    return;
                isUsingCloudSims = value;
                NotifyPropertyChanged();
            }
        }

        private bool isUsingSimSizesTurn = false;
        public bool IsUsingSimSizesTurn
        {
            get => isUsingSimSizesTurn;
            set
            {
                if (isUsingSimSizesTurn == value)
                    return;
                isUsingSimSizesTurn = value;
                NotifyPropertyChanged();
            }
        }

        private bool isUsingSimSizesRiver = false;
        public bool IsUsingSimSizesRiver
        {
            get => isUsingSimSizesRiver;
            set
            {
                if (isUsingSimSizesRiver == value)
                    return;
                isUsingSimSizesRiver = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// propertyName is filled from the calling member's name, so setters pass no string
        /// literal, and renaming a property changes the name listeners receive.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // The null-conditional call makes a raise with no subscribers a no-op. Handlers run
            // synchronously on the thread that ran the setter, before the setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
