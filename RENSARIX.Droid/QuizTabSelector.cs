/*
 * Three-tab selector for available, started and completed quizzes, built as a LinearLayout that
 * inflates its own layout. Both constructors run Init, which finds one button and one indicator
 * view per tab. The count properties render a two-line label with an enlarged number.
 * SelectedQuizzes marks one button selected and shows only that tab's indicator. Dispose releases
 * the six view references.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using RENSARIX.Common.Models;
using Eltalia.MvvmCross.Plugins.Localization;


namespace RENSARIX.Droid
{
    public class QuizTabSelector : LinearLayout
    {
        private Button btnAvailable;
        private Button btnStarted;
        private Button btnCompleted;
        private View selAvailable;
        private View selStarted;
        private View selCompleted;

        /// <summary>
        /// Counts start at zero, but the buttons get no text until each count property is assigned,
        /// because only the setters call SetText.
        /// </summary>
        private int _availableCount = 0;
        private int _startedCount = 0;
        private int _completeCount = 0;
        /// <summary>
        /// The default selection is stored without touching the views, so the indicators keep their
        /// layout visibility until SelectedQuizzes is assigned.
        /// </summary>
        private SelectedQuizzes _selectedQuizzes = SelectedQuizzes.Available;


        public int AvailableCount
        {
            get { return _availableCount; }
            // Each assignment rebuilds the label, even for an unchanged value, and reads and
            // upper-cases the localized title again.
            set
            {
                _availableCount = value;
                SetText(btnAvailable, _availableCount, Localization.GetString(StringKey.AppTabAvailableTitle).ToUpper());
            }
        }

        public int StartedCount
        {
            get { return _startedCount; }
            set
            {
                _startedCount = value;
                SetText(btnStarted, _startedCount, Localization.GetString(StringKey.AppTabStartedTitle).ToUpper());
            }
        }

        public int CompleteCount
        {
            get { return _completeCount; }
            set
            {
                _completeCount = value;
                SetText(btnCompleted, _completeCount, Localization.GetString(StringKey.AppTabCompletedTitle).ToUpper());
            }
        }

        public SelectedQuizzes SelectedQuizzes
        {
            get { return _selectedQuizzes; }
            // Needs the six views that Init found. In each branch exactly one button is Selected
            // and one indicator is Visible, while the other two are Gone. A value that matches no
            // branch is stored but changes no view.
            set
            {
                _selectedQuizzes = value;



                if (value == SelectedQuizzes.Available)
                {
                    btnAvailable.Selected = true;
                    btnStarted.Selected = false;
                    btnCompleted.Selected = false;

                    selAvailable.Visibility = ViewStates.Visible;
                    selCompleted.Visibility = ViewStates.Gone;
                    selStarted.Visibility = ViewStates.Gone;
                }
                else if (value == SelectedQuizzes.Started)
                {
                    btnAvailable.Selected = false;
                    btnStarted.Selected = true;
                    btnCompleted.Selected = false;

                    selAvailable.Visibility = ViewStates.Gone;
                    selCompleted.Visibility = ViewStates.Gone;
                    selStarted.Visibility = ViewStates.Visible;
                }
                else if (value == SelectedQuizzes.Completed)
                {
                    btnAvailable.Selected = false;
                    btnStarted.Selected = false;
                    btnCompleted.Selected = true;

                    selAvailable.Visibility = ViewStates.Gone;
                    selCompleted.Visibility = ViewStates.Visible;
                    selStarted.Visibility = ViewStates.Gone;
                }
            }
        }

        public QuizTabSelector(Context context, IAttributeSet atr)
            : base(context, atr)
        {
            this.Init();
        }

        /// <summary>
        /// Runs when the runtime wraps an existing Java view. It also calls Init, which inflates
        /// the layout and looks up the child views.
        /// </summary>
        public QuizTabSelector(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.Init();
        }

        /// <summary>
        /// Context must be an Activity, because the layout is inflated through its LayoutInflater
        /// and attached as children of this view before the lookups run.
        /// </summary>
        private void Init()
        {
            (Context as Activity).LayoutInflater.Inflate(Resource.Layout.QuizTabSelector, this);

            btnAvailable = FindViewById<Button>(Resource.Id.BtnAvailable);
            selAvailable = FindViewById<View>(Resource.Id.SelAvailable);

            btnStarted = FindViewById<Button>(Resource.Id.BtnStarted);
            selStarted = FindViewById<View>(Resource.Id.SelStarted);

            btnCompleted = FindViewById<Button>(Resource.Id.BtnCompleted);
            selCompleted = FindViewById<View>(Resource.Id.SelCompleted);
        }

        /// <summary>
        /// Count 5 and title AVAILABLE give "5", a newline, then "AVAILABLE". The whole text first
        /// gets 12 dip (the true flag means device-independent pixels). Then characters 0 to
        /// str.Length, here just one, are scaled by 1.83, so the number shows at about 22 dip above
        /// a 12 dip title.
        /// </summary>
        private void SetText(Button button, int count, string title)
        {
            var str = Convert.ToString(count);
            var stringOuput = str + "\n" + title;

            using (SpannableStringBuilder ssb = new SpannableStringBuilder(stringOuput))
            {
                using (var absoluteSizeSpanSmall = new AbsoluteSizeSpan(12, true))
                {
                    ssb.SetSpan(absoluteSizeSpanSmall, 0, stringOuput.Length, SpanTypes.ExclusiveExclusive);
                }
                using (var relativeSizeSpan = new RelativeSizeSpan(1.83f))
                {
                    ssb.SetSpan(relativeSizeSpan, 0, str.Length, SpanTypes.ExclusiveExclusive);
                }
                button.SetText(ssb, TextView.BufferType.Spannable);
            }
        }

        /// <summary>
        /// Only an explicit Dispose releases and clears the child view references. The
        /// null-conditional calls make a second call do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                btnAvailable?.Dispose();
                btnAvailable = null;

                btnStarted?.Dispose();
                btnStarted = null;

                btnCompleted?.Dispose();
                btnCompleted = null;

                selAvailable?.Dispose();
                selAvailable = null;

                selStarted?.Dispose();
                selStarted = null;

                selCompleted?.Dispose();
                selCompleted = null;
             }

            base.Dispose(disposing);
        }
    }
}
