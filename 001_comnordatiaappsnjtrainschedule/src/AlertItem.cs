/*
 * A red, full-width button that shows one advisory's title and description and opens the
 * advisory's link when tapped. The detailed constructor stores the values before Initialize builds
 * the label, so the text includes them.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using SYVERIO.Util.Log;
using Android.Graphics;
using Android.Net;

namespace com.nordatia.apps.njtrainschedule
{
	public class AlertItem : Button
	{
		#region Fields / Properties
		TextView _tv;
		
		string Title;
		string Description;
		Android.Net.Uri Link;
		#endregion
		
		#region Constructor
	    /// <summary>
	    /// Used when the button is inflated from layout XML. The fields stay null here, and
	    /// string.Format renders a null as empty, so the label shows only the separators and the
	    /// fixed text.
	    /// </summary>
	    public AlertItem (Context context, IAttributeSet attrs) : base (context, attrs)
	    {
	      Initialize();
	    }
	    public AlertItem (Context context, string title, string description, Android.Net.Uri link) : base (context)
	    {
			Title = title;
			Description = description;
			Link = link;
			
			Initialize();
	    }
		#endregion
	    
		#region Public/Private Method
		private void Initialize()
	    {
			// The item fills the parent's width and wraps its text in height. The 10-unit bottom
			// margin spaces out items stacked in a vertical LinearLayout.
			LinearLayout.LayoutParams p = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);		

			SetBackgroundResource(Resource.Drawable.Red);
			SetPadding(10, 6, 10, 6);			
			p.BottomMargin = 10;
			LayoutParameters = p;
			Gravity = GravityFlags.Left;
			SetTextSize(ComplexUnitType.Dip, 15);
			Text = string.Format("{0} - {1} - Click for more details.", Title, Description);
			SetTextColor(Color.White);
			Click += HandleClick;
		}
		#endregion
		
		#region Event Handlers
	    void HandleClick (object sender, EventArgs e)
		{
			// ActionView with the stored link lets the system choose an app that handles that URI.
			Intent intent = new Intent(Intent.ActionView, Link);
			Context.StartActivity(intent);
		}
		#endregion
	}
}
