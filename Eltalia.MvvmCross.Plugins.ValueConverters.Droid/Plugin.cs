/*
 * Registers three Android visibility value converters with the MvvmCross converter registry, each
 * under its own static Name key. Two map a bool to a ViewStates value and one maps a string by
 * whether it is empty; hidden views become Gone rather than Invisible.
 */
using System.Globalization;
using Android.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugins.ValueConverters.Droid
{
	public class Plugin
		: IMvxPlugin
	{
		#region Implementation of IMvxPlugin

		public void Load()
		{
			// Registration waits until the value converter registry has been registered.
			Mvx.CallbackWhenRegistered<IMvxValueConverterRegistry>(registry =>
			{
				// AddOrOverwrite replaces any converter already registered under the same name.
				registry.AddOrOverwrite(InverseVisibilityValueConverter.Name, new InverseVisibilityValueConverter());
				registry.AddOrOverwrite(StringToVisibilityValueConverter.Name, new StringToVisibilityValueConverter());
				registry.AddOrOverwrite(VisibilityValueConverter.Name, new VisibilityValueConverter());
			});
		}

		#endregion
	}

	public class InverseVisibilityValueConverter
		: MvxValueConverter<bool, ViewStates>
	{
		public static string Name { get => "InverseVisibility"; }

		protected override ViewStates Convert(bool value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// The reverse of VisibilityValueConverter: true gives Gone and false gives Visible.
			return value
				? ViewStates.Gone
				: ViewStates.Visible;
		}
	}

	public class StringToVisibilityValueConverter
		: MvxValueConverter<string, ViewStates>
	{
		public static string Name { get => "StringToVisibility"; }

		protected override ViewStates Convert(string value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// Null and "" both give Gone, but whitespace such as " " gives Visible.
			return !string.IsNullOrEmpty(value)
				? ViewStates.Visible
				: ViewStates.Gone;
		}
	}

	public class VisibilityValueConverter
		: MvxValueConverter<bool, ViewStates>
	{
		public static string Name { get => "Visibility"; }

		protected override ViewStates Convert(bool value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return value ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
