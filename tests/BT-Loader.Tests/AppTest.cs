/*
 * Base for the app's tests, which share one loopback port chosen once per run and published to the
 * app as BTLOADER_URL. Each test object deletes the saved login database, sets the private static
 * busyWith field of MainActivity back to Stage.Login and opens a backend on that port; Dispose
 * stops the app before closing the backend. The helpers launch the app with one bonded loader, log
 * in, feed loader frames and read screen state. Every read goes through Host.Run, so it happens on
 * the UI thread once the app is idle.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.App;
using Android.Bluetooth;
using Android.Views;
using Android.Widget;
using Xunit;
using Id = BlueLoader.Resource.Id;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlueLoader.Tests
{
    // Each test starts the app as the phone does, against a fresh backend stand-in, from a known state:
    // no saved login and the app's static stage back at the login.
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// Set once for the whole run; tests run one at a time, and each Dispose closes its
        /// backend's listener, so each test can bind the same port.
        /// </summary>
        static readonly int port = FreePort();
        protected readonly Backend.Server backend;
        protected readonly BluetoothDevice loader = new BluetoothDevice("btloader-1", "00:00:00:00:00:01");

        /// <summary>
        /// Runs before the first test object is made, so the variable is already set when any test
        /// launches the app.
        /// </summary>
        static AppTest()
        {
            Environment.SetEnvironmentVariable("BTLOADER_URL", "http://127.0.0.1:" + port);
        }

        protected AppTest()
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "btloaderlogin.db3"));
            // A static field keeps its value between tests in one process, so it is reset here; if
            // the field is renamed, GetField gives null and SetValue throws
            // NullReferenceException.
            typeof(MainActivity).GetField("busyWith", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, MainActivity.Stage.Login);
            backend = new Backend.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"), port);
        }

        public void Dispose()
        {
            try
            {
                // Inside try so the backend's listener is closed even when Stop throws, for
                // example when the app crashed or stayed busy.
                Host.Stop();
            }
            finally
            {
                backend.Dispose();
            }
        }

        protected static void Launch(BluetoothAdapter bluetooth)
        {
            Host.Launch(typeof(MainActivity).Assembly, bluetooth);
        }

        // Bluetooth on, the one loader in reach and connected
        protected void Start()
        {
            Launch(new BluetoothAdapter(true, loader));
            // Polls every 20 ms for up to 30 seconds, then throws TimeoutException.
            Host.WaitFor(() => Text(Id.results) == "btloader-1 connected");
        }

        protected static void LogIn(string username = "manager", string password = "gate-keeper")
        {
            Host.Type(Id.userNameEdit, username);
            Host.Type(Id.combCodeEdit, "4711");
            Host.Type(Id.passwordEdit, password);
            Host.Click(Id.loginButton);
        }

        // the remote list of the first complex, Acacia Gardens
        protected void OpenComplex()
        {
            Start();
            LogIn();
            Host.Click(Id.complexContinue);
        }

        // the loader hears a remote: 5A EB 0D len EIF1 EIF2 SN1 SN2 SN3 SN4 BIF CHCV1 CHK
        protected void Press(int serial, byte eif1 = 0)
        {
            // The serial goes in low byte first. For Press(0x123456) with eif1 0, SN1..SN4 are 56
            // 34 12 00, and the last byte becomes 0xC6.
            var frame = new byte[] { 0x5A, 0xEB, 0x0D, 0x0A, eif1, 0, (byte)serial, (byte)(serial >> 8), (byte)(serial >> 16), 0, 0, 0, 0 };
            // frame[12] starts at 0, so XOR-ing the first twelve bytes into it leaves their XOR as
            // the checksum. For 0x123456 this runs B1, BC, B6, B6, B6, E0, D4, C6, and the zero
            // bytes after that leave it at C6.
            for (int i = 0; i < 12; i++)
                frame[12] ^= frame[i];
            Send(frame);
        }

        protected void Send(params byte[] bytes)
        {
            loader.Send(bytes);
            // Host.Run of an empty action returns only when the UI thread is idle, so the app has
            // finished handling whatever it had queued when the test reads the screen.
            Host.Run(() => { });
        }

        /// <summary>
        /// When the app has exited, Host.Front is null and read throws on the UI thread. Loop
        /// records that exception, and WaitIdle rethrows it here as InvalidOperationException; so
        /// does any earlier crash not yet reported.
        /// </summary>
        protected static T Read<T>(Func<T> read)
        {
            var value = default(T);
            Host.Run(() => value = read());
            return value;
        }

        protected static string Title { get { return Read(() => Host.Front.Title); } }

        protected static string Text(int id)
        {
            return Read(() => Host.Front.FindViewById<TextView>(id).Text);
        }

        protected static bool Shown(int id)
        {
            return Read(() => Host.Front.FindViewById<View>(id).IsShown);
        }

        protected static string[] Rows(int id)
        {
            return Read(() => Host.Rows(Host.Front.FindViewById<AdapterView>(id)).ToArray());
        }

        protected static string Selected(int id)
        {
            return Read(() => Host.Front.FindViewById<Spinner>(id).SelectedItem.ToString());
        }

        protected static string[] Toasts()
        {
            return Read(() => Host.Toasts.ToArray());
        }

        protected string[] Saved(string kind, string field)
        {
            return backend.Data.Elements(kind).Select(e => (string)e.Attribute(field)).ToArray();
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, and stopping the listener frees it for the
            // backend's HttpListener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
