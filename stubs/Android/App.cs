// Stands in for Android's activities (Android.App, Android.Content): the lifecycle the host drives.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";

        /// <summary>
        /// Any name other than these two gives null in this stub, while Android also serves many
        /// other system services by name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == ConnectivityService)
                return new ConnectivityManager();
            return name == InputMethodService ? new InputMethodManager() : null;
        }
    }

    public class Intent : Java.Lang.Object
    {
        readonly System.Collections.Generic.Dictionary<string, string> extras = new System.Collections.Generic.Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            Activity = type;
        }

        internal Type Activity { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            string value;
            return extras.TryGetValue(name, out value) ? value : null;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        Activity caller;
        int requestCode;
        Result result = Result.Canceled;

        internal View Content { get; private set; }
        public string Title { get; set; }
        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater { get; } = new LayoutInflater();

        // no soft keyboard here, so no view holds the input focus
        public View CurrentFocus { get { return null; } }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void SetContentView(int layoutResID)
        {
            Content = Host.Inflate(layoutResID);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content == null ? null : Content.FindViewById<T>(id);
        }

        public void SetTitle(int titleId)
        {
            Title = Host.GetString(titleId);
        }

        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread)
                action();
            else
                Host.Post(action);
        }

        public void SetResult(Result resultCode)
        {
            result = resultCode;
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var activity = (Activity)System.Activator.CreateInstance(intent.Activity);
            activity.Intent = intent;
            activity.caller = this;
            activity.requestCode = requestCode;
            Host.Start(activity);
        }

        // closes this activity once the current callback returns, and answers its caller
        public void Finish()
        {
            Host.Post(() =>
            {
                if (!Host.Activities.Remove(this))
                    return;
                // Only OnDestroy runs here, while Android first takes the activity through OnPause
                // and OnStop.
                OnDestroy();
                // The caller's OnActivityResult always gets null data in this stub, since no
                // result intent can be set.
                if (caller != null)
                    caller.OnActivityResult(requestCode, result, null);
            });
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return false;
            Finish();
            return true;
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item)
        {
            return false;
        }

        public void OpenOptionsMenu()
        {
            var menu = new Menu(this, true);
            if (OnCreateOptionsMenu(menu))
                Host.OpenMenu = menu;
        }

        public void OpenContextMenu(View view)
        {
            OpenContextMenu(view, null);
        }

        internal void OpenContextMenu(View view, IContextMenuContextMenuInfo menuInfo)
        {
            var menu = new Menu(this, false);
            OnCreateContextMenu(menu, view, menuInfo);
            if (menu.Items.Count > 0)
                Host.OpenMenu = menu;
        }

        public void RegisterForContextMenu(View view)
        {
            view.ContextMenuRegistered = true;
        }

        public void UnregisterForContextMenu(View view)
        {
            view.ContextMenuRegistered = false;
        }
    }

    public class ProgressDialog : Java.Lang.Object
    {
        public ProgressDialog(Context context)
        {
        }

        public string Message { get; private set; }
        public bool IsShowing { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public void Show()
        {
            IsShowing = true;
            Host.Dialog = this;
        }

        public void Cancel()
        {
            IsShowing = false;
        }
    }
}
