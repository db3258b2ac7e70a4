// Stands in for Android, the platform that loads the app: the host's part. One UI thread runs the
// activities' callbacks and events, resources are read from the app's Resources folder, and the user's
// touches, keys and menu choices come from the launcher or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Bluetooth;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Host
    {
        public const int TimeOut = 30000;
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static readonly Looper looper = new Looper();
        static Type resources;
        static string folder;

        public static List<Activity> Activities { get; } = new List<Activity>();
        public static List<string> Toasts { get; } = new List<string>();
        public static ProgressDialog Dialog { get; internal set; }
        public static Menu OpenMenu { get; internal set; }
        public static BluetoothAdapter Bluetooth { get; private set; }
        public static bool Offline { get; set; }

        public static Activity Front { get { return Activities.LastOrDefault(); } }
        public static View Content { get { return Front == null ? null : Front.Content; } }
        public static bool Exited { get { return Activities.Count == 0; } }
        internal static bool OnUiThread { get { return Thread.CurrentThread == looper.Thread; } }

        // starts the app's MainLauncher activity with this Bluetooth adapter (null: none)
        public static void Launch(Assembly app, BluetoothAdapter bluetooth)
        {
            // the app never closes its web responses, and this Mono counts each such connection as in use
            // until it is: without a limit on them, every request gets through
            System.Net.ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            Run(() =>
            {
                Bluetooth = bluetooth;
                Toasts.Clear();
                Dialog = null;
                resources = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                folder = Path.Combine(Path.GetDirectoryName(new Uri(app.CodeBase).LocalPath), "Resources");
                var main = app.GetTypes().First(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
                Start((Activity)Activator.CreateInstance(main));
            });
        }

        // the system ends the app: every activity is destroyed
        public static void Stop()
        {
            Run(() =>
            {
                while (!Exited)
                {
                    var activity = Front;
                    Activities.Remove(activity);
                    // Only OnDestroy is called; Android calls OnPause and OnStop on a running
                    // activity before it destroys it.
                    activity.OnDestroy();
                }
            });
        }

        internal static void Start(Activity activity)
        {
            OpenMenu = null;
            activity.Title = activity.GetType().GetCustomAttributes<ActivityAttribute>().Select(a => a.Label).FirstOrDefault();
            Activities.Add(activity);
            // Only OnCreate is called here; on Android a new activity also gets OnStart and then
            // OnResume before it is shown.
            activity.OnCreate(null);
        }

        internal static void Post(Action action)
        {
            looper.Enqueue(action);
        }

        // runs the action on the UI thread and waits until the app is idle (at once when already there)
        public static void Run(Action action)
        {
            if (OnUiThread)
            {
                action();
                return;
            }
            looper.Enqueue(action);
            looper.WaitIdle();
        }

        public static void WaitFor(Func<bool> condition, int timeOut = TimeOut)
        {
            var start = DateTime.UtcNow;
            var met = false;
            while (true)
            {
                Run(() => met = condition());
                if (met)
                    return;
                if ((DateTime.UtcNow - start).TotalMilliseconds > timeOut)
                    throw new TimeoutException("the screen never showed what was waited for");
                Thread.Sleep(20);
            }
        }

        // the user's part: each acts on a shown view of the front activity, as a finger would
        public static bool Type(int id, string text)
        {
            return Act(id, view =>
            {
                var edit = view as TextView;
                if (edit != null)
                    edit.Text = text;
                return edit != null;
            });
        }

        public static bool Click(int id)
        {
            return Act(id, view => view.PerformClick());
        }

        // a spinner's item or a list's row
        public static bool Pick(int id, int position)
        {
            return Act(id, view =>
            {
                var list = view as AdapterView;
                if (!(list is Spinner))
                    return list != null && list.PerformItemClick(position);
                if (position >= list.Count)
                    return false;
                list.SetSelection(position);
                return true;
            });
        }

        // a long press on a row
        public static bool Hold(int id, int position)
        {
            return Act(id, view =>
            {
                var list = view as AdapterView;
                if (list == null || !list.ContextMenuRegistered || position >= list.Count)
                    return false;
                Front.OpenContextMenu(list, new AdapterView.AdapterContextMenuInfo(null, position, list.Adapter.GetItemId(position)));
                return true;
            });
        }

        public static void Back()
        {
            Run(() =>
            {
                OpenMenu = null;
                // Only OnKeyUp is delivered; Android delivers OnKeyDown to the activity before
                // OnKeyUp for a key press.
                Front.OnKeyUp(Keycode.Back, new KeyEvent(Keycode.Back));
            });
        }

        // item n (from 1) of the open menu
        public static bool Choose(int n)
        {
            var chosen = false;
            Run(() =>
            {
                var menu = OpenMenu;
                OpenMenu = null;
                chosen = menu != null && n >= 1 && n <= menu.Items.Count;
                if (chosen)
                    menu.Choose(menu.Items[n - 1]);
            });
            return chosen;
        }

        static bool Act(int id, Func<View, bool> act)
        {
            var done = false;
            Run(() =>
            {
                OpenMenu = null;
                var view = Front == null ? null : Front.FindViewById<View>(id);
                done = view != null && view.IsShown && act(view);
            });
            return done;
        }

        // each row of a list or spinner as its texts
        public static List<string> Rows(AdapterView list)
        {
            return Enumerable.Range(0, list.Count).Select(i => Texts(list.Adapter.GetView(i, null, list))).ToList();
        }

        static string Texts(View row)
        {
            var text = row as TextView;
            if (text != null)
                return text.Text;
            var group = (ViewGroup)row;
            return string.Join(" | ", Enumerable.Range(0, group.ChildCount).Select(i => Texts(group.GetChildAt(i))));
        }

        public static string Name(string kind, int value)
        {
            foreach (var field in resources.GetNestedType(kind).GetFields())
                if ((int)field.GetValue(null) == value)
                    return field.Name;
            throw new Resources.NotFoundException(kind + " 0x" + value.ToString("x"));
        }

        public static int Value(string kind, string name)
        {
            var field = resources.GetNestedType(kind).GetField(name);
            if (field == null)
                throw new Resources.NotFoundException(kind + " " + name);
            return (int)field.GetValue(null);
        }

        internal static View Inflate(int layout)
        {
            return Build(XElement.Load(Find("layout", Name("Layout", layout) + ".axml")));
        }

        internal static string GetString(int id)
        {
            var name = Name("String", id);
            // Only values/Strings.xml is read, and a name missing from it throws; Android gathers
            // strings from every values file and picks among qualified folders by the device's
            // configuration.
            var value = XElement.Load(Find("values", "Strings.xml")).Elements("string").FirstOrDefault(s => (string)s.Attribute("name") == name);
            if (value == null)
                throw new Resources.NotFoundException("string " + name);
            return value.Value;
        }

        internal static string Drawable(int id)
        {
            var name = Name("Drawable", id);
            Find("drawable", name + ".png");
            return name;
        }

        static string Find(string kind, string file)
        {
            var path = Path.Combine(folder, kind, file);
            if (!File.Exists(path))
                throw new Resources.NotFoundException(path);
            return path;
        }

        /// <summary>
        /// Only the id, text and visibility attributes are applied, and child elements become
        /// children; Android's inflater also applies the layout and every other attribute the view
        /// class reads.
        /// </summary>
        static View Build(XElement element)
        {
            var name = element.Name.LocalName;
            var type = typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            if (type == null)
                throw new InvalidOperationException("no view class " + name);
            var view = (View)Activator.CreateInstance(type);
            var id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = Value("Id", id.Substring(id.IndexOf('/') + 1));
            var text = (string)element.Attribute(android + "text");
            if (text != null)
                ((TextView)view).Text = text.StartsWith("@string/") ? GetString(Value("String", text.Substring(8))) : text;
            var visibility = (string)element.Attribute(android + "visibility");
            if (visibility != null)
                view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }

        // The UI thread: runs what is posted to it, one at a time; an async void handler that is
        // still running keeps it busy.
        sealed class Looper : SynchronizationContext
        {
            readonly Queue<Action> queue = new Queue<Action>();
            int busy;

            internal Looper()
            {
                Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                Thread.Start();
            }

            internal Thread Thread { get; }
            internal Exception Crash { get; set; }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Enqueue(() => d(state));
            }

            public override void OperationStarted()
            {
                lock (queue)
                    busy++;
            }

            public override void OperationCompleted()
            {
                lock (queue)
                {
                    busy--;
                    Monitor.PulseAll(queue);
                }
            }

            internal void Enqueue(Action action)
            {
                lock (queue)
                {
                    queue.Enqueue(action);
                    busy++;
                    Monitor.PulseAll(queue);
                }
            }

            // waits until nothing is queued or running; a crash since the last wait throws
            internal void WaitIdle()
            {
                lock (queue)
                    while (busy > 0)
                        if (!Monitor.Wait(queue, TimeOut))
                            throw new TimeoutException("the app is still busy");
                var crash = Crash;
                Crash = null;
                if (crash != null)
                    throw new InvalidOperationException("the app crashed: " + crash.Message, crash);
            }

            void Loop()
            {
                SetSynchronizationContext(this);
                while (true)
                {
                    Action action;
                    lock (queue)
                    {
                        while (queue.Count == 0)
                            Monitor.Wait(queue);
                        action = queue.Dequeue();
                    }
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        // The exception is kept for the next WaitIdle and the loop goes on; on
                        // Android an uncaught exception on the main thread ends the app's process.
                        Crash = Crash ?? e;
                    }
                    OperationCompleted();
                }
            }
        }
    }
}
