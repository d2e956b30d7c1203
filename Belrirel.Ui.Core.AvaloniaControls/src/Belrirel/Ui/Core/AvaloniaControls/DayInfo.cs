/*
 * Holds one calendar day's bindable state, either a real date with completion and selection flags
 * or an empty placeholder.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace Belrirel.Ui.Core.AvaloniaControls
{
	public partial class DayInfo : ObservableObject
	{
		[ObservableProperty] private DateOnly _date;
		[ObservableProperty] private bool _isCompleted;
		[ObservableProperty] private bool _isSelectable;
		[ObservableProperty] private bool _isSelected;
		[ObservableProperty] private bool _isEmpty;


		/// <summary>
		/// Sets the backing fields directly, so no change notifications fire during construction.
		/// </summary>
		public DayInfo(DateOnly date, bool isCompleted, bool isSelectable, bool isSelected = false)
		{
			_date = date;
			_isCompleted = isCompleted;
			_isSelectable = isSelectable;
			_isSelected = isSelected;
			_isEmpty = false;
		}

		/// <summary>
		/// Date keeps its default of 0001-01-01, so DayOfMonth reads "1" for a placeholder.
		/// </summary>
		public DayInfo()
		{
			_isEmpty = true;
		}

		public string DayOfMonth => Date.Day.ToString();

	}
}
