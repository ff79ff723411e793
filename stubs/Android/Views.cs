// Stand-in for Mono.Android's Android.Views, Android.Widget, Android.Graphics and Android.Media:
// views inflated from the app's layouts, toasts, bitmaps that name their file. Nothing is drawn.
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowManagerFlags { KeepScreenOn = 128 }

    public class View
    {
        List<View> children = new();
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }

        internal static View Inflate(XElement element, Resources resources)
        {
            // A tag with no matching view type becomes a plain View, unlike Android's inflater,
            // which throws.
            Type type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == element.Name.LocalName && t.IsAssignableTo(typeof(View)));
            var view = (View)Activator.CreateInstance(type ?? typeof(View));
            if (Apk.Attribute(element, "id") is string id)
            {
                view.Id = resources.Find(id);
            }
            if (Apk.Attribute(element, "visibility") is string visibility)
            {
                view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            }
            view.children = element.Elements().Select(e => Inflate(e, resources)).ToList();
            return view;
        }

        internal View Find(int id) => Id == id ? this : children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = Flags & ~mask | flags & mask;
    }
}

namespace Android.Widget
{
    public class ImageView : Android.Views.View { }
    public enum ToastLength { Long = 1 }

    public class Toast
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new() { text = text };
        /// <summary>
        /// The text is only added to Application.Toasts and the duration is ignored, unlike
        /// Android, which shows it on screen.
        /// </summary>
        public void Show() => Context.App.Toasts.Add(text);
    }
}

namespace Android.Graphics
{
    public enum Color { Green = unchecked((int)0xFF00FF00) }

    public class Bitmap
    {
        internal Bitmap(string file) => File = file;
        public string File { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id) => new(res.File(id));
    }
}

namespace Android.Media
{
    public class AudioAttributes { }
}
