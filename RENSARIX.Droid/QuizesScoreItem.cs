/*
 * Shows a completed-quiz count with a label inside a circular gauge arc. Init inflates the child
 * layout, finds the count text view and builds two round-capped stroke paints. Setting
 * CompletedCount rebuilds the styled count text, and setting QuizzesProgress triggers a redraw.
 * OnDraw draws the full background arc and then an active arc scaled by the progress value.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;

namespace RENSARIX.Droid
{
    public class QuizesScoreItem : LinearLayout
    {
        TextView tvCount;

        Paint paintStatic;
        Paint paintActive;
        Color colorStatic;
        Color colorActive;
        /// <summary>
        /// Angles are in degrees, measured clockwise from the right. The arc runs from 120 to 420
        /// (that is, 60), leaving a 60° gap centred at the bottom of the view.
        /// </summary>
        private const float ChartStart = 120;
        private const float ChartSweep = 300;
        private readonly int ChartWidth = Extensions.DpToPx(8);

        int completedCount;
        public int CompletedCount
        {
            get { return completedCount; }
            set
            {
                completedCount = value;
                SetText(value);
            }
        }

        float quizzesProgress;
        public float QuizzesProgress
        {
            get { return quizzesProgress; }
            set
            {
                quizzesProgress = value;
                Invalidate();
            }
        }

        public QuizesScoreItem(Context context) : base(context) 
        {
            Init();
        }

        public QuizesScoreItem(Context context, IAttributeSet atr) : base(context, atr)
        {
            Init();
        }

        public QuizesScoreItem(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public QuizesScoreItem(Context context, IAttributeSet atr, int defStyle) : base(context, atr, defStyle)
        {
            Init();
        }

        void Init()
        {
            // The cast expects the view to live in an Activity. Inflation is skipped when children
            // already exist, so they are not added twice.
            var inflater = (Context as Android.App.Activity).LayoutInflater;
            if (ChildCount == 0)
                inflater.Inflate(Resource.Layout.QuizesScoreItem, this);

            tvCount = FindViewById<TextView>(Resource.Id.tv_count);

            colorStatic = new Color(Android.Support.V4.Content.ContextCompat.GetColor(Context, Resource.Color.primary_lightest));
            colorActive = new Color(Android.Support.V4.Content.ContextCompat.GetColor(Context, Resource.Color.primary));

            paintStatic = new Paint(PaintFlags.AntiAlias);
            paintStatic.SetStyle(Paint.Style.Stroke);
            paintStatic.Color = colorStatic;
            paintStatic.StrokeCap = Paint.Cap.Round;
            paintStatic.StrokeWidth = ChartWidth;

            paintActive = new Paint(PaintFlags.AntiAlias);
            paintActive.SetStyle(Paint.Style.Stroke);
            paintActive.Color = colorActive;
            paintActive.StrokeCap = Paint.Cap.Round;
            paintActive.StrokeWidth = ChartWidth;

            // Needed so the LinearLayout runs OnDraw and the arcs appear.
            SetWillNotDraw(false);
        }

        void SetText(int count)
        {
            var completed = Eltalia.MvvmCross.Plugins.Localization.Localization.GetString(Eltalia.MvvmCross.Plugins.Localization.StringKey.QuizzesProgressCompleted).ToUpper();

            var sCount = Convert.ToString(count);
            // The number goes on the first line and the upper-cased label on the second.
            var result = sCount + "\n" + completed;

            using (var sb = new SpannableStringBuilder(result))
            {
                // The whole text is set to 12 dip, since true makes the size device-independent.
                // The number's characters are then scaled by 3, to 36 dip. Example: count 7 gives
                // "7\nCOMPLETED…", and only index 0 is enlarged.
                using (var first = new AbsoluteSizeSpan(12, true))
                {
                    sb.SetSpan(first, 0, result.Length, SpanTypes.ExclusiveExclusive);
                }

                using (var second = new RelativeSizeSpan(3))
                {
                    sb.SetSpan(second, 0, sCount.Length, SpanTypes.ExclusiveExclusive);
                }

                tvCount.SetText(sb, TextView.BufferType.Spannable);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // The oval is inset by half the stroke width so the thick round-capped stroke is not
            // clipped at the view's edges. For example, a 24 px stroke gives a 12 px inset.
            var offset = (int)(ChartWidth / 2f);
            var oval = new RectF(offset, offset, canvas.Width - offset, canvas.Height - offset);
            canvas.DrawArc(oval, ChartStart, ChartSweep, false, paintStatic);

            // QuizzesProgress is used as a fraction of the 300° sweep: 0.5 draws 150°, and 0 draws
            // nothing visible over the background arc.
            var activeSweep = quizzesProgress * ChartSweep;
            canvas.DrawArc(oval, ChartStart, activeSweep, false, paintActive);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only on an explicit dispose does the view release the text view wrapper and both
                // paints and null the fields.
                tvCount?.Dispose();
                tvCount = null;

                paintStatic?.Dispose();
                paintStatic = null;

                paintActive?.Dispose();
                paintActive = null;
            }
            base.Dispose(disposing);
        }
    }
}
