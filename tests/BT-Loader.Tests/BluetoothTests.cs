/*
 * Drives the app through simulated Bluetooth adapters and devices to check how it finds, connects
 * to, retries and loses the loader, and how frames the loader sends are handled. Each test builds
 * an adapter, or passes null for none, and starts the app through the base class. It then waits on
 * or reads the results text, view visibility and screen title. The shared loader device is reused
 * across tests, and its InReach and Socket are set or inspected. The remote list and the retry
 * button only appear after LogIn and a click on Continue.
 */
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Widget;
using Xunit;
using Id = BlueLoader.Resource.Id;

namespace BlueLoader.Tests
{
    public class BluetoothTests : AppTest
    {
        /// <summary>
        /// Each case gives whether an adapter exists, the space-separated bonded names, whether
        /// those devices are in reach, and the expected status text and icon. With two loaders no
        /// icon is expected and the picture must be hidden, because the user has to pick one from
        /// the list.
        /// </summary>
        [Theory]
        [InlineData(true, "btloader-1", true, "btloader-1 connected", "bt_connected")]
        [InlineData(false, "", true, "No Bluetooth adapter found.", "bt_alert")]
        [InlineData(true, "headset", true, "BT Loader not found.", "bt_alert")]
        [InlineData(true, "btloader-1", false, "Unable to connect to btloader-1", "bt_alert")]
        [InlineData(true, "btloader-1 btloader-2", true, "Select BT Loader from list", null)]
        public void StartLooksForTheLoader(bool hasAdapter, string bonded, bool inReach, string message, string icon)
        {
            // Splitting "btloader-1 btloader-2" on a space gives two devices that share one
            // address. The empty string still gives one unnamed device, but no adapter is launched
            // in that case, so it is never used.
            var devices = System.Array.ConvertAll(bonded.Split(' '), name => new BluetoothDevice(name, "00:00:00:00:00:01") { InReach = inReach });
            Launch(hasAdapter ? new BluetoothAdapter(true, devices) : null);
            Host.WaitFor(() => Text(Id.results) == message);
            Assert.Equal(icon, Read(() => Host.Front.FindViewById<ImageView>(Id.btStatusPic).Drawable));
            Assert.Equal(icon != null, Shown(Id.btStatusPic));
            Assert.False(Shown(Id.btList));
        }

        [Fact]
        public void AnAdapterThatWasOffIsSwitchedOnAndOffAgainOnExit()
        {
            var bluetooth = new BluetoothAdapter(false, loader);
            Launch(bluetooth);
            Assert.Equal("Enabling Bluetooth adapter.", Text(Id.results));
            Assert.True(bluetooth.IsEnabled);
            // The adapter is already on right after Launch, but the connection comes later, so
            // this wait is given an explicit limit of 10000.
            Host.WaitFor(() => Text(Id.results) == "btloader-1 connected", 10000);
            Host.Back();
            Assert.True(Host.Choose(1));
            Assert.True(Host.Exited);
            // Leaving the app must undo the switch-on and drop the link, so both the adapter and
            // the socket are expected to be off.
            Assert.False(bluetooth.IsEnabled || loader.Socket.IsConnected);
        }

        [Fact]
        public void RetryConnectsOnceTheLoaderIsBackInReach()
        {
            loader.InReach = false;
            Launch(new BluetoothAdapter(true, loader));
            Host.WaitFor(() => Text(Id.results) == "Unable to connect to btloader-1");
            LogIn();
            // The retry button stays hidden after the failed connect until the user has logged in
            // and pressed Continue.
            Assert.False(Shown(Id.bt));
            Host.Click(Id.complexContinue);
            Assert.True(Shown(Id.bt));
            loader.InReach = true;
            Host.Click(Id.bt);
            Assert.Equal("btloader-1 connected", Text(Id.results));
            Assert.False(Shown(Id.bt));
            Assert.True(loader.Socket.IsConnected);
        }

        [Fact]
        public void WithoutAnAdapterTheRemoteListOpensAndCloses()
        {
            Launch(null);
            LogIn();
            Host.Click(Id.complexContinue);
            Assert.Equal(3, Rows(Id.remotesList).Length);
            Assert.False(Shown(Id.bt) || Shown(Id.btList));
            Host.Back();
            Host.Choose(1);
            Assert.True(Shown(Id.complexContinue));
        }

        [Fact]
        public void ALinkThatDropsClosesTheSocket()
        {
            Start();
            // Closing the loader's input stream simulates a dropped link, and the app must report
            // it and disconnect.
            loader.Socket.InputStream.Close();
            Host.WaitFor(() => Text(Id.results) == "Socket Closed", 5000);
            Assert.False(loader.Socket.IsConnected);
        }

        [Fact]
        public void SeveralLoadersAreListedAtTheRemoteList()
        {
            var second = new BluetoothDevice("btloader-2", "00:00:00:00:00:02");
            Launch(new BluetoothAdapter(true, loader, second));
            Host.WaitFor(() => Text(Id.results) == "Select BT Loader from list");
            LogIn();
            Host.Click(Id.complexContinue);
            Assert.Equal(new[] { "btloader-1 | 00:00:00:00:00:01", "btloader-2 | 00:00:00:00:00:02" }, Rows(Id.btList));
            Host.Pick(Id.btList, 1);
            Assert.Equal("btloader-2 connected.", Text(Id.results));
            Assert.False(Shown(Id.btList));
            Assert.True(second.Socket.IsConnected);
            // Only the picked device is connected, so the first loader never gets a socket.
            Assert.Null(loader.Socket);
        }

        [Fact]
        public void ANewRemoteOpensAddRemoteAndTellsOfALowBattery()
        {
            OpenComplex();
            // A frame carrying a serial that is not in the list opens Add Remote with that serial
            // shown read-only and a low-battery toast.
            Send(0x5A, 0xEB, 0x0D, 0x0A, 0x10, 0x00, 0x56, 0x34, 0x12, 0x00, 0x00, 0x00, 0xD6);
            Assert.Equal("Add Remote", Title);
            Assert.Equal("1193046", Text(Id.addRemoteSerNoReadOnly));
            Assert.Equal("Remote battery low.", Toasts().Last());
        }

        [Fact]
        public void AFrameWithABadChecksumIsIgnored()
        {
            OpenComplex();
            // Unlike the previous test's frame, this one must be dropped, so the title and the
            // status text stay as they were.
            Send(0x5A, 0xEB, 0x0D, 0x0A, 0x00, 0x00, 0x56, 0x34, 0x12, 0x00, 0x00, 0x00, 0xC7);
            Assert.Equal("BT Loader", Title);
            Assert.Equal("btloader-1 connected", Text(Id.results));
        }

        [Fact]
        public void AKnownRemoteAlreadyExistsAndIsScrolledTo()
        {
            OpenComplex();
            // 3000003 is the third row of the list, so instead of opening Add Remote the app
            // reports it and scrolls the list to position 2.
            Press(3000003);
            Assert.Equal("BT Loader", Title);
            Assert.Equal("3000003 Already exists.", Text(Id.results));
            Assert.Equal(2, Read(() => Host.Front.FindViewById<ListView>(Id.remotesList).FirstVisiblePosition));
        }
    }
}
