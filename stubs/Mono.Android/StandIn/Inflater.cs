// Device side (StandIn): inflates a layout file as Android's LayoutInflater does: the element name
// is the view type (android.widget/android.view, or a full class name from the app), its attributes
// go to the view's (Context, IAttributeSet) constructor, child elements become child views.
using System;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace StandIn
{
	public static class Inflater
	{
		class Attrs : IAttributeSet
		{
			readonly XElement _e;
			public Attrs(XElement e) { _e = e; }
			public string GetAttributeValue(string namespaceURI, string name) { return _e.Attribute(XName.Get(name, namespaceURI ?? ""))?.Value; }
		}

		public static View Inflate(Context context, int layoutId)
		{
			return Build(context, XDocument.Load(Res.LayoutFile(layoutId)).Root);
		}

		static View Build(Context context, XElement e)
		{
			string name = e.Name.LocalName;
			Type t = name.Contains(".")
				? (Host.AppAssembly?.GetType(name) ?? typeof(View).Assembly.GetType(name))
				: typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
			if (t == null) throw new InvalidOperationException("Binary XML file: Error inflating class " + name);
			var view = (View)Activator.CreateInstance(t, context, new Attrs(e));
			foreach (XElement c in e.Elements())
				((ViewGroup)view).AddView(Build(context, c));
			return view;
		}
	}
}
