using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Belrirel.Ui.Core.AvaloniaControls
{
	public partial class PreflopHandSelector : UserControl, IDisposable
	{
		/// <summary>
		/// Only handlers stored here are removed on detach or Dispose.
		/// </summary>
		private readonly List<IDisposable> _subscriptions = [];
		/// <summary>
		/// Re-entrancy guard: slider and collection updates each trigger the other, so while one
		/// side is pushing values, the other side's handlers return early.
		/// </summary>
		private bool _updatingFromSlider;
		/// <summary>
		/// The control can attach to the logical tree more than once, and the defaults must be
		/// applied only the first time.
		/// </summary>
		private bool _initialBindingComplete = false;

		// Use a non-nullable collection but initialize it
		public static readonly StyledProperty<ObservableCollection<string>> SelectedHandsProperty =
			AvaloniaProperty.Register<PreflopHandSelector, ObservableCollection<string>>(
				nameof(SelectedHands),
				defaultValue: [],
				defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

		/// <summary>
		/// Upper slider handle. The XAML slider runs from 0 to 169.
		/// </summary>
		public static readonly StyledProperty<int> SliderValueProperty =
			AvaloniaProperty.Register<PreflopHandSelector, int>(
				nameof(SliderValue), 0, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

		/// <summary>
		/// Lower slider handle. The selected band runs from this value up to SliderValue.
		/// </summary>
		public static readonly StyledProperty<int> RemoveSliderValueProperty =
			AvaloniaProperty.Register<PreflopHandSelector, int>(
				nameof(RemoveSliderValue), 0, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

		/// <summary>
		/// "100%" matches the default full band of 0 to 169.
		/// </summary>
		public static readonly StyledProperty<string?> SelectedRangeTextProperty =
			AvaloniaProperty.Register<PreflopHandSelector, string?>(
				nameof(SelectedRangeText), "100%", defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

		// Property accessors
		public ObservableCollection<string> SelectedHands
		{
			get => GetValue(SelectedHandsProperty);
			set => SetValue(SelectedHandsProperty, value);
		}

		public int SliderValue
		{
			get => GetValue(SliderValueProperty);
			set => SetValue(SliderValueProperty, value);
		}

		public int RemoveSliderValue
		{
			get => GetValue(RemoveSliderValueProperty);
			set => SetValue(RemoveSliderValueProperty, value);
		}

		public string? SelectedRangeText
		{
			get => GetValue(SelectedRangeTextProperty);
			private set => SetValue(SelectedRangeTextProperty, value);
		}

		static PreflopHandSelector()
		{
			// Registered once for the type; each handler acts on the selector whose property
			// changed, in or out of the logical tree.
			SliderValueProperty.Changed.AddClassHandler<PreflopHandSelector>((selector, e) => selector.HandleSliderValueChanged(selector, e));
			RemoveSliderValueProperty.Changed.AddClassHandler<PreflopHandSelector>((selector, e) => selector.HandleRemoveSliderChanged(selector, e));
			// Moves the collection handler from the old collection to the new one, so only the
			// current collection drives the sliders.
			SelectedHandsProperty.Changed.AddClassHandler<PreflopHandSelector>((selector, e) => {
				if (e.NewValue is ObservableCollection<string> newCollection)
				{
					newCollection.CollectionChanged += selector.HandleSelectedHandsChanged;
				}
				if (e.OldValue is ObservableCollection<string> oldCollection)
				{
					oldCollection.CollectionChanged -= selector.HandleSelectedHandsChanged;
				}
			});
		}

		public PreflopHandSelector()
		{
			InitializeComponent();

			// Defer actual binding until the control is fully loaded
			this.AttachedToLogicalTree += HandleInitialBinding;

			// Subscribe to initial collection: each selector gets its own, not the property's
			// shared default, and the class handler subscribes to it.
			SetCurrentValue(SelectedHandsProperty, new ObservableCollection<string>());
		}

		private void HandleInitialBinding(object? sender, LogicalTreeAttachmentEventArgs args)
		{
			// Only execute once
			if (_initialBindingComplete) return;
			_initialBindingComplete = true;

			// Set default values if none were provided through binding
			if (SelectedHands.Count == 0 && SliderValue == 0)
			{
				// Nothing was bound, so the whole grid is selected: the slider maximum, one step per
				// starting hand.
				SliderValue = Poker.PokerHelper.TWO_CARD_COMBO_GROUP_COUNT;
				RemoveSliderValue = 0;

				// Now that the visual tree is loaded, set the initial range
				UpdateFromSliders();
			}
		}

		private void HandleSelectedHandsChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			if (_updatingFromSlider) return;

			// The sliders follow the band the grid reports, not the raw collection contents.
			var (fromIndex, toIndex) = HandSelector.GetHandRangeIndices();

			// Synchronize sliders with collection changes
			_updatingFromSlider = true;
			try
			{
				// The guard is set, so these two assignments do not call UpdateFromSliders back
				// into the grid.
				RemoveSliderValue = fromIndex;
				SliderValue = toIndex;
				UpdateRangeText();
			}
			finally
			{
				_updatingFromSlider = false;
			}
		}

		private void HandleRemoveSliderChanged(PreflopHandSelector sender, AvaloniaPropertyChangedEventArgs e)
		{
			if (e.NewValue is int && !_updatingFromSlider)
			{
				UpdateFromSliders();
			}
		}

		private void HandleSliderValueChanged(PreflopHandSelector sender, AvaloniaPropertyChangedEventArgs e)
		{
			if (e.NewValue is int && !_updatingFromSlider)
			{
				UpdateFromSliders();
			}
		}

		private void UpdateFromSliders()
		{
			_updatingFromSlider = true;
			try
			{
				// Arguments go lower first, then upper, matching the RemoveSliderValue and
				// SliderValue handles.
				HandSelector.SetHandRange(RemoveSliderValue, SliderValue);
				UpdateRangeText();
			}
			finally
			{
				_updatingFromSlider = false;
			}
		}

		private void UpdateRangeText()
		{

			SelectedRangeText = HandSelector.GetRangeText();
		}

		protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
		{
			base.OnDetachedFromLogicalTree(e);
			this.AttachedToLogicalTree -= HandleInitialBinding;

			foreach (var subscription in _subscriptions)
			{
				subscription.Dispose();
			}
			_subscriptions.Clear();
		}

		/// <summary>
		/// Only the collection held at this moment is unhooked.
		/// </summary>
		public void Dispose()
		{
			foreach (var subscription in _subscriptions)
			{
				subscription.Dispose();
			}
			_subscriptions.Clear();

			// Explicitly unsubscribe event handlers
			SelectedHands.CollectionChanged -= HandleSelectedHandsChanged;
			this.AttachedToLogicalTree -= HandleInitialBinding;
		}
	}
}
