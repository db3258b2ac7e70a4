/*
 * Logs a user in against a web backend, lets them pick a complex (an organisation), lists that
 * complex's remotes, and registers new remotes heard over a Bluetooth serial link to a bonded
 * device whose name contains "btloader". OnCreate restores saved credentials and, after a short
 * timer, DoBTCheck opens the RFCOMM socket and starts PortRxer, which parses fixed-layout frames
 * and passes each unknown serial number to AddRemoteActivity. LoginButton_Click and
 * ComplexContinue_Click chain awaited GETs and parse the XML replies into the Globals lists. They
 * move the static busyWith stage from Login to ComplexSelect to RemoteView, and that stage decides
 * what the Back key, the Bluetooth controls and the context menus show. After each add, edit or
 * delete, the remotes list view gets a new RemoteListAdapter built over Globals.remotesList.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Timers;
using System.Linq;


using Android;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Bluetooth;
using Android.Net;
using Android.Text;
using Android.Views.InputMethods;


namespace BlueLoader
{
    /// <summary>
    /// Single launcher screen locked to portrait; every step from login to remote registration
    /// happens here by toggling view visibility rather than by opening new activities, except the
    /// add and edit form.
    /// </summary>
    [Activity(Label = "BT Loader", MainLauncher = true, Icon = "@drawable/ic_launcher", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Request codes passed to StartActivityForResult and matched again in OnActivityResult to
        /// tell an add result from an edit result.
        /// </summary>
        private const int ADD_REMOTE = 1;
        private const int EDIT_REMOTE = 2;
        /// <summary>
        /// Records whether Bluetooth was already enabled at startup, so OnDestroy turns the adapter
        /// off only when this screen was the one that switched it on.
        /// </summary>
        private bool btWasOn;
        /// <summary>
        /// Gate for PortRxer: frames with a valid checksum are ignored until a complex has been
        /// chosen and this is set to true.
        /// </summary>
        private bool canAcceptRemotes;
        /// <summary>
        /// Set while AddRemoteActivity is open for a new remote, so that further frames for other
        /// unknown serials do not launch a second form; OnActivityResult clears it.
        /// </summary>
        private bool busyWithRemote;
        /// <summary>
        /// True once a socket connect succeeded; when false, ComplexContinue_Click offers the
        /// connect button or device list again.
        /// </summary>
        private bool bluetoothPaired;
        private Button buttonBT;
        private Button loginButton;
        private Button complexContinueButton;
        private TextView resText;
        private TextView complexText;
        private ListView btDeviceList;
        private ListView remotesListView;
        private ListView searchListView;
        private EditText userNameEdit;
        private EditText combCodeEdit;
        private EditText passwordEdit;
        private EditText complexSearchEdit;
        private TextView complexSearchLabel;
        private TextView searchResultLabel;
        private CheckBox rememberMe;
        private ImageView btStatusPic;
        private Spinner complexSpin;
        private LoginClass logins;
        private BluetoothAdapter adapter;
        private BluetoothDevice device;
        private BluetoothSocket _socket;
        /// <summary>
        /// Bonded devices whose name contains "btloader", in the order the adapter returned them;
        /// DeviceListItem_Click indexes it with the clicked row position, which lines up because
        /// btList is built from it in the same order.
        /// </summary>
        private List<BluetoothDevice> deviceList = new List<BluetoothDevice>();
        private List<BTDevice_result> btList;
        private List<string> searchList;
        private UserData myUser;
        private System.Timers.Timer startupTimer;
        private System.Threading.Thread receiverThread;
        /// <summary>
        /// Loop flag for PortRxer: 1 keeps the receive loop running, and any other value (OnDestroy
        /// sets 2) ends it after the current pass.
        /// </summary>
        private int portRxerState = 1;
        /// <summary>
        /// Row of the remote chosen in the context menu, set from the menu info Id and used as an
        /// index into Globals.remotesList by edit and delete; DeleteRemote resets it to -1.
        /// </summary>
        private int indexOfListViewItem = -1;
        /// <summary>
        /// Receive buffer for one socket read of at most 32 bytes; PortRxer parses whatever arrived
        /// and then starts again at offset 0, keeping the frame state between reads.
        /// </summary>
        private byte[] rxBuffer = new byte[32];
        /// <summary>
        /// Static stage shared by the handlers: OnKeyUp, DoBTCheck and the connect failure paths
        /// all check it to decide which menu or Bluetooth control to show.
        /// </summary>
        private static Stage busyWith = Stage.Login;
        /// <summary>
        /// Re-entrancy guard for ComplexSearch_TextChanged, so a text change raised while the
        /// results are being rebuilt is ignored instead of nesting.
        /// </summary>
        private static bool srchLock = false;
        /// <summary>
        /// Running XOR of the frame bytes, seeded with the 0x5A start byte and compared with the
        /// last byte of the frame.
        /// </summary>
        private static byte chk = 0;
        /// <summary>
        /// Holds bit 0x10 of the EIF1 byte from the latest frame; a non-zero value adds a
        /// low-battery warning when the remote is reported.
        /// </summary>
        private static byte batStatus = 0;

        /// <summary>
        /// States of the byte-by-byte frame parser in PortRxer, one per byte position: start byte
        /// 0x5A, header bytes 0xEB and 0x0D, a count byte, EIF1, EIF2, four SNF bytes, BIF, CHCV1
        /// and the checksum byte matched in the CHCV2 state. Values run from 1 upward so
        /// currentState++ moves to the next expected byte.
        /// </summary>
        private enum PacketState
        {
            start = 1,
            headerA = 2,
            headerB = 3,
            numOfBytes = 4,
            EIF1 = 5,
            EIF2 = 6,
            SNF1 = 7,
            SNF2 = 8,
            SNF3 = 9,
            SNF4 = 10,
            BIF = 11,
            CHCV1 = 12,
            CHCV2 = 13,
            checksum = 14
        }
        /// <summary>
        /// Screen stage held in busyWith; values advance as the user logs in, chooses a complex and
        /// reaches the remote list, and the Select Complex menu item goes back from RemoteView to
        /// ComplexSelect.
        /// </summary>
        public enum Stage
        {
            Login = 1,
            ComplexSelect = 2,
            RemoteView = 3
        }

        /// <summary>
        /// Shuts the serial link down before the activity goes away and restores the adapter's
        /// earlier on/off state.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_socket != null)
            {
                if (_socket.IsConnected)
                {
                    // Setting the flag and closing the input stream makes the pending read in
                    // PortRxer return, so its loop can leave; the one-second pause gives it time
                    // to do so before the socket itself is closed.
                    portRxerState = 2;
                    _socket.InputStream.Close();
                    Thread.Sleep(1000);
                    _socket.Close();
                }
                // Checked separately from the block above, so the device is released whenever the
                // socket ends up disconnected, whether it was closed here or had already dropped.
                if (!_socket.IsConnected)
                {
                    device.Dispose();
                    device = null;
                }
            }
            // Only turns Bluetooth off if it was off when OnCreate ran and this screen enabled it.
            if (adapter != null)
                if (!btWasOn)
                    if (adapter.IsEnabled)
                        adapter.Disable();
        }
        /// <summary>
        /// Wires the controls, restores any saved login, and schedules the first Bluetooth check
        /// with a timer instead of running it directly, so the layout can draw first.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Main);

            // Get our UI controls from the loaded layout
            this.buttonBT = FindViewById<Button>(Resource.Id.bt);
            this.resText = FindViewById<TextView>(Resource.Id.results);
            this.btDeviceList = FindViewById<ListView>(Resource.Id.btList);
            this.btDeviceList.ItemClick += DeviceListItem_Click;
            this.btDeviceList.Visibility = ViewStates.Gone;
            this.remotesListView = FindViewById<ListView>(Resource.Id.remotesList);
            this.searchListView = FindViewById<ListView>(Resource.Id.searchList);
            this.searchListView.ItemClick += SearchList_ItemClick;
            this.searchResultLabel = FindViewById<TextView>(Resource.Id.searchResultLabel);
            // The manual connect button hides itself and the status icon on the UI thread, then
            // runs the blocking DoBTCheck on a worker thread so the screen stays responsive during
            // the connect.
            this.buttonBT.Click += async delegate {
                Action go = () => { btStatusPic.Visibility = ViewStates.Invisible; buttonBT.Visibility = ViewStates.Gone; };
                RunOnUiThread(go);
                await Task.Run(() => DoBTCheck());
            };
            this.loginButton = FindViewById<Button>(Resource.Id.loginButton);
            this.loginButton.Click += LoginButton_Click;

            this.userNameEdit = FindViewById<EditText>(Resource.Id.userNameEdit);
            this.combCodeEdit = FindViewById<EditText>(Resource.Id.combCodeEdit);
            this.passwordEdit = FindViewById<EditText>(Resource.Id.passwordEdit);
            this.rememberMe = FindViewById<CheckBox>(Resource.Id.rememberMe);
            this.btStatusPic = FindViewById<ImageView>(Resource.Id.btStatusPic);
            this.complexSearchEdit = FindViewById<EditText>(Resource.Id.complexSearchEdit);
            this.complexSearchEdit.TextChanged += ComplexSearch_TextChanged;
            this.complexSearchLabel = FindViewById<TextView>(Resource.Id.complexSearchLabel);

            // A null result means no saved login, so the fields start empty; otherwise the stored
            // values are shown and the checkbox follows the "true"/"false" string kept in
            // RememberMe.
            logins = LoginRepository.GetLogin();
            if (logins == null)
            {
                this.userNameEdit.Text = "";
                this.combCodeEdit.Text = "";
                this.passwordEdit.Text = "";
            }
            else
            {
                this.userNameEdit.Text = logins.Username;
                this.combCodeEdit.Text = logins.CombCode;
                this.passwordEdit.Text = logins.Password;
                this.rememberMe.Checked = logins.RememberMe == "true";
            }
            // With no adapter nothing is scheduled and only the alert icon and message are shown;
            // the connect button is never offered in that case.
            adapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            if (adapter != null)
            {
                this.startupTimer = new System.Timers.Timer();
                this.startupTimer.Interval = 5000;      //default wait of five second
                this.startupTimer.Elapsed += StartupTimer_Elapsed;

                // Enabling the adapter is asynchronous, so the five-second wait gives it time to
                // come up before DoBTCheck reads the bonded devices; an adapter already on only
                // needs the half-second wait for the screen to draw.
                if (!adapter.IsEnabled)
                {
                    this.btWasOn = false;
                    this.resText.Text = "Enabling Bluetooth adapter.";
                    adapter.Enable();
                    this.startupTimer.Interval = 5000;      //wait five second to allow reasonable time to connect
                }
                else
                {
                    this.btWasOn = true;
                    this.resText.Text = "Trying Bluetooth connection.";
                    this.startupTimer.Interval = 500;      //wait half a second to allow screen to update
                }
                this.startupTimer.Start();
            }
            if (adapter == null)
            {
                this.resText.Text = "No Bluetooth adapter found.";
                this.btStatusPic.SetImageResource(Resource.Drawable.bt_alert);
                this.btStatusPic.Visibility = ViewStates.Visible;
            }                                              
            //hide soft keyboard
            InputMethodManager mgr = GetSystemService(Context.InputMethodService) as InputMethodManager;
            // CurrentFocus may be null right after SetContentView, in which case there is no
            // window token to hide the keyboard for.
            if (CurrentFocus != null)
            {
                mgr.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }                        
        }
        /// <summary>
        /// Replaces the Back key: on the remote list it opens resText's context menu (Select
        /// Complex or Exit), and in the earlier stages it opens the options menu with its single
        /// Exit item; Back therefore never closes the screen directly.
        /// </summary>
        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                if (busyWith == Stage.RemoteView)
                {
                    OpenContextMenu(FindViewById<View>(Resource.Id.results));
                    return true;
                }
                else
                {
                    OpenOptionsMenu();
                    return true;
                }
            }
            else return base.OnKeyUp(keyCode, e);
        }
        /// <summary>
        /// Adds the Exit item with id 1, handled in OnOptionsItemSelected.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Add(0, 1, 1, "Exit");
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Both request codes clear busyWithRemote whatever the result, so PortRxer may open a form
        /// for the next unknown remote; on Ok the shared list is resorted and a new adapter is
        /// built over it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case ADD_REMOTE:
                    this.busyWithRemote = false;
                    if (resultCode == Result.Ok)
                    {
                        // Orders remotes by their description read as a whole number, so "9" comes
                        // before "10"; every description must parse with Convert.ToInt32 or the
                        // sort throws.
                        Globals.remotesList.Sort(delegate (Remotes y, Remotes z) { return Convert.ToInt32(y.description).CompareTo(Convert.ToInt32(z.description)); });
                        if (remotesListView.Adapter != null)
                        {
                            remotesListView.Adapter.Dispose();
                            remotesListView.Adapter = null;
                        }
                        remotesListView.Adapter = new RemoteListAdapter(this, Globals.remotesList);
                        // resText still holds the serial number PortRxer wrote before opening the
                        // form, so serial 4660 produces "Remote 4660 added successfully".
                        resText.Text = "Remote " + resText.Text + " added successfully";
                    }
                    break;
                case EDIT_REMOTE:
                    this.busyWithRemote = false;
                    if (resultCode == Result.Ok)
                    {
                        Globals.remotesList.Sort(delegate (Remotes y, Remotes z) { return Convert.ToInt32(y.description).CompareTo(Convert.ToInt32(z.description)); });
                        if (remotesListView.Adapter != null)
                        {
                            remotesListView.Adapter.Dispose();
                            remotesListView.Adapter = null;
                        }
                        remotesListView.Adapter = new RemoteListAdapter(this, Globals.remotesList);
                        resText.Text = "Remote edited successfully";
                    }
                    break;
            }
        }
        /// <summary>
        /// Runs on a timer thread, so the timer is stopped first to make the check fire only once,
        /// and DoBTCheck posts all its UI changes through RunOnUiThread.
        /// </summary>
        protected void StartupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            startupTimer.Stop();
            this.DoBTCheck();
        }
        /// <summary>
        /// Looks for bonded devices whose name contains "btloader" (case-sensitive) and connects
        /// when there is exactly one; with several it fills a list for the user to pick from, and
        /// with none it reports that. Callers run it off the UI thread because Connect blocks.
        /// </summary>
        public void DoBTCheck()
        {
            this.deviceList = adapter.BondedDevices.Where(bd => bd.Name.Contains("btloader")).ToList();
            if (deviceList.Count == 1)
            {
                Action go = () => { btDeviceList.Visibility = ViewStates.Gone; };
                RunOnUiThread(go);
                device = deviceList[0];

                Action go1 = () => { this.resText.Text = this.device.Name + " found. Connecting..."; };
                RunOnUiThread(go1);
                // Fixed service UUID used for the RFCOMM socket; DeviceListItem_Click uses the
                // same value.
                Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                try
                {
                    _socket = device.CreateRfcommSocketToServiceRecord(uuid);
                    if (!_socket.IsConnected)
                    {
                        _socket.Connect();
                    }
                    if (_socket.IsConnected)
                    {
                        Action go2 = () =>
                        {
                            this.resText.Text = this.device.Name + " connected";
                            this.btStatusPic.SetImageResource(Resource.Drawable.bt_connected);
                            this.btStatusPic.Visibility = ViewStates.Visible;
                        };
                        RunOnUiThread(go2);
                        this.bluetoothPaired = true;

                        // The receiver is created at most once per activity; a later reconnect
                        // reuses the existing thread field and does not start a second reader.
                        if (receiverThread == null)
                        {
                            receiverThread = new System.Threading.Thread(new ThreadStart(this.PortRxer));    //start receiver thread
                            receiverThread.IsBackground = true;
                            receiverThread.Start();
                        }
                    }
                }
                catch
                {
                    // A failed connect shows the alert icon, and on the remote list it also brings
                    // the connect button back so the user can retry.
                    Action go3 = () => { this.resText.Text = "Unable to connect to " + this.device.Name; this.btStatusPic.SetImageResource(Resource.Drawable.bt_alert); this.btStatusPic.Visibility = ViewStates.Visible; this.bluetoothPaired = false; if (busyWith == Stage.RemoteView) { this.buttonBT.Visibility = ViewStates.Visible; } };
                    RunOnUiThread(go3);
                }                                
            }
            else
            if (deviceList.Count > 1)
            {
                // The picker is only shown on the remote list; in earlier stages the adapter is
                // prepared but kept hidden until ComplexContinue_Click reveals it.
                Action go4 = () => 
                {
                    resText.Text = "Select BT Loader from list";
                    btList = new List<BTDevice_result>(deviceList.Count);
                    foreach (BluetoothDevice bd in deviceList)
                    {
                        btList.Add(new BTDevice_result { deviceName = bd.Name, deviceID = bd.Address });
                    }
                    // The adapter is built only on the first pass; a later pass rebuilds btList
                    // but leaves the existing adapter in place.
                    if (btDeviceList.Adapter == null)
                    {
                        btDeviceList.Adapter = new BTListAdapter(this, btList);
                        btDeviceList.Visibility = ViewStates.Gone;
                    }
                    if (busyWith == Stage.RemoteView)
                    {
                        btDeviceList.Visibility = ViewStates.Visible;
                    }
                    else btDeviceList.Visibility = ViewStates.Gone;
                };
                RunOnUiThread(go4);
            }
            else
            if (device == null)
            {
                Action go5 = () => { this.resText.Text = "BT Loader not found."; this.btStatusPic.SetImageResource(Resource.Drawable.bt_alert); this.btStatusPic.Visibility = ViewStates.Visible; if (busyWith == Stage.RemoteView) { this.buttonBT.Visibility = ViewStates.Visible; } else btDeviceList.Visibility = ViewStates.Gone; };
                RunOnUiThread(go5);
            }
        }
        /// <summary>
        /// Filters the complex spinner entries by a case-insensitive substring of the typed text
        /// and shows the matches with their count; for example, "park" matches "North Park (42)".
        /// Empty text or no match hides the results.
        /// </summary>
        public void ComplexSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (srchLock == false)
            {
                srchLock = true;
                if (this.searchList == null)
                {
                    this.searchList = new List<String>();
                }
                else
                    this.searchList.Clear();
                string searchTerm = this.complexSearchEdit.Text;
                // With empty search text the loop is skipped, so the list stays empty and the
                // results area is hidden below.
                if (searchTerm.Length > 0)
                    for (int i = 0; i < complexSpin.Count; i++)
                    {
                        if (complexSpin.GetItemAtPosition(i).ToString().ToUpper().Contains(searchTerm.ToUpper()))
                            this.searchList.Add(complexSpin.GetItemAtPosition(i).ToString());
                    }

                if (this.searchList.Count > 0)
                {
                    if (searchListView.Adapter != null)
                    {
                        searchListView.Adapter.Dispose();
                        searchListView.Adapter = null;
                    }
                    searchListView.Adapter = new ComplexesListAdapter(this, this.searchList);
                    this.searchResultLabel.Visibility = ViewStates.Visible;
                    this.searchListView.Visibility = ViewStates.Visible;
                    this.searchResultLabel.Text = "Search Results - (" + this.searchList.Count.ToString() + ")";
                }
                else
                {
                    this.searchResultLabel.Visibility = ViewStates.Gone;
                    this.searchListView.Visibility = ViewStates.Gone;
                }
                srchLock = false;
            }
        }
        /// <summary>
        /// Finds the spinner entry whose text equals the clicked result and selects it; the match
        /// is on the full "name (id)" text, so the first equal entry wins.
        /// </summary>
        public void SearchList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int index = e.Position;
            string selectedComplex = searchList[index];
            for (int i = 0; i < complexSpin.Count; i++)
            {
                if (complexSpin.GetItemAtPosition(i).ToString() == selectedComplex)
                {
                    complexSpin.SetSelection(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Connects to the device picked from the list, running the blocking Connect on a worker
        /// task while the rest of the handler stays on the UI thread.
        /// </summary>
        public async void DeviceListItem_Click(object sender, AdapterView.ItemClickEventArgs e)
        {
            int index = e.Position;
            // The row position indexes deviceList directly, which matches because the list adapter
            // was built from deviceList in the same order.
            device = deviceList[index];
            this.btDeviceList.Visibility = ViewStates.Gone;

            if (device == null)
            {
                this.resText.Text = "BT Loader not found.";
            }
            else
            {
                this.resText.Text = this.device.Name + " found. Connecting...";
                Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                try
                {
                    _socket = device.CreateRfcommSocketToServiceRecord(uuid);
                    if (!_socket.IsConnected)
                    {
                        await Task.Run(() => _socket.Connect());
                    }
                    if (_socket.IsConnected)
                    {
                        this.resText.Text = this.device.Name + " connected.";
                        this.btStatusPic.SetImageResource(Resource.Drawable.bt_connected);
                        this.btStatusPic.Visibility = ViewStates.Visible;
                        this.buttonBT.Visibility = ViewStates.Gone;
                        this.bluetoothPaired = true;

                        if (receiverThread == null)
                        {
                            receiverThread = new System.Threading.Thread(new ThreadStart(this.PortRxer));    //start receiver thread
                            receiverThread.IsBackground = true;
                            receiverThread.Start();
                        }
                    }
                }
                catch
                {
                    this.resText.Text = "Unable to connect to " + this.device.Name;
                    this.btStatusPic.SetImageResource(Resource.Drawable.bt_alert);
                    this.btStatusPic.Visibility = ViewStates.Visible;
                    // On failure the picker is shown again only on the remote list, so the user
                    // can choose another device.
                    if (busyWith == Stage.RemoteView)
                    {
                        this.btDeviceList.Visibility = ViewStates.Visible;
                    }
                    else
                        this.btDeviceList.Visibility = ViewStates.Gone;
                }
            }
        }
        /// <summary>
        /// Requires all three fields to be non-empty, saves or clears the remembered login, then,
        /// if a network is available, fetches the user record and the list of complexes the user
        /// can access. Each step stops with a toast if the previous reply is missing or malformed.
        /// </summary>
        public async void LoginButton_Click(Object sender, EventArgs e)
        {
            if (userNameEdit.Text.Length >= 1 && combCodeEdit.Text.Length >= 1 && passwordEdit.Text.Length >= 1)
            {
                //hide soft keyboard
                InputMethodManager mgr = GetSystemService(Context.InputMethodService) as InputMethodManager;
                if (CurrentFocus != null)
                {
                    mgr.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
                }
                //handle remember me check box
                if (this.rememberMe.Checked == true)
                {
                    // A new LoginClass gets id -1 when none was loaded; unticking the box stores
                    // empty credentials with "false" instead of deleting the record.
                    if (this.logins == null)
                        this.logins = new LoginClass(-1, this.userNameEdit.Text, this.combCodeEdit.Text, this.passwordEdit.Text, "true");
                    else
                    {
                        this.logins.RememberMe = "true";
                        this.logins.Username = this.userNameEdit.Text;
                        this.logins.CombCode = this.combCodeEdit.Text;
                        this.logins.Password = this.passwordEdit.Text;
                    }
                }
                else
                {
                    if (this.logins == null)
                        this.logins = new LoginClass(-1, "", "", "", "false");
                    else
                    {
                        this.logins.RememberMe = "false";
                        this.logins.Username = "";
                        this.logins.CombCode = "";
                        this.logins.Password = "";
                    }
                }
                // The login is saved before the network check, so the remember-me choice is kept
                // even when there is no connection and no request is made.
                LoginRepository.SaveLogin(this.logins);

                //is wifi or gsm connected
                if (BackendComms.HaveNetworkConnection(this))
                {
                    ProgressDialog mypbd;
                    mypbd = new ProgressDialog(this);
                    mypbd.SetMessage("Processing Login");
                    mypbd.Show();
                                        
                    Globals.username = userNameEdit.Text;
                    Globals.combcode = combCodeEdit.Text;
                    Globals.password = passwordEdit.Text;
                    // The credential string username@combcode:password goes through
                    // StringToBase64String on every backend call; the same three Globals values
                    // are reused by later requests.
                    string results = await BackendComms.DoAsyncGet(BackendComms.defaultUrl + "/users/" + Globals.username + "@" + Globals.combcode, BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
                    //proceed
                    if (!BackendComms.postError)
                    {
                        // Only the first id, organisation_id, active and user_role_id elements are
                        // read; the reply must contain "<user>" and end with "</user>" before it
                        // is parsed.
                        if (results.Contains("<user>") && results.EndsWith("</user>"))
                        {
                            XmlDocument document = new XmlDocument();
                            document.LoadXml(results);
                            XmlNode id_node = document.GetElementsByTagName("id")[0];
                            XmlNode org_node = document.GetElementsByTagName("organisation_id")[0];
                            XmlNode act_node = document.GetElementsByTagName("active")[0];
                            XmlNode urole_node = document.GetElementsByTagName("user_role_id")[0];
                            this.myUser = new UserData();
                            this.myUser.user_id = id_node.InnerText;
                            this.myUser.organisation_id = org_node.InnerText;
                            this.myUser.user_active = act_node.InnerText;
                            this.myUser.user_role_id = urole_node.InnerText;
                            // Only the exact text "true" counts as active; any other value stops
                            // at the "Not an active user profile." toast.
                            if (myUser.user_active == "true")
                            {
                                this.loginButton.Visibility = ViewStates.Gone;
                                this.userNameEdit.Visibility = ViewStates.Gone;
                                this.combCodeEdit.Visibility = ViewStates.Gone;
                                this.passwordEdit.Visibility = ViewStates.Gone;
                                this.rememberMe.Visibility = ViewStates.Gone;
                                FindViewById<TextView>(Resource.Id.username).Visibility = ViewStates.Gone;
                                FindViewById<TextView>(Resource.Id.combcode).Visibility = ViewStates.Gone;
                                FindViewById<TextView>(Resource.Id.password).Visibility = ViewStates.Gone;
                                Toast.MakeText(this, "Login Successful.", ToastLength.Short).Show();

                                //Ok lets check for complexes, quick set new message
                                if (mypbd.IsShowing == true)
                                {
                                    mypbd.Cancel();
                                    mypbd.SetMessage("Retrieving Complex Info");
                                    mypbd.Show();
                                }
                                results = await BackendComms.DoAsyncGet(BackendComms.defaultUrl + "/tokens/users/" + myUser.user_id + "/organisations/TRIGGER_MANAGER", BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
                                //proceed
                                if (!BackendComms.postError)
                                {
                                    // The organisation reply must end with "</organisations>"; the
                                    // id and display_name lists are then paired by index, so the
                                    // nth id is taken to belong to the nth display name.
                                    if (results.EndsWith("</organisations>"))
                                    {
                                        XmlDocument document1 = new XmlDocument();
                                        document1.LoadXml(results);
                                        XmlNodeList resultsNL1 = document1.GetElementsByTagName("id");
                                        XmlNodeList resultsNL2 = document1.GetElementsByTagName("display_name");
                                        int count = resultsNL1.Count;
                                        List<Organisations> orgs = new List<Organisations>(count);
                                        for (int i = 0; i < count; i++)
                                        {
                                            orgs.Add(new Organisations { org_id = resultsNL1[i].InnerText, display_name = resultsNL2[i].InnerText });
                                        }
                                        // Sorting by display name before building the labels makes
                                        // each "name (id)" entry keep its own id;
                                        // ComplexContinue_Click later splits that text at its last
                                        // space.
                                        orgs.Sort(delegate (Organisations y, Organisations z) { return string.Compare(y.display_name, z.display_name); });
                                        string[] selectionlist = new string[count];
                                        for (int i = 0; i < orgs.Count; i++)
                                        {
                                            selectionlist[i] = orgs[i].display_name + " (" + orgs[i].org_id + ")";
                                        }
                                        this.complexText = FindViewById<TextView>(Resource.Id.complexText);
                                        this.complexText.Visibility = ViewStates.Visible;
                                        this.complexSpin = FindViewById<Spinner>(Resource.Id.complexSpin);
                                        ArrayAdapter<string> spinnerArrayAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, selectionlist);
                                        spinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                                        this.complexSpin.Adapter = spinnerArrayAdapter;
                                        this.complexSpin.Visibility = ViewStates.Visible;
                                        this.complexContinueButton = FindViewById<Button>(Resource.Id.complexContinue);
                                        this.complexContinueButton.Visibility = ViewStates.Visible;
                                        this.complexContinueButton.Click += ComplexContinue_Click;
                                        // The search box is offered only when there is more than
                                        // one complex to choose from.
                                        if (orgs.Count > 1)
                                        {
                                            this.complexSearchLabel.Visibility = ViewStates.Visible;
                                            this.complexSearchEdit.Visibility = ViewStates.Visible;
                                        }
                                        // Moving to ComplexSelect changes the Back key and the
                                        // Bluetooth controls for later steps.
                                        busyWith = Stage.ComplexSelect;
                                    }
                                    else
                                        Toast.MakeText(this, "Invalid reply received.", ToastLength.Long).Show();
                                }
                                else
                                    Toast.MakeText(this, "Invalid reply received.", ToastLength.Long).Show();
                            }
                            else
                                Toast.MakeText(this, "Not an active user profile.", ToastLength.Long).Show();
                        }
                        else
                            Toast.MakeText(this, "Invalid reply received.", ToastLength.Long).Show();
                    }
                    else
                        Toast.MakeText(this, results, ToastLength.Long).Show();
                    // The dialog is closed here on every path that showed it, including the
                    // failure toasts above.
                    if (mypbd.IsShowing == true)
                    {
                        mypbd.Cancel();
                        mypbd.Dispose();
                        mypbd = null;
                    }
                }                
            }
        }
        /// <summary>
        /// Loads the chosen complex's remotes, triggers and units in three sequential requests,
        /// links each remote to a unit description, and switches the screen to the remote list. The
        /// continue button stays disabled while loading and is enabled again if any request fails.
        /// </summary>
        public async void ComplexContinue_Click(Object sender, EventArgs e)
        {
            this.complexContinueButton.Enabled = false;
            InputMethodManager mgr = GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (CurrentFocus != null)
            {
                mgr.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            var item = this.complexSpin.SelectedItem.ToString();
            // Splits the spinner text at its last space: "North Park (42)" gives the name "North
            // Park" and the rest " (42)", which loses its brackets and spaces to become "42".
            string complexName = item.Substring(0, item.LastIndexOf(' '));
            string complexID = item.Substring(complexName.Length);
            complexID = complexID.Replace("(", "");
            complexID = complexID.Replace(")", "");
            complexID = complexID.Trim();
            Globals.orgID = complexID;

            ProgressDialog mypbd = new ProgressDialog(this);
            mypbd.SetMessage("Retrieving Remote Information");
            mypbd.Show();
            
            //get remote info.
            string results = await BackendComms.DoAsyncGet(BackendComms.defaultUrl + "/organisations/" + Globals.orgID + "/remotes", BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
            if (!BackendComms.postError)
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(results);
                // The three tag lists are paired by position to build each remote, so the nth id,
                // description and serial_number are taken to belong together.
                System.Xml.XmlNodeList resultsNL = document.GetElementsByTagName("id");
                System.Xml.XmlNodeList resultsNL1 = document.GetElementsByTagName("description");
                System.Xml.XmlNodeList resultsNL2 = document.GetElementsByTagName("serial_number");
                int count = resultsNL.Count;
                Globals.remotesList = new List<Remotes>(count);
                for (int i = 0; i < count; i++)
                {
                    Globals.remotesList.Add(new Remotes
                    {
                        id = resultsNL[i].InnerText,
                        description = resultsNL1[i].InnerText,
                        serial_number = resultsNL2[i].InnerText,
                        unit_description = ""
                    });
                }
                // Same numeric sort of descriptions as in OnActivityResult, so the list order
                // stays the same after adds and edits.
                Globals.remotesList.Sort(delegate (Remotes y, Remotes z) { return Convert.ToInt32(y.description).CompareTo(Convert.ToInt32(z.description)); });

                results = await BackendComms.DoAsyncGet(BackendComms.defaultUrl + "/organisations/" + complexID + "/triggers", BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
                if (!BackendComms.postError)
                { 
                    System.Xml.XmlDocument document1 = new System.Xml.XmlDocument();
                    document1.LoadXml(results);
                    System.Xml.XmlNodeList resultsNL5 = document1.GetElementsByTagName("id");
                    System.Xml.XmlNodeList resultsNL6 = document1.GetElementsByTagName("type_of");
                    System.Xml.XmlNodeList resultsNL7 = document1.GetElementsByTagName("trigger_order");
                    System.Xml.XmlNodeList resultsNL8 = document1.GetElementsByTagName("description");
                    System.Xml.XmlNodeList resultsNL9 = document1.GetElementsByTagName("data");
                    System.Xml.XmlNodeList resultsNL10 = document1.GetElementsByTagName("receives_sms");
                    System.Xml.XmlNodeList resultsNL11 = document1.GetElementsByTagName("unit_id");
                    System.Xml.XmlNodeList resultsNL12 = document1.GetElementsByTagName("changed");
                    Globals.triggersList = new List<Triggers>();
                    for (int i = 0; i < resultsNL5.Count; i++)
                    {
                        // Only triggers whose type_of is exactly "Remote" are kept; their data
                        // field holds the serial number that the remote join below and
                        // DeleteRemote compare against.
                        if (resultsNL6[i].InnerText == "Remote")
                        {
                            Globals.triggersList.Add(new Triggers
                            {
                                id = resultsNL5[i].InnerText,
                                type_of = resultsNL6[i].InnerText,
                                trigger_order = resultsNL7[i].InnerText,
                                description = resultsNL8[i].InnerText,
                                data = resultsNL9[i].InnerText,
                                receives_sms = resultsNL10[i].InnerText,
                                unit_id = resultsNL11[i].InnerText,
                                changed = resultsNL12[i].InnerText
                            });
                        }
                    }
                    results = await BackendComms.DoAsyncGet(BackendComms.defaultUrl + "/organisations/" + complexID + "/units", BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
                    if (!BackendComms.postError)
                    {
                        XmlDocument document2 = new XmlDocument();
                        document2.LoadXml(results);
                        XmlNodeList resultsNL13 = document2.GetElementsByTagName("id");
                        XmlNodeList resultsNL14 = document2.GetElementsByTagName("trigger_config_template_id");
                        XmlNodeList resultsNL15 = document2.GetElementsByTagName("res_code");
                        XmlNodeList resultsNL16 = document2.GetElementsByTagName("email");
                        XmlNodeList resultsNL17 = document2.GetElementsByTagName("description");
                        Globals.unitsList = new List<Units>(resultsNL13.Count);
                        for (int i = 0; i < resultsNL13.Count; i++)
                        {
                            Globals.unitsList.Add(new Units
                            {
                                id = resultsNL13[i].InnerText,
                                trigger_config_template_id = resultsNL14[i].InnerText,
                                res_code = resultsNL15[i].InnerText,
                                email = resultsNL16[i].InnerText,
                                description = resultsNL17[i].InnerText
                            });
                        }
                        // For each unit, each of its triggers points to a remote through the
                        // trigger's data matching the remote's serial_number, and that remote gets
                        // the unit's description; a remote with no matching trigger keeps the
                        // empty unit_description set above.
                        for(int i = 0; i < Globals.unitsList.Count; i++)
                        {
                            for(int j = 0; j < Globals.triggersList.Count; j++)
                            {
                                if(Globals.triggersList[j].unit_id == Globals.unitsList[i].id)
                                {
                                    for(int k = 0; k < Globals.remotesList.Count; k++)
                                    {
                                        if(Globals.remotesList[k].serial_number == Globals.triggersList[j].data)
                                        {
                                            Globals.remotesList[k].unit_description = Globals.unitsList[i].description;
                                        }
                                    }
                                }
                            }
                        }
                        TextView complexHeader = FindViewById<TextView>(Resource.Id.complexText0);
                        complexHeader.Text = complexName;
                        complexHeader.Visibility = ViewStates.Visible;
                        FindViewById<TableLayout>(Resource.Id.remotesContainer).Visibility = ViewStates.Visible;
                        // The search adapter and list exist only if a search was run, so they are
                        // cleared together to start fresh on a later return to complex selection.
                        if (this.searchListView.Adapter != null)
                        {
                            this.searchListView.Adapter.Dispose();
                            this.searchListView.Adapter = null;
                            this.searchList.Clear();
                            this.searchList = null;
                        }
                        this.searchResultLabel.Visibility = ViewStates.Gone;
                        this.searchListView.Visibility = ViewStates.Gone;
                        this.complexContinueButton.Visibility = ViewStates.Gone;
                        this.complexSpin.Visibility = ViewStates.Gone;
                        this.complexText.Visibility = ViewStates.Gone;
                        this.complexSearchLabel.Visibility = ViewStates.Gone;
                        this.complexSearchEdit.Visibility = ViewStates.Gone;
                        if(this.remotesListView == null)
                        {
                            this.remotesListView = FindViewById<ListView>(Resource.Id.remotesList);
                        }
                        if (remotesListView.Adapter != null)
                        {
                            remotesListView.Adapter.Dispose();
                            remotesListView.Adapter = null;
                        }
                        remotesListView.Adapter = new RemoteListAdapter(this, Globals.remotesList);
                        remotesListView.Visibility = ViewStates.Visible;
                        // Registering both views lets a long press on a remote open Delete or
                        // Edit, and lets OnKeyUp open resText's Select Complex or Exit menu.
                        RegisterForContextMenu(remotesListView);
                        RegisterForContextMenu(resText);
                        // From here on PortRxer acts on received frames.
                        this.canAcceptRemotes = true;
                        busyWith = Stage.RemoteView;
                        // If the startup connect did not succeed, the control matching the number
                        // of bonded devices is shown now that the user is on the remote list.
                        if (!this.bluetoothPaired)
                        {
                            if (deviceList.Count == 1)
                            {
                                this.buttonBT.Visibility = ViewStates.Visible;
                            }
                            else if (deviceList.Count > 1)
                            {
                                this.btDeviceList.Visibility = ViewStates.Visible;
                            }
                        }
                    }
                    else
                    {
                        this.complexContinueButton.Enabled = true;
                        Toast.MakeText(this, results, ToastLength.Short).Show();
                    }
                }
                else
                {
                    this.complexContinueButton.Enabled = true;
                    Toast.MakeText(this, results, ToastLength.Short).Show();
                }
            }
            else
            {
                this.complexContinueButton.Enabled = true;
                Toast.MakeText(this, results, ToastLength.Short).Show();
            }
            if (mypbd.IsShowing == true)
            {
                mypbd.Cancel();
                mypbd.Dispose();
            }
        }
        /// <summary>
        /// Builds one of two menus: long-pressing a remote row stores its row id and offers Delete
        /// (0), Edit (1) or Nothing (2); any other view, in practice resText opened from the Back
        /// key, offers Select Complex (3) or Exit (4).
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            if (v == remotesListView)
            {
                AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)menuInfo;
                // The row id is used as the position in Globals.remotesList, which matches because
                // RemoteListAdapter is built over that same list.
                indexOfListViewItem = (int)info.Id;
                menu.SetHeaderIcon(17301652);
                menu.SetHeaderTitle("Do what with this remote?");
                menu.Add(0, 0, 0, "Delete");
                menu.Add(0, 1, 1, "Edit");
                menu.Add(0, 2, 2, "Nothing");
            }
            else
            {
                menuInfo = new AdapterView.AdapterContextMenuInfo(v, 0, 0);
                menu.Add(0, 3, 3, "Select Complex");
                menu.Add(0, 4, 4, "Exit");
            }
            base.OnCreateContextMenu(menu, v, menuInfo);
        }
        /// <summary>
        /// Handles the items from OnCreateContextMenu; item 2 (Nothing) falls to the base handler
        /// and does nothing here.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case 0:
                    DeleteRemote();
                    return true;
                case 1:
                    Android.Content.Intent intent = new Android.Content.Intent(this, typeof(AddRemoteActivity));
                    // The form is told this is an edit by the "MODIFIED|" prefix followed by the
                    // serial number, in the same way PortRxer sends "NEW|" for an unseen remote.
                    intent.PutExtra("FirstData", "MODIFIED|" + Globals.remotesList[indexOfListViewItem].serial_number);
                    StartActivityForResult(intent, EDIT_REMOTE);
                    return true;
                // Returns from the remote list to complex selection: Bluetooth controls are hidden
                // again, the spinner is reset to its first entry, the search is cleared, and
                // context menus are unregistered so Back opens the options menu instead.
                case 3:
                    if (!this.bluetoothPaired)
                    {
                        if (deviceList.Count == 1)
                        {
                            this.buttonBT.Visibility = ViewStates.Gone;
                        }
                        else if (deviceList.Count > 1)
                        {
                            this.btDeviceList.Visibility = ViewStates.Gone;
                        }
                    }
                    FindViewById<TextView>(Resource.Id.complexText0).Visibility = ViewStates.Gone;
                    FindViewById<TableLayout>(Resource.Id.remotesContainer).Visibility = ViewStates.Gone;
                    if (this.searchListView.Adapter != null)
                    {
                        this.searchListView.Adapter.Dispose();
                        this.searchListView.Adapter = null;
                        this.searchList.Clear();
                        this.searchList = null;
                    }
                    this.searchResultLabel.Visibility = ViewStates.Gone;
                    this.searchListView.Visibility = ViewStates.Gone;
                    this.complexContinueButton.Visibility = ViewStates.Visible;
                    this.complexContinueButton.Enabled = true;
                    this.complexSpin.Visibility = ViewStates.Visible;
                    this.complexSpin.SetSelection(0);
                    this.complexText.Visibility = ViewStates.Visible;
                    if (this.complexSpin.Count > 1)
                    {
                        this.complexSearchLabel.Visibility = ViewStates.Visible;
                        this.complexSearchEdit.Visibility = ViewStates.Visible;
                        this.complexSearchEdit.Text = "";
                    }
                    if (remotesListView.Adapter != null)
                    {
                        remotesListView.Adapter.Dispose();
                        remotesListView.Adapter = null;
                    }
                    remotesListView.Visibility = ViewStates.Gone;
                    UnregisterForContextMenu(remotesListView);
                    UnregisterForContextMenu(resText);
                    // Left true, so frames keep being accepted while the user is back on complex
                    // selection.
                    this.canAcceptRemotes = true;
                    busyWith = Stage.ComplexSelect;
                    return true;
                case 4:
                    Finish();
                    return true;
                default:
                    return base.OnContextItemSelected(item);
            }
        }
        /// <summary>
        /// Id 1 is the Exit item added in OnCreateOptionsMenu; id 0 is accepted but has no action.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem mitem)
        {
            switch (mitem.ItemId)
            {
                case 0:
                    return true;
                case 1:
                    Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(mitem);
            }
        }
        /// <summary>
        /// Sends a DELETE for the remote at indexOfListViewItem and, if the reply contains "OK",
        /// removes it locally together with the first trigger whose data equals its serial number,
        /// then rebuilds the list adapter.
        /// </summary>
        public async void DeleteRemote()
        {
            ProgressDialog mypbd = new ProgressDialog(this);
            mypbd.SetMessage("Deleting Remote");
            mypbd.Show();

            string results = await BackendComms.DoAsyncDelete(BackendComms.defaultUrl + "/remotes/" + Globals.remotesList[indexOfListViewItem].id, BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
            if (!BackendComms.postError)
            {
                if (results.Contains("OK"))
                {
                    // The trigger is found before the remote is removed, because the search needs
                    // the remote's serial number from the list.
                    int triggerIndex = -1;
                    for (int i = 0; i < Globals.triggersList.Count; i++)
                    {
                        if (Globals.triggersList[i].data == Globals.remotesList[indexOfListViewItem].serial_number)
                        {
                            triggerIndex = i;
                            break;
                        }
                    }
                    // The message is built before RemoveAt, while the index still points at the
                    // deleted remote.
                    resText.Text = "Remote " + Globals.remotesList[indexOfListViewItem].serial_number + " deleted successfully";
                    Globals.remotesList.RemoveAt(indexOfListViewItem);
                    indexOfListViewItem = -1;
                    if (remotesListView.Adapter != null)
                    {
                        remotesListView.Adapter.Dispose();
                        remotesListView.Adapter = null;
                    }
                    remotesListView.Adapter = new RemoteListAdapter(this, Globals.remotesList);
                    if (triggerIndex > -1)
                    {
                        Globals.triggersList.RemoveAt(triggerIndex);
                    }
                }
                else
                    Toast.MakeText(this, results, ToastLength.Short).Show();
            }
            else
                Toast.MakeText(this, results, ToastLength.Short).Show();
            if (mypbd.IsShowing == true)
            {
                mypbd.Cancel();
                mypbd.Dispose();
            }
        }
        /// <summary>
        /// Wraps one asynchronous read so that any exception becomes a count of 0; PortRxer treats
        /// 0 as a lost link and ends its loop.
        /// </summary>
        public static async Task<int> ReadFromSocket(BluetoothSocket skt, byte[] bfr, int pos, int len)
        {
            int inCount;
            try
            {
                inCount = await skt.InputStream.ReadAsync(bfr, pos, len);
            }
            catch
            {
                inCount = 0;                
            }
            return inCount;
        }
        /// <summary>
        /// Reads the socket until the link fails or portRxerState leaves 1, feeding each byte to
        /// the frame state machine. A frame whose checksum matches yields a serial number that
        /// either opens AddRemoteActivity or reports a duplicate. The parser state persists across
        /// reads, so a frame may be split between socket reads.
        /// </summary>
        public async void PortRxer()
        {
            int inCount = 0;
            PacketState currentState = PacketState.start;
            string serialNum = "";
            string values = "";
            if (_socket.IsConnected)
            {
                do
                {
                    try
                    {
                        // Reads into the free part of the buffer; since inCount is reset to 0
                        // after each parse pass, every read can fill up to all 32 bytes.
                        int readCount = await ReadFromSocket(_socket, this.rxBuffer, inCount, this.rxBuffer.Length - inCount);
                        inCount += readCount;
                        if (readCount == 0) { break; }     //the link is gone: the read failed or the stream ended
                    }
                    catch
                    {
                        if (_socket.IsConnected)
                        {
                            _socket.Close();
                        }
                    }
                    // Each byte is appended to values as hex text, and the start state resets it,
                    // so it holds the bytes of the current frame.
                    if (inCount >= 1)
                    {
                        for (int j = 0; j < inCount; j++)
                        {
                            values += rxBuffer[j].ToString("X") + " - ";
                            switch (currentState)
                            {
                                case PacketState.start:
                                    {
                                        // Any byte other than 0x5A is skipped while searching for
                                        // a frame start; finding it seeds the checksum and clears
                                        // the serial and trace text.
                                        if (this.rxBuffer[j] == 0x5A)
                                        {
                                            currentState++;
                                            chk = 0x5A;
                                            serialNum = "";
                                            values = "5A - ";
                                        }
                                        break;
                                    }
                                case PacketState.headerA:
                                    {
                                        // A wrong header byte drops back to the start search; that
                                        // byte is not checked again as a possible 0x5A.
                                        if (this.rxBuffer[j] == 0xEB)
                                        {
                                            currentState++;
                                            chk ^= this.rxBuffer[j];
                                        }
                                        else
                                            currentState = PacketState.start;
                                        break;
                                    }
                                case PacketState.headerB:
                                    {
                                        if (this.rxBuffer[j] == 0x0D)
                                        {
                                            currentState++;
                                            chk ^= this.rxBuffer[j];
                                        }
                                        else
                                            currentState = PacketState.start;
                                        break;
                                    }
                                // The count byte goes into the checksum but is not used for the
                                // length; the layout is fixed by the states.
                                case PacketState.numOfBytes:
                                    {
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.EIF1:      //eif1
                                    {
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        // Keeps only bit 0x10 of EIF1, read later as the
                                        // low-battery flag when the frame is reported.
                                        batStatus = (byte)(rxBuffer[j] & 0x10);
                                        break;
                                    }
                                case PacketState.EIF2:      //eif2
                                    {
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.SNF1:
                                    {
                                        // The serial is built from SNF1 to SNF3 with each later
                                        // byte put in front, so bytes 0x34, 0x12, 0x00 give
                                        // "001234", which parses below as 4660; SNF4 is only added
                                        // to the checksum.
                                        serialNum = rxBuffer[j].ToString("X2");
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.SNF2:
                                    {
                                        serialNum = rxBuffer[j].ToString("X2") + serialNum;
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.SNF3:
                                    {
                                        serialNum = rxBuffer[j].ToString("X2") + serialNum;
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.SNF4:
                                    {
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.BIF:
                                    {
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.CHCV1:
                                    {
                                        currentState++;
                                        chk ^= this.rxBuffer[j];
                                        break;
                                    }
                                case PacketState.CHCV2:
                                    {
                                        // The frame counts only if the XOR of every byte from 0x5A
                                        // through CHCV1 equals this last byte; with or without a
                                        // match, the parser returns to the start state below.
                                        if (chk == this.rxBuffer[j])
                                        {
                                            if (canAcceptRemotes == true)
                                            {
                                                //got one
                                                int iSerno = Convert.ToInt32(serialNum.ToUpper(), 16);
                                                //check if not duplicate
                                                bool dupremote = false;
                                                int index = 0;
                                                // Duplicate check against the current list by exact
                                                // decimal string; when found, index is left at that
                                                // row so the list can scroll to it.
                                                for(index = 0; index < Globals.remotesList.Count; index++)
                                                {
                                                    if (Globals.remotesList[index].serial_number == iSerno.ToString())
                                                    {
                                                        dupremote = true;
                                                        break;
                                                    }
                                                }
                                                if (!dupremote)
                                                {
                                                    // While a form for one new remote is open, frames
                                                    // for other unknown serials are dropped rather than
                                                    // queued.
                                                    if (this.busyWithRemote == false)
                                                    {
                                                        this.busyWithRemote = true;
                                                        //new remote
                                                        Action go = () =>
                                                        {
                                                            // The intent and toast must be created on the UI
                                                            // thread, so they run in this action; resText is set
                                                            // to the bare serial so OnActivityResult can build
                                                            // its "added" message from it.
                                                            if ((batStatus & 0x10) == 0x10)
                                                            {
                                                                Toast.MakeText(this, "Remote battery low.", ToastLength.Long).Show();
                                                            }
                                                            this.resText.Text = iSerno.ToString();
                                                            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(AddRemoteActivity));
                                                            intent.PutExtra("FirstData", "NEW|" + iSerno.ToString());
                                                            StartActivityForResult(intent, ADD_REMOTE);
                                                        };
                                                        RunOnUiThread(go);
                                                    }
                                                }
                                                else
                                                {
                                                    // A known serial only produces a message, with the
                                                    // battery warning appended if the bit is set, and
                                                    // scrolls the list to the matching row.
                                                    string prompt = iSerno.ToString() + " Already exists.";
                                                    if ((batStatus & 0x10) == 0x10)
                                                    {
                                                        prompt += " Remote battery low.";
                                                    }
                                                    Action go1 = () =>
                                                    {
                                                        this.resText.Text = prompt;
                                                        Toast.MakeText(this, prompt, ToastLength.Short).Show();
                                                        this.remotesListView.SmoothScrollToPosition(index);
                                                    };
                                                    RunOnUiThread(go1);
                                                }
                                            }
                                        }
                                        currentState = PacketState.start;
                                        break;
                                    }
                            }
                        }
                        // Every byte of this read has been fed to the state machine, so the next
                        // read starts at the beginning of the buffer.
                        inCount = 0;
                    }
                } while (portRxerState == 1);
                //close port
                try
                {
                    // Runs after the loop ends, whether from a failed read or from portRxerState
                    // being changed; the result of the close is shown in resText either way.
                    _socket.Close();
                    RunOnUiThread(() => { this.resText.Text = "Socket Closed"; });
                }
                catch (System.Exception bpcex)
                {
                    RunOnUiThread(() => { this.resText.Text = bpcex.Message; });    //read error
                }
            }
        }
    }
}
