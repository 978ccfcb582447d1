/*
 * Draws a ring gauge whose coloured arc grows from zero to the user's score after a short delay.
 * Setting QuizzesProgress, or receiving a RedrawUserScoreMessage while idle, resets the arc and
 * starts a 1250 ms one-shot timer. The timer then starts a 1.5-second ValueAnimator on the UI
 * thread. Each animator tick stores the value in animationProgress and invalidates the view.
 * OnDraw paints a grey 300° track and an arc over it, with a sweep gradient, scaled by that value.
 */
using System;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Animation;
using Android.Widget;

using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;

using RENSARIX.Core.ViewModels;

namespace RENSARIX.Droid
{
	public class UserScoreItem : LinearLayout
	{
		/// <summary>
		/// Angles are in degrees, clockwise from the 3 o'clock direction. Starting at 120° and
		/// sweeping 300° leaves a 60° gap centred at the bottom.
		/// </summary>
		const float ChartStart = 120;
		const float ChartSweep = 300;

		/// <summary>
		/// The stroke width is 12 dp when the first UserScore attribute is true and 8 dp otherwise;
		/// it stays 0 in the two constructors that read no attributes.
		/// </summary>
		readonly int ChartWidth;

		MvxSubscriptionToken redrawToken;

		Timer startTimer;
		/// <summary>
		/// This value is on a 0–100 scale while animating; OnDraw multiplies it by 0.01 ×
		/// ChartSweep.
		/// </summary>
		float animationProgress;
		float quizzesProgress;
		ValueAnimator animator;

		TextView tvCount;

		Paint paintStatic;
		Paint paintActive;
		Color colorStatic;

		#region Public Properties
		/// <summary>
		/// The getter returns the stored value, which is the assigned value times 100.
		/// </summary>
		public float QuizzesProgress
		{
			get
			{
				return quizzesProgress;
			}
			set
			{
				var previuosValue = quizzesProgress;
				// Example: assigning 0.5 stores 50. StartAnimation then animates 0 to 5000, the
				// ticks give animationProgress up to 50, and OnDraw sweeps 50 × 300 × 0.01 = 150°.
				quizzesProgress = value * 100f;

				if (previuosValue != quizzesProgress || animator == null)
				{
					// need delay
					StartAnimationDelayed();
				}
			}
		}
		#endregion

		#region Lifecycle
		public UserScoreItem(Context context) 
		: 	base(context)
		{
			Init();
		}

		public UserScoreItem(Context context, IAttributeSet atr)
			: base(context, atr)
		{
			using (var attrs = context.Theme.ObtainStyledAttributes(atr, RENSARIX.Droid.Resource.Styleable.UserScore, 0, 0))
			{
				bool isLarge = attrs.GetBoolean(0, false);
				ChartWidth = (isLarge) ? Extensions.DpToPx(12) : Extensions.DpToPx(8);
			}

			Init();
		}

		public UserScoreItem(IntPtr javaReference, JniHandleOwnership transfer)
		: 	base(javaReference, transfer)
		{
			Init();
		}

		public UserScoreItem(Context context, IAttributeSet atr, int defStyle)
		: 	base(context, atr, defStyle)
		{
			using (var attrs = context.Theme.ObtainStyledAttributes(atr, RENSARIX.Droid.Resource.Styleable.UserScore, defStyle, 0))
			{
				bool isLarge = attrs.GetBoolean(0, false);
				ChartWidth = (isLarge) ? Extensions.DpToPx(12) : Extensions.DpToPx(8);
			}

			Init();
		}

		void Init()
		{
			// Runs once per start (AutoReset is false), so each reset gives one delayed animation.
			startTimer = new Timer(1250);
			startTimer.AutoReset = false;
			startTimer.Elapsed += StartTimerElapsed;

			if (ChildCount == 0)
				(Context as Activity).LayoutInflater.Inflate(RENSARIX.Droid.Resource.Layout.UserScore, this);
			tvCount = FindViewById<TextView>(RENSARIX.Droid.Resource.Id.tvProgressCount);

			colorStatic = new Color(ContextCompat.GetColor(Context, RENSARIX.Droid.Resource.Color.text_hint));

			paintStatic = new Paint(PaintFlags.AntiAlias);
			paintStatic.SetStyle(Paint.Style.Stroke);
			paintStatic.Color = colorStatic;
			paintStatic.StrokeCap = Paint.Cap.Round;
			paintStatic.StrokeWidth = ChartWidth;

			paintActive = new Paint(PaintFlags.AntiAlias);
			paintActive.SetStyle(Paint.Style.Stroke);
			paintActive.StrokeCap = Paint.Cap.Round;
			paintActive.StrokeWidth = ChartWidth;

			SetWillNotDraw(false);

			var messenger = Mvx.Resolve<IMvxMessenger>();
			// The subscription uses a weak reference, and the token is kept so Dispose can
			// unsubscribe it.
			redrawToken = messenger.SubscribeOnMainThread<RedrawUserScoreMessage>(OnRedrawUserScore, MvxReference.Weak, "REDRAW_SCORE");
		}

