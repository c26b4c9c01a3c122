/*
 * Carries a bindable Placeholder, a plain Text property and two delegate fields. FocusEntry and
 * OnTextChanged invoke those delegates when they are set and do nothing when they are null.
 * OnTextChanged passes the entry itself as sender and null event args.
 */
using System;
using Xamarin.Forms;

namespace ObtaRo
{
    public class iOSEntry : View  //For showing a keyboard on demand. This is a dummy view.
    { 
		public Action FocusEvent;
		public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create<iOSEntry, String>(p => p.Placeholder, default(String)); 
       
        public iOSEntry()
        {
        }

		public void FocusEntry()
		{
			if (FocusEvent != null) FocusEvent();
		}


		public string Placeholder
		{
			get { return (string)GetValue (PlaceHolderProperty); }
			set { SetValue (PlaceHolderProperty, value); }
		}
		public string Text { get; set; }


		public Action<object, TextChangedEventArgs> TextChanged;

		public void OnTextChanged()
		{
			if (TextChanged != null) TextChanged (this, null);
		}
    }
}
