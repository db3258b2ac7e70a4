// Stands in for Android (Mono.Android): the small platform types that the app uses.
using System;
using Android.App;
using Android.Content;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string name)
                : base("Resource not found: " + name)
            {
            }
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color(alpha << 24 | red << 16 | green << 8 | blue);
        }

        public static Color Black { get { return Argb(255, 0, 0, 0); } }
        public static Color Gray { get { return Argb(255, 136, 136, 136); } }
        public static Color White { get { return Argb(255, 255, 255, 255); } }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Net
{
    public class NetworkInfo : Java.Lang.Object
    {
        public string TypeName { get; internal set; }
        public bool IsConnected { get; internal set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        // one WIFI network, connected unless the host is offline
        public NetworkInfo[] GetAllNetworkInfo()
        {
            return new[] { new NetworkInfo { TypeName = "WIFI", IsConnected = !Host.Offline } };
        }
    }
}

namespace Android.Media
{
    // No sound here: a player that plays nothing.
    public class MediaPlayer : Java.Lang.Object
    {
        public static MediaPlayer Create(Context context, int resid)
        {
            // The resource is ignored and a player is always returned, while Android's Create
            // gives null when it cannot make one.
            return new MediaPlayer();
        }

        public void Start()
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        NotAlways = 2
    }

    // No soft keyboard here: hiding it changes nothing.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            return true;
        }
    }
}

namespace Android.Service
{
    // the app imports this namespace and uses nothing from it
    static class Placeholder
    {
    }
}