		void StartTimerElapsed(object sender, ElapsedEventArgs e)
		{
			(Context as Activity).RunOnUiThread(() =>
			{
				StartAnimation();
			});
		}

		void OnRedrawUserScore(RedrawUserScoreMessage message)
		{
			// A redraw request is ignored while an animation is running, so it does not restart
			// midway.
			if (animator == null)
			{
				StartAnimationDelayed();
			}
		}

		void StartAnimationDelayed()
		{
	        // Cancelling the animator and stopping the timer before resetting makes repeated calls
	        // restart the delay instead of stacking animations.
	        if (animator != null)
		        animator.Cancel();

	        startTimer.Stop();
	        animationProgress = 0;
	        Invalidate();

			startTimer.Start();
		}

        void StartAnimation()
        {
			// The animator works in integers, so the end value is scaled by 100 to keep two
			// decimal places of quizzesProgress.
			animator = ValueAnimator.OfInt(0, (int)(quizzesProgress * 100));
			animator.SetDuration(1500);

			animator.Update += HandleAnimatorUpdate;
			animator.AnimationEnd += HandleAnimationEnd;
			animator.Start();
        }

        void HandleAnimatorUpdate(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
			int animatedValue = (int)e.Animation.AnimatedValue;
			animationProgress = animatedValue * 0.01f;
			Invalidate();
        }

        void HandleAnimationEnd(object sender, EventArgs e)
        {
			animator.Update -= HandleAnimatorUpdate;
			animator.AnimationEnd -= HandleAnimationEnd;
			animator.Dispose();
			// Clearing the field marks the view as idle, which OnRedrawUserScore checks.
			animator = null;
        }

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// Insetting the bounds by half the stroke width keeps the rounded stroke inside the
			// canvas.
			var start = (int)(ChartWidth / 2f);

			canvas.DrawArc(new RectF(start, start, canvas.Width - start, canvas.Height - start), ChartStart, ChartSweep, false, paintStatic);

			int[] boardColorsInt = { Color.LightGreen.ToArgb(), Color.Green.ToArgb(), Color.Red.ToArgb(), Color.Orange.ToArgb(), Color.Yellow.ToArgb(), Color.GreenYellow.ToArgb(), Color.LightGreen.ToArgb() };
			// Positions are fractions of a full turn, measured clockwise from 3 o'clock. The
			// colour of each point depends on its angle, not on the progress, so the arc shows
			// more colours as it grows.
			float[] boardColorsPos = { 0f, 0.166f, 0.333f, 0.625f, 0.75f, 0.875f, 1f };
			// A new shader is built on every draw and disposed once the arc is drawn.
			using (var shader = new SweepGradient(canvas.Width / 2f, canvas.Height / 2f, boardColorsInt, boardColorsPos))
			{
				paintActive.SetShader(shader);

				float sweep = animationProgress * ChartSweep * 0.01f;
				canvas.DrawArc(new RectF(start, start, canvas.Width - start, canvas.Height - start), ChartStart, sweep, false, paintActive);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The subscription, native paints, animator and timer are released only on an explicit
			// dispose, and each is detached before it is disposed.
			if (disposing)
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
				messenger.Unsubscribe<RedrawUserScoreMessage>(redrawToken);
				redrawToken?.Dispose();
				redrawToken = null;

				tvCount?.Dispose();
				tvCount = null;
				paintStatic?.Dispose();
				paintStatic = null;
				paintActive?.Dispose();
				paintActive = null;

				if (animator != null)
				{
					animator.Update -= HandleAnimatorUpdate;
					animator.AnimationEnd -= HandleAnimationEnd;
					animator.Dispose();
					animator = null;
				}

				if (startTimer != null)
				{
					startTimer.Stop();
					startTimer.Elapsed -= StartTimerElapsed;
					startTimer.Dispose();
					startTimer = null;
				}
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}
