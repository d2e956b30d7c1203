/*
 * Button subclass that carries display data as styled properties: title, author, description, a
 * favorite flag and a cover bitmap. Templates, styles and bindings can all read and set these. A
 * separate favorite command and its parameter sit beside the inherited Command. That command is a
 * direct property backed by a private field, while every other value is stored by the property
 * system.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Metadata;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Belrirel.Ui.Core.AvaloniaControls
{
	public class LibraryButton : Button
	{
		/// <summary>
		/// Registered with no default, so Title stays null until set. Author, Description and Cover
		/// follow the same pattern.
		/// </summary>
		public static readonly StyledProperty<string?> TitleProperty =
		 AvaloniaProperty.Register<LibraryButton, string?>(nameof(Title));

		public string? Title
		{
			get { return GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public static readonly StyledProperty<string?> AuthorProperty =
		AvaloniaProperty.Register<LibraryButton, string?>(nameof(Author));

		public string? Author
		{
			get { return GetValue(AuthorProperty); }
			set { SetValue(AuthorProperty, value); }
		}

		public static readonly StyledProperty<string?> DescriptionProperty =
			AvaloniaProperty.Register<LibraryButton, string?>(nameof(Description));

		public string? Description
		{
			get { return GetValue(DescriptionProperty); }
			set { SetValue(DescriptionProperty, value); }
		}

		/// <summary>
		/// With no explicit default, IsFavorite starts as false.
		/// </summary>
		public static readonly StyledProperty<bool> IsFavoriteProperty =
			AvaloniaProperty.Register<LibraryButton, bool>(nameof(IsFavorite));

		public bool IsFavorite
		{
			get { return GetValue(IsFavoriteProperty); }
			set { SetValue(IsFavoriteProperty, value); }
		}

		public static readonly StyledProperty<Bitmap?> CoverProperty =
			AvaloniaProperty.Register<LibraryButton, Bitmap?>(nameof(Cover));

		public Bitmap? Cover
		{
			get { return GetValue(CoverProperty); }
			set { SetValue(CoverProperty, value); }
		}

		/// <summary>
		/// Backing field for the direct property below. Because it is direct, styles cannot set it;
		/// only code and bindings can.
		/// </summary>
		private ICommand? _favClickedCommand;

		/// <summary>
		/// enableDataValidation lets binding validation errors be reported against this property.
		/// </summary>
		public static readonly DirectProperty<LibraryButton, ICommand?> FavClickedCommandProperty =
			AvaloniaProperty.RegisterDirect<LibraryButton, ICommand?>(
			nameof(FavClickedCommand),
			ctrl => ctrl.FavClickedCommand,
			(ctrl, cmd) => ctrl.FavClickedCommand = cmd,
			enableDataValidation: true);

		public ICommand? FavClickedCommand
		{
			get => _favClickedCommand;
			// SetAndRaise writes the field and raises the property change only when the value
			// actually differs.
			set => SetAndRaise(FavClickedCommandProperty, ref _favClickedCommand, value);
		}

		public static readonly StyledProperty<object?> FavClickedCommandParameterProperty =
		AvaloniaProperty.Register<LibraryButton, object?>(nameof(FavClickedCommandParameter));

		public object? FavClickedCommandParameter
		{
			get { return GetValue(FavClickedCommandParameterProperty); }
			set { SetValue(FavClickedCommandParameterProperty, value); }
		}
	}
}
