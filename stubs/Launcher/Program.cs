// Stands in for Android's launcher and the phone's user: starts the app's MainLauncher activity on the
// Android stand-in, takes the user's touches, keys and the loader's bytes from standard input, one
// command a line, and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Launcher
{
    static class Program
    {
        static int Main(string[] args)
        {
            var bonded = new List<BluetoothDevice>();
            var away = new List<string>();
            var bluetooth = "on";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--bonded")
                    bonded.Add(new BluetoothDevice(args[i + 1].Split('=')[0], args[i + 1].Split('=').Last()));
                else if (args[i] == "--bluetooth")
                    bluetooth = args[i + 1];
                else if (args[i] == "--away")
                    away.Add(args[i + 1]);
            }
            if (bonded.Count == 0)
                bonded.Add(new BluetoothDevice("btloader-1", "00:00:00:00:00:01"));
            foreach (var device in bonded.Where(d => away.Contains(d.Name)))
                device.InReach = false;
            var adapter = bluetooth == "none" ? null : new BluetoothAdapter(bluetooth != "off", bonded.ToArray());
            try
            {
                Host.Launch(Assembly.Load("BT-Loader"), adapter);
                if (adapter != null)
                {
                    // the app looks for its loader a moment after it starts, five seconds when Bluetooth was off
                    Host.WaitFor(() => adapter.Asked, 10000);
                    Thread.Sleep(200);
                }
                Print();
                string line;
                while (!Host.Exited && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    try
                    {
                        if (!Do(words, adapter))
                            Console.WriteLine("? nothing happened: " + line);
                    }
                    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is Resources.NotFoundException)
                    {
                        Console.WriteLine("? " + e.Message);
                    }
                    Print();
                }
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }

        static bool Do(string[] words, BluetoothAdapter adapter)
        {
            switch (words[0])
            {
                case "show":
                    return true;
                case "type":
                    return Host.Type(Id(words[1]), string.Join(" ", words.Skip(2)));
                case "click":
                    return Host.Click(Id(words[1]));
                case "pick":
                    return Host.Pick(Id(words[1]), int.Parse(words[2]));
                case "hold":
                    return Host.Hold(Id(words[1]), int.Parse(words[2]));
                case "menu":
                    return Host.Choose(int.Parse(words[1]));
                case "back":
                    Host.Back();
                    return true;
                case "bt":
                    var bytes = words.Skip(1).Select(hex => Convert.ToByte(hex, 16)).ToArray();
                    foreach (var device in adapter == null ? new List<BluetoothDevice>() : adapter.Bonded)
                        device.Send(bytes);
                    Host.Run(() => { });
                    return adapter != null;
                case "loader":
                    var loader = adapter == null ? null : adapter.Bonded.FirstOrDefault(d => d.Name == words[1]);
                    if (loader != null)
                        loader.InReach = words[2] == "on";
                    return loader != null;
                default:
                    return false;
            }
        }

        static int Id(string name)
        {
            return Host.Value("Id", name);
        }

        static void Print()
        {
            Host.Run(() =>
            {
                if (Host.Exited)
                {
                    Console.WriteLine("== the app has exited ==");
                    return;
                }
                Console.WriteLine("== " + Host.Front.Title + " ==");
                Print(Host.Content);
                foreach (var toast in Host.Toasts)
                    Console.WriteLine("toast: " + toast);
                Host.Toasts.Clear();
                if (Host.Dialog != null && Host.Dialog.IsShowing)
                    Console.WriteLine("progress: " + Host.Dialog.Message);
                if (Host.OpenMenu != null)
                {
                    Console.WriteLine("menu: " + Host.OpenMenu.HeaderTitle);
                    for (int i = 0; i < Host.OpenMenu.Items.Count; i++)
                        Console.WriteLine("  " + (i + 1) + ". " + Host.OpenMenu.Items[i].Title);
                }
                Console.WriteLine();
            });
        }

        // each shown view that has an id, with its text, state or rows
        static void Print(View view)
        {
            if (!view.IsShown)
                return;
            if (view.Id != 0)
            {
                var line = Host.Name("Id", view.Id) + " " + view.GetType().Name;
                if (view is TextView)
                    line += " \"" + ((TextView)view).Text + "\"";
                if (view is CheckBox)
                    line += ((CheckBox)view).Checked ? " [x]" : " [ ]";
                if (view is ImageView)
                    line += " " + ((ImageView)view).Drawable;
                if (view is ListView && ((ListView)view).FirstVisiblePosition > 0)
                    line += " (scrolled to row " + ((ListView)view).FirstVisiblePosition + ")";
                Console.WriteLine(line);
                var list = view as AdapterView;
                var rows = list == null ? new List<string>() : Host.Rows(list);
                for (int i = 0; i < rows.Count; i++)
                    Console.WriteLine((list is Spinner && list.SelectedItemPosition == i ? "  * " : "    ") + "[" + i + "] " + rows[i]);
            }
            var group = view as ViewGroup;
            for (int i = 0; group != null && !(group is AdapterView) && i < group.ChildCount; i++)
                Print(group.GetChildAt(i));
        }
    }
}
