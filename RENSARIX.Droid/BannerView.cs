/*
 * Shows a card banner as a separate panel window at the top of the activity when new quizzes
 * arrive, and reports how it was dismissed through BannerFinished. Show adds the view to the
 * window manager, attaches the swipe, click and timeout handlers, and plays a drop animation.
 * Later calls to Show only switch the title to the multiple-quizzes text and restart the 30-second
 * countdown. A tap, an upward swipe or the timeout goes through OnBannerFinished, which calls Hide
 * and then raises the event. The window is removed only when the hide animation ends.
 */
using System;
using System.Timers;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;

using Eltalia.MvvmCross.Plugins.Localization;

using RENSARIX.Common.Models;

namespace RENSARIX.Droid
{
	public class BannerView :
	FrameLayout
	{
		/// <summary>
		/// Interval in milliseconds. System.Timers.Timer repeats by default, so Elapsed keeps
		/// firing every 30 s for as long as HandleBannerTimeout stays attached.
		/// </summary>
		const double BannerTimeout = 30000; // 30 seconds

		GestureDetectorCompat gestureDetector;
		SwipeGestureListener gestureListener;
		CardView innerView;
		/// <summary>
		/// True from the first Show until OutAnimationEnd runs, including while the hide animation
		/// plays.
		/// </summary>
		bool isShowing;
		/// <summary>
		/// Set once more than one quiz has been announced during the current showing; newQuiz is
		/// then null and a tap reports no quiz.
		/// </summary>
		bool isMultiple;
		Quiz newQuiz;
		Timer timer;

		/// <summary>
		/// canceled is true for a swipe or a timeout and false for a tap; quiz is the single
		/// announced quiz, or null when several were announced.
		/// </summary>
		public delegate void BannerFinishedEventHandler(bool canceled, Quiz quiz);

		public event BannerFinishedEventHandler BannerFinished;

		public BannerView(Context context) : base(context)
		{
			Init();
		}

		public BannerView(Context context, IAttributeSet atr) : base(context, atr)
		{
			Init();
		}

		public BannerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init();
		}

		public BannerView(Context context, IAttributeSet atr, int defStyle) : base(context, atr, defStyle)
		{
			Init();
		}

