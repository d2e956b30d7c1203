/*
 * Templated control exposing a single nullable styled property, Text, which has no default and is
 * set through XAML, styles or bindings.
 */
using System;
using Avalonia;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Metadata;

namespace Belrirel.Ui.Core.AvaloniaControls
{
	public class LoadingAnimation : TemplatedControl
	{
		public static readonly StyledProperty<string?> TextProperty =
							AvaloniaProperty.Register<LoadingAnimation, string?>(nameof(Text));

		public string? Text
		{
			get { return GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
	}
}
