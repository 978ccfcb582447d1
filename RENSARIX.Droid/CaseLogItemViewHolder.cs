/*
 * Extends the table view holder so that a cell's checkbox, text input and date view can each raise
 * a command for the bound row. Assigning a non-null command hooks the matching widget event, and a
 * flag per widget keeps that hook to one per holder. If the inflated cell lacks the widget, the
 * flag stays false, so a later assignment tries again. Each handler runs the current command value
 * through ExecuteCommandOnItem.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Tables.Droid;

namespace RENSARIX.Droid
{
	public class CaseLogItemViewHolder : RecyclerViewHolder
	{
        private ICommand _check;
        private ICommand _inputChanged;
        private ICommand _dateClick;

        /// <summary>
        /// Flags recording that an event is already hooked. Holders are reused, so the setters can
        /// run again on the same holder.
        /// </summary>
        bool _checkOverloaded;
        bool _inputChangedOverloaded;
        bool _dateClickOverloaded;

        public CaseLogItemViewHolder (View itemView, IMvxAndroidBindingContext context) : 
		base (itemView, context)
		{

		}

        public ICommand Check
        {
            get { return _check; }
            set
            {
                _check = value;
                if (_check != null)
                {
                    EnsureCheckOverloaded();
                }
            }
        }

        void EnsureCheckOverloaded()
        {
            var checkBox = ItemView.FindViewById<CheckBox>(Resource.Id.cb_selected);

            if (_checkOverloaded || checkBox == null)
            {
                return;
            }

            _checkOverloaded = true;

            // Removing the handler first guards against a double subscription, on top of the flag
            // check.
            checkBox.CheckedChange -= HandleCheckChange;
            checkBox.CheckedChange += HandleCheckChange;            
        }

        void HandleCheckChange(object sender, CompoundButton.CheckedChangeEventArgs args)
        {
            var checkBox = sender as CheckBox;
            var dataContext = DataContext as RENSARIX.Core.ViewModels.ActionTableRow<RENSARIX.Common.Models.CaseLogAction>;
            if (dataContext != null)
            {
                // The new checked state is written onto the bound ActionTableRow before the
                // command runs, so the command reads the updated row; other data contexts skip
                // this write.
                dataContext.Checked = checkBox.Checked;
            }
            ExecuteCommandOnItem(Check);

        }

        public ICommand InputChanged
        {
            get { return _inputChanged; }
            set
            {
                _inputChanged = value;
                if (_inputChanged != null)
                {
                    EnsureInputChangedOverloaded();
                }
            }
        }

        void EnsureInputChangedOverloaded()
        {
            var editText = ItemView.FindViewById<EditText>(Resource.Id.et_input_value);
            if (_inputChangedOverloaded || editText == null)
            {
                return;
            }
            _inputChangedOverloaded = true;

            editText.TextChanged -= HandleInputChange;
            editText.TextChanged += HandleInputChange;
        }

        /// <summary>
        /// Fires on every text change, including each keystroke.
        /// </summary>
        void HandleInputChange(object sender, TextChangedEventArgs args)
        {
            ExecuteCommandOnItem(InputChanged);
        }

        public ICommand DateClick
        {
            get { return _dateClick; }
            set
            {
                _dateClick = value;
                if (_dateClick != null)
                {
                    EnsureDateClickOverloaded();
                }
            }
        }

        void EnsureDateClickOverloaded()
        {
            var dateView = ItemView.FindViewById(Resource.Id.dateView);

            if (dateView == null || _dateClickOverloaded)
            {
                return;
            }
            _dateClickOverloaded = true;


            // The lambda cannot be unsubscribed later, so the flag is the only guard against
            // attaching it twice.
            dateView.Click += (object sender, EventArgs args) =>
            {
                ExecuteCommandOnItem(DateClick);
            };
        }
    }
}
