/*
 * Keeps Android widget and MvvmCross binding members through the Xamarin linker. Each Include
 * method subscribes to an event or reads and writes a property that data binding otherwise reaches
 * only by reflection. The linker then sees a static reference and keeps the member. No shown code
 * calls these methods, so only the references matter. The handler bodies' effects, such as
 * toggling a checkbox, play no part.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

using MvvmCross.Platform.IoC;
using MvvmCross.Binding.Droid.Target;

using Android.App;
using Android.Widget;
using Android.Text;
using Android.Views;

public class LinkerPleaseInclude
{
    public void Include(Button button)
    {
        button.Click += (s, e) => button.Text = button.Text + "";
    }

    public void Include(CheckBox checkBox)
    {
        checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
    }

    public void Include(Switch @switch)
    {
        @switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
    }

    /// <summary>
    /// Assigning Background to itself references both its getter and its setter.
    /// </summary>
    public void Include(View view)
    {
        view.Click += (s, e) => view.ContentDescription = view.ContentDescription + "";
        view.Background = view.Background;
    }

    public void Include(TextView text)
    {
        text.TextChanged += (sender, args) => text.Text = text.Text + "";
        text.Hint = text.Hint + "";
    }

    public void Include(CheckedTextView text)
    {
        text.TextChanged += (sender, args) => text.Text = text.Text + "";
        text.Hint = text.Hint + "";
    }

    public void Include(CompoundButton cb)
    {
        cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
    }

    public void Include(SeekBar sb)
    {
        sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
    }

    public void Include(Activity act)
    {
        act.Title = act.Title + "";
    }

    public void Include(INotifyCollectionChanged changed)
    {
        // The formatted string is discarded; the lambda only reads every
        // NotifyCollectionChangedEventArgs property so each one is referenced.
        changed.CollectionChanged += (s, e) => string.Format("{0}{1}{2}{3}{4}",
                                                         e.Action,
                                                         e.NewItems,
                                                         e.NewStartingIndex,
                                                         e.OldItems,
                                                         e.OldStartingIndex);
    }

    public void Include(ICommand command)
    {
        // References CanExecuteChanged, CanExecute and Execute on ICommand in one place.
        command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
    }

    public void Include(MvxPropertyInjector injector)
    {
        // Overwriting the parameter keeps the MvxPropertyInjector constructor referenced.
        injector = new MvxPropertyInjector();
    }

    public void Include(INotifyPropertyChanged changed)
    {
        changed.PropertyChanged += (sender, e) => { var test = e.PropertyName; };
    }
}
