using Avalonia.Media;
using System;

namespace Belrirel.Ui.Core.AvaloniaControls
{
	/// <summary>
	/// Plain data holder with no change notification, so values set after binding are not shown.
	/// </summary>
	public class HandCategoryDisplayModel
	{
		public LinearGradientBrush LinearGradientBrush { get; set; }
		public Int32 HandValueType { get; set; }
		public String CategoryName { get; set; }
		public Single Combos { get; set; }
		public Single PercentOfRange { get; set; }
	}
}