		private void Init()
		{
			// Needed so that base.OnTouchEvent turns a tap into the Click event that
			// HandleBannerClick listens to.
			Clickable = true;

			timer = new Timer(BannerTimeout);

			gestureDetector = new GestureDetectorCompat(Context, gestureListener = new SwipeGestureListener());

			innerView = new CardView(Context);
			innerView.UseCompatPadding = true;
			ViewCompat.SetElevation(innerView, Extensions.DpToPx(4));
			innerView.Radius = Extensions.DpToPx(8);
			// Places the card 90 dp below the top of the banner window, with 10 dp side margins.
			using (var layoutParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
			{
				TopMargin = Extensions.DpToPx(90),
				LeftMargin = Extensions.DpToPx(10),
				RightMargin = Extensions.DpToPx(10),
				BottomMargin = 0
			})
				AddView(innerView, layoutParams);

			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			inflater.Inflate(RENSARIX.Droid.Resource.Layout.Banner, innerView);
			(innerView.FindViewById(RENSARIX.Droid.Resource.Id.bannerTitle) as TextView).Text = Localization.GetString(StringKey.NewQuizAvailableTitle);
			(innerView.FindViewById(RENSARIX.Droid.Resource.Id.bannerQuizzesMessage) as TextView).Text = Localization.GetString(StringKey.QuizzesAvailable);

			// Kept hidden until Show makes it visible, so the drop animation starts from an empty
			// window.
			innerView.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Example: Show([a]) shows the single-quiz title and stores a. A second Show([b]) while it
		/// is still showing sets isMultiple, clears newQuiz and changes the title. Any later call
		/// only restarts the timer.
		/// </summary>
		public void Show(List<Quiz> quizzes)
		{
			if (!isMultiple)
			{
				var bannerTitle = innerView.FindViewById(RENSARIX.Droid.Resource.Id.bannerTitle) as TextView;
				if (isShowing)
				{
					isMultiple = true;
					newQuiz = null;
					bannerTitle.Text = Localization.GetString(StringKey.MultipleQuizzesAvailable);
				}
				else
				{
					isShowing = true;
					// A first batch of two or more quizzes goes straight to the multiple-quizzes
					// state; quizzes must hold at least one item, because quizzes[0] is read
					// otherwise.
					if (quizzes.Count > 1)
					{
						isMultiple = true;
						newQuiz = null;
						bannerTitle.Text = Localization.GetString(StringKey.MultipleQuizzesAvailable);
					}
					else
					{
						newQuiz = quizzes[0];
						bannerTitle.Text = Localization.GetString(StringKey.NewQuizAvailableTitle);
					}

					// NotFocusable leaves key input with the activity underneath, and
					// LayoutNoLimits lets the window extend past the screen edges while it
					// animates.
					var manager = Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
					var layoutParams = new WindowManagerLayoutParams(
										   ViewGroup.LayoutParams.WrapContent,
										   ViewGroup.LayoutParams.WrapContent,
										   WindowManagerTypes.ApplicationPanel,
										   WindowManagerFlags.WatchOutsideTouch |
										   WindowManagerFlags.LayoutNoLimits |
										   WindowManagerFlags.NotFocusable,
										   Android.Graphics.Format.Translucent
									       );
					layoutParams.Gravity = GravityFlags.Top | GravityFlags.Center;
					manager.AddView(this, layoutParams);

					// Handlers are attached only on the change from hidden to shown, so each is
					// attached once per showing, and Hide detaches the same set.
					gestureListener.SwipeTop += HandleBannerSwipe;

					timer.Elapsed += HandleBannerTimeout;
					Click += HandleBannerClick;

					var animation = AnimationUtils.LoadAnimation(Context, RENSARIX.Droid.Resource.Animation.Drop);
					animation.Duration = 300;
					animation.AnimationEnd += InAnimationEnd;
					innerView.Visibility = ViewStates.Visible;
					innerView.StartAnimation(animation);
				}
			}

			// Runs on every call, so each new batch of quizzes gives the banner a fresh 30
			// seconds.
			timer.Stop();
			timer.Start();
		}

		void InAnimationEnd(object sender, Animation.AnimationEndEventArgs e)
		{
			e.Animation.AnimationEnd -= InAnimationEnd;
			e.Animation.Dispose();
		}

		public void Hide()
		{
			if (isShowing)
			{
				gestureListener.SwipeTop -= HandleBannerSwipe;

				timer.Stop();
				timer.Elapsed -= HandleBannerTimeout;
				Click -= HandleBannerClick;

				var animation = AnimationUtils.LoadAnimation(Context, RENSARIX.Droid.Resource.Animation.Hide);
				animation.Duration = 300;
				animation.AnimationEnd += OutAnimationEnd;
				innerView.StartAnimation(animation);
			}
		}

		#region Callbacks
		/// <summary>
		/// Elapsed fires on a thread-pool thread, so the finish is marshalled to the UI thread;
		/// this cast requires the banner to have been created with a BaseView activity as its
		/// Context.
		/// </summary>
		void HandleBannerTimeout(object sender, ElapsedEventArgs e)
		{
			((BaseView)Context).RunOnUiThread(() =>
			{
				OnBannerFinished(true);
			});
		}

		/// <summary>
		/// Only here is the window removed and both flags cleared, so the next Show starts a fresh
		/// showing.
		/// </summary>
		void OutAnimationEnd(object sender, Animation.AnimationEndEventArgs e)
		{
			e.Animation.AnimationEnd -= OutAnimationEnd;
			e.Animation.Dispose();
			innerView.Visibility = ViewStates.Gone;
			var manager = Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			manager.RemoveView(this);
			isShowing = false;
			isMultiple = false;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// The detector sees every touch so it can report swipes, but its result is ignored and
			// base still handles the event, which produces Click.
			if (gestureDetector != null)
				gestureDetector.OnTouchEvent(e);
			
			return base.OnTouchEvent(e);
		}

		void HandleBannerClick(object sender, EventArgs e)
		{
			OnBannerFinished(false, isMultiple ? null : newQuiz);
		}

		void HandleBannerSwipe()
		{
			OnBannerFinished(true);
		}


		void OnBannerFinished(bool canceled, Quiz quiz = null)
		{
			// Hide runs before the event is raised, so handlers see the banner already leaving and
			// its handlers detached.
			Hide();
			BannerFinished?.Invoke(canceled, quiz);

		}
		#endregion
	}
}
