/*
 * Plain data holder that pairs a gradient brush with a hand category's name, integer type, combo
 * count and share of the range.
 */
using Avalonia.Media;
using System;

namespace Belrirel.Ui.Core.AvaloniaControls
{
	public class HandCategoryDisplayModel
	{
		public LinearGradientBrush LinearGradientBrush { get; set; }
		public int HandValueType { get; set; }
		public string CategoryName { get; set; }
		public float Combos { get; set; }
		public float PercentOfRange { get; set; }
	}
}
