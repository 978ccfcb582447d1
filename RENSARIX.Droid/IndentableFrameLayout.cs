/*
 * Frame layout whose left padding grows with an indentation level, so nested rows can be offset.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace RENSARIX.Droid
{
	/// <summary>
	/// The registered Java name lets XML layouts refer to this class.
	/// </summary>
	[Register("RENSARIX.Droid.IndentableFrameLayout")]
	public class IndentableFrameLayout : FrameLayout
	{
		const int INDENT_WIDTH = 15;
		int _indentation = 0;
		public IndentableFrameLayout(Context context)
			: base(context)
		{
			Initialize();
		}

		public IndentableFrameLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize();
		}

		public IndentableFrameLayout(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Initialize();
		}

		/// <summary>
		/// Needed when the runtime wraps an existing Java instance.
		/// </summary>
		public IndentableFrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Initialize();
		}

		void Initialize()
		{

		}

		public int Indentation
		{
			get { return _indentation; }
			set
			{
				_indentation = value;

				// Only the left padding changes; for example, Indentation 2 gives twice the pixel
				// value DpToPx returns for 15. The other three paddings are kept.
				SetPadding(_indentation * Extensions.DpToPx(INDENT_WIDTH), PaddingTop, PaddingRight, PaddingBottom);
			}
		}
	}
}
