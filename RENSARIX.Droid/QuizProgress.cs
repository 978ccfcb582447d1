/*
 * Draws a horizontal step indicator: a line with one dot per page, coloured to show finished
 * pages, the current page and the pages still ahead. Every constructor calls Init, which builds
 * five paints from two colour resources. Setting NumberOfPages or CurrentPage stores the value and
 * calls Invalidate. OnDraw then works out the spacing again from the view's current Width and
 * Height on every pass. Dispose releases the paints.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Widget;

namespace RENSARIX.Droid
{
    public class QuizProgress: LinearLayout
    {
        /// <summary>
        /// Sizes are given in dp and passed through Extensions.DpToPx once, when the view is built.
        /// padding is kept free on each side when working out the usable line width.
        /// </summary>
        private readonly float padding = Extensions.DpToPx(8f);
        private readonly float DotRadius = Extensions.DpToPx(6f);
        private readonly float LineWidth = Extensions.DpToPx(2f);
        private readonly float DotWidth = Extensions.DpToPx(3f);

        Paint paintLineUncomplete;
        Paint paintLineComplete;
        Paint paintDotUncomplete;
        Paint paintDotComplete;
        Paint paintDotCurrent;
        Color colorUncomplete;
        Color colorComplete;

        int _numberOfPages;
        public int NumberOfPages
        {
            get { return _numberOfPages; }
            set {
                _numberOfPages = value;
                Invalidate();
            }
        }

        int _currentPage;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                Invalidate();
            }
        }

        public QuizProgress(Context context) : base(context)
        {
            Init();
        }

        public QuizProgress(Context context, IAttributeSet atr) : base(context, atr)
        {
            Init();
        }

        public QuizProgress(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public QuizProgress(Context context, IAttributeSet atr, int defStyle) : base(context, atr, defStyle)
        {
            Init();
        }

        /// <summary>
        /// Both colours come from resources through ContextCompat, so the view needs a Context that
        /// can resolve them.
        /// </summary>
        private void Init()
        {
            colorUncomplete = new Color(ContextCompat.GetColor(Context, Resource.Color.quiz_progress_light));
            colorComplete = new Color(ContextCompat.GetColor(Context, Resource.Color.quiz_progress_primary));

            paintLineUncomplete = new Paint(PaintFlags.AntiAlias);
            paintLineUncomplete.SetStyle(Paint.Style.Stroke);
            paintLineUncomplete.Color = colorUncomplete;
            paintLineUncomplete.StrokeWidth = LineWidth;

            paintLineComplete = new Paint(PaintFlags.AntiAlias);
            paintLineComplete.SetStyle(Paint.Style.Stroke);
            paintLineComplete.Color = colorComplete;
            paintLineComplete.StrokeWidth = LineWidth;

            paintDotUncomplete = new Paint(PaintFlags.AntiAlias);
            paintDotUncomplete.SetStyle(Paint.Style.Fill);
            paintDotUncomplete.Color = colorUncomplete;

            paintDotComplete = new Paint(PaintFlags.AntiAlias);
            paintDotComplete.SetStyle(Paint.Style.Fill);
            paintDotComplete.Color = colorComplete;

            // The current page's ring uses the complete colour but is a stroke, so it draws as an
            // outline over a filled dot.
            paintDotCurrent = new Paint(PaintFlags.AntiAlias);
            paintDotCurrent.SetStyle(Paint.Style.Stroke);
            paintDotCurrent.Color = colorComplete;
            paintDotCurrent.StrokeWidth = DotWidth;

            // A LinearLayout skips OnDraw by default as a view group, so without this call nothing
            // below would be drawn.
            SetWillNotDraw(false);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var lineWidth = Width - (2 * padding);
            // The step is capped at one eighth of the usable width, so a few pages stay grouped
            // near the centre instead of spreading edge to edge. Example: Width 400 and padding 8
            // give lineWidth 384. With 4 pages the step is min(128, 48) = 48. With one page or
            // none the step is 0.
            var pageStep = NumberOfPages > 1 ? System.Math.Min(lineWidth / (NumberOfPages - 1), lineWidth / 8) : 0f;
            var trueWidth = pageStep * (NumberOfPages - 1);
            var complete = pageStep * CurrentPage;
            // The row is centred in the full Width, not the padded width. In the example,
            // trueWidth is 3 * 48 = 144, so start = (400 - 144) / 2 = 128.
            var start = (Width - trueWidth) / 2;
            var top = Height / 2f;

            // The whole line is drawn in the unfinished colour first, then the finished segment is
            // painted over it up to the current dot.
            canvas.DrawLine(start, top, start + trueWidth, top, paintLineUncomplete);
            canvas.DrawLine(start, top, start + complete, top, paintLineComplete);

            for (int a = 0; a < NumberOfPages; a++)
            {
                var pos = start + (a * pageStep);

                // Dots before CurrentPage are filled with the complete colour. The current dot
                // gets a light fill plus a ring in the complete colour. Later dots get only the
                // light fill.
                if (a < CurrentPage)
                {
                    canvas.DrawCircle(pos, top, DotRadius, paintDotComplete);
                }
                else if (CurrentPage == a)
                {
                    canvas.DrawCircle(pos, top, DotRadius, paintDotUncomplete);
                    canvas.DrawCircle(pos, top, DotRadius, paintDotCurrent);
                }
                else
                {
                    canvas.DrawCircle(pos, top, DotRadius, paintDotUncomplete);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Paints are released only on an explicit dispose. Each field is set to null so a
            // later draw cannot use a disposed paint.
            if(disposing)
            {
                paintLineUncomplete?.Dispose();
                paintLineUncomplete = null;

                paintLineComplete?.Dispose();
                paintLineComplete = null;

                paintDotUncomplete?.Dispose();
                paintDotUncomplete = null;

                paintDotComplete?.Dispose();
                paintDotComplete = null;

                paintDotCurrent?.Dispose();
                paintDotCurrent = null;
            }
            base.Dispose(disposing);
        }
    }
}
