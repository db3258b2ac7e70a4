/*
 * An Android screen for adding a remote, or editing one, identified by a serial number, and
 * optionally tying it to a unit through a trigger. OnCreate reads a "FUNCTION|serial" intent extra
 * and fills the form from the shared Globals lists. Update_Click validates the form and saves
 * through BackendComms. An edit first deletes the old remote and its trigger, then posts the
 * remote as new and, when units exist, posts a trigger for the chosen unit. The local Globals
 * lists are updated to mirror each successful call. A search box filters the unit spinner's
 * entries into a list, and tapping a match selects that unit in the spinner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace BlueLoader
{
    [Activity(Label = "Add Remote", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AddRemoteActivity : Activity
    {
        Button updateButton;
        Button cancelButton;
        EditText remoteNumberEdit;
        Spinner unitNoSpinner;
        TextView searchLabel;
        EditText unitNumberSearchEdit;
        ListView unitNumberSearchListview;
        /// <summary>
        /// Matches from the last unit search, shared with SearchList_ItemClick so a tapped position
        /// maps back to its unit text.
        /// </summary>
        List<string> searchList;
        /// <summary>
        /// Static, so the re-entry guard in UnitSearch_TextChanged is shared by every instance of
        /// this activity.
        /// </summary>
        static bool srchLock = false;
        /// <summary>
        /// "NEW" or "MODIFIED" from the intent; Update_Click switches it to "NEW" once the old
        /// remote has been deleted.
        /// </summary>
        string function = "";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.AddRemote);

            updateButton = FindViewById<Button>(Resource.Id.addRemoteUpdateButton);
            updateButton.Click += new EventHandler(Update_Click);
            cancelButton = FindViewById<Button>(Resource.Id.addRemoteCancelButton);
            cancelButton.Click += new EventHandler(Cancel_Click);
            remoteNumberEdit = FindViewById<EditText>(Resource.Id.addRemoteRemoteNumberEdit);
            unitNoSpinner = FindViewById<Spinner>(Resource.Id.addRemoteUnitNumberSpinner);
            // The spinner entries follow unitsList order, so spinner position j is unitsList index
            // j, which the edit branch relies on when it calls SetSelection(j).
            var unitSources = new string[Globals.unitsList.Count];
            for (int i = 0; i < Globals.unitsList.Count; i++)
            {
                unitSources[i] = Globals.unitsList[i].description;
            }
            // With no units the spinner and its label are hidden; Update_Click then sends an empty
            // unit and posts no trigger.
            if (Globals.unitsList.Count > 0)
            {
                var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, unitSources);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                unitNoSpinner.Adapter = adapter;
            }
            else
            {
                unitNoSpinner.Visibility = ViewStates.Gone;
                FindViewById<TextView>(Resource.Id.addRemoteUnitNoLabel).Visibility = ViewStates.Gone;
            }
            unitNumberSearchEdit = FindViewById<EditText>(Resource.Id.addRemoteUnitNumberSearchEdit);
            unitNumberSearchEdit.TextChanged += new EventHandler<global::Android.Text.TextChangedEventArgs>(UnitSearch_TextChanged);
            unitNumberSearchListview = FindViewById<ListView>(Resource.Id.addRemoteUnitNumberSearchList);
            unitNumberSearchListview.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(SearchList_ItemClick);
            searchLabel = FindViewById<TextView>(Resource.Id.addRemoteSearchHeader);

            // The extra has the form "FUNCTION|serial": element 0 picks add or edit, and element 1
            // is the serial shown read-only below.
            var firstData = Intent.GetStringExtra("FirstData").Split('|');
            function = firstData[0];
            if (function == "MODIFIED")
            {
                this.SetTitle(Resource.String.edit_remote);
                for (int i = 0; i < Globals.remotesList.Count; i++)
                {
                    // Remotes are matched by serial number, and unitsList is matched by
                    // description because remotes store only unit_description.
                    if (Globals.remotesList[i].serial_number == firstData[1])
                    {
                        remoteNumberEdit.Text = Globals.remotesList[i].description;
                        for (int j = 0; j < Globals.unitsList.Count; j++)
                        {
                            if (Globals.unitsList[j].description == Globals.remotesList[i].unit_description)
                            {
                                unitNoSpinner.SetSelection(j);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            else if (function == "NEW")
            {
                this.SetTitle(Resource.String.add_remote);
                int remoteNo = 0;
                // The default number is one more than the last remote's description; the list is
                // kept sorted by number, so a last entry of "7" gives "8", and an empty list gives
                // "1".
                if (Globals.remotesList.Count > 0) { remoteNo = Convert.ToInt32(Globals.remotesList[Globals.remotesList.Count - 1].description); }
                remoteNumberEdit.Text = (++remoteNo).ToString();
            }
            FindViewById<TextView>(Resource.Id.addRemoteSerNoReadOnly).Text = firstData[1];
        }

        public async void Update_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the backend calls run, and every early return
            // re-enables it.
            updateButton.Enabled = false;
            var inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            if (CurrentFocus != null) { inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways); }
            String remoteNo = remoteNumberEdit.Text;
            // SelectedItem is read only when units exist, because the spinner has no adapter
            // otherwise.
            String newUnitNo = Globals.unitsList.Count > 0 ? unitNoSpinner.SelectedItem.ToString() : "";
            String serno = FindViewById<TextView>(Resource.Id.addRemoteSerNoReadOnly).Text;
            if (remoteNo.Length == 0)
            {
                Toast.MakeText(this, "Remote number required.", ToastLength.Long).Show();
                updateButton.Enabled = true;
                return;
            }
            for (int i = 0; i < Globals.remotesList.Count; i++)
            {
                // The remote being edited is skipped by comparing serials, so keeping its own
                // number is not a duplicate.
                if (remoteNo == Globals.remotesList[i].description && serno != Globals.remotesList[i].serial_number)
                {
                    Toast.MakeText(this, "Duplicate remote number not allowed.", ToastLength.Long).Show();
                    updateButton.Enabled = true;
                    return;
                }
            }
            String idv = "0";

            int remoteToDelete = -1, triggerToDelete = -1;
            // An edit is a delete followed by a fresh add, so the old id and the matching list
            // indexes are gathered here first.
            if (function == "MODIFIED")
            {
                //get remote id
                for (int i = 0; i < Globals.remotesList.Count; i++)
                {
                    if (serno == Globals.remotesList[i].serial_number)
                    {
                        idv = Globals.remotesList[i].id;
                        remoteToDelete = i;
                        break;
                    }
                }
                //get trigger of the remote
                for (int i = 0; i < Globals.triggersList.Count; i++)
                {
                    // A trigger belongs to a remote when its data holds the remote's serial
                    // number.
                    if (Globals.triggersList[i].data == Globals.remotesList[remoteToDelete].serial_number)
                    {
                        triggerToDelete = i;
                        break;
                    }
                }
            }
            ProgressDialog mypbd = new ProgressDialog(this);
            mypbd.SetMessage(function == "NEW" ? "Adding Remote" : "Editing Remote");
            mypbd.Show();

            if (function == "MODIFIED")
            {
                // The credential string username@combcode:password is passed through
                // StringToBase64String before it goes with the request.
                var deleteResponse = await BackendComms.DoAsyncDelete(BackendComms.defaultUrl + "/remotes/" + idv,
                    BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password));
                // Success needs both a clear BackendComms.postError flag and "OK" somewhere in the
                // response body.
                if (!BackendComms.postError && deleteResponse.Contains("OK"))
                {
                    Globals.remotesList.RemoveAt(remoteToDelete);
                    if (triggerToDelete > -1) { Globals.triggersList.RemoveAt(triggerToDelete); }
                    function = "NEW";       //the remote is gone from the backend: a second Update adds it anew
                }
                else
                {
                    Toast.MakeText(this, deleteResponse, ToastLength.Long).Show();
                    if (mypbd.IsShowing) { mypbd.Cancel(); mypbd.Dispose(); }
                    updateButton.Enabled = true;
                    return;
                }
            }

            // SecurityElement.Escape replaces XML special characters so user text cannot break the
            // element structure. The id is "0" for a new remote and the old id on an edit.
            String payload = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                             "<remote><status>NEW</status><id>" + SecurityElement.Escape(idv) + "</id><serial_number>" + SecurityElement.Escape(serno) + "</serial_number>" +
                             "<description>" + SecurityElement.Escape(remoteNumberEdit.Text) + "</description></remote>";
            String postResponse = await BackendComms.DoAsyncPost(BackendComms.defaultUrl + "/organisations/" + Globals.orgID + "/remotes",
                BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password), payload);
            // A created resource is recognised by its ".xml</url>" suffix in the response.
            if (!BackendComms.postError && postResponse.Contains(".xml</url>"))
            {
                // Everything after the last "remotes/" is kept, then the final 10 characters (the
                // length of ".xml</url>") are dropped, so a response ending "remotes/42.xml</url>"
                // yields "42".
                idv = postResponse.Substring(postResponse.LastIndexOf("remotes/") + 8);
                idv = idv.Substring(0, idv.Length - 10);
                Globals.remotesList.Add(
                    new Remotes()
                    {
                        id = idv,
                        serial_number = FindViewById<TextView>(Resource.Id.addRemoteSerNoReadOnly).Text,
                        description = remoteNumberEdit.Text,
                        unit_description = newUnitNo
                    });
                //sort remotes by number
                Globals.remotesList.Sort((y, z) => Convert.ToInt32(y.description).CompareTo(Convert.ToInt32(z.description)));
                if (Globals.unitsList.Count > 0)
                {
                    // After a successful delete function is already "NEW", so on both paths this
                    // message reads "Adding Trigger".
                    if (mypbd.IsShowing)
                    {
                        mypbd.Cancel();
                        mypbd.SetMessage(function == "NEW" ? "Adding Trigger" : "Editing Trigger");
                        mypbd.Show();
                    }
                    // The unit id is found by matching the spinner text to a unit description, and
                    // it stays empty if none matches.
                    String unitID = "";
                    for (int j = 0; j < Globals.unitsList.Count; j++)
                    {
                        if (Globals.unitsList[j].description == newUnitNo)
                        {
                            unitID = Globals.unitsList[j].id;
                            break;
                        }
                    }
                    payload = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                               "<trigger><type_of>Remote</type_of><trigger_order>" + SecurityElement.Escape(remoteNumberEdit.Text) + "</trigger_order>" +
                               "<description>" + SecurityElement.Escape(remoteNumberEdit.Text) + "</description>" +
                               "<data>" + SecurityElement.Escape(FindViewById<TextView>(Resource.Id.addRemoteSerNoReadOnly).Text) + "</data></trigger>";
                    // The trigger takes the remote number as both its order and its description,
                    // and the serial as its data, matching how triggers are found at the edit
                    // step.
                    postResponse = await BackendComms.DoAsyncPost(BackendComms.defaultUrl + "/units/" + unitID + "/triggers",
                    BackendComms.StringToBase64String(Globals.username + "@" + Globals.combcode + ":" + Globals.password), payload);
                    if (!BackendComms.postError && postResponse.Contains(".xml</url>"))
                    {
                        // Same id extraction as for the remote, with "triggers/" being 9
                        // characters long.
                        idv = postResponse.Substring(postResponse.LastIndexOf("triggers/") + 9);
                        idv = idv.Substring(0, idv.Length - 10);
                        Globals.triggersList.Add(
                            new Triggers()
                            {
                                id = idv,
                                type_of = "Remote",
                                trigger_order = remoteNumberEdit.Text,
                                description = remoteNumberEdit.Text,
                                data = FindViewById<TextView>(Resource.Id.addRemoteSerNoReadOnly).Text,
                                receives_sms = "false",
                                unit_id = unitID,
                                changed = "false"
                            });
                    }
                }
                // The result is Ok whether or not the trigger post succeeded, since only the
                // remote post is checked before this point.
                SetResult(Result.Ok);
                Finish();
            }
            else
            {
                Toast.MakeText(this, postResponse, ToastLength.Long).Show();
                updateButton.Enabled = true;
            }
            // The progress dialog is dismissed on both the success and the failure path of the
            // remote post.
            if (mypbd.IsShowing) { mypbd.Cancel(); mypbd.Dispose(); }
        }

        public void Cancel_Click(object sender, EventArgs e)
        {
            SetResult(Result.Canceled);
            Finish();
        }

        public void UnitSearch_TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            // Calls that arrive while a search is still running are ignored.
            if (!srchLock)
            {
                srchLock = true;
                if (searchList == null) { searchList = new List<string>(); }
                else { searchList.Clear(); }
                string searchTerm = unitNumberSearchEdit.Text;
                // An empty search term leaves searchList empty, which hides the result list below.
                if (searchTerm.Length > 0)
                {
                    for (int i = 0; i < unitNoSpinner.Count; i++)
                    {
                        // Matching is a case-insensitive substring test done by upper-casing both
                        // sides, so "a1" matches "Unit A12".
                        if (unitNoSpinner.GetItemAtPosition(i).ToString().ToUpper().Contains(searchTerm.ToUpper()))
                        { searchList.Add(unitNoSpinner.GetItemAtPosition(i).ToString()); }
                    }
                }
                if (searchList.Count > 0)
                {
                    // The previous adapter is disposed before a new one is built over the
                    // refreshed list.
                    if (unitNumberSearchListview.Adapter != null) { unitNumberSearchListview.Adapter.Dispose(); unitNumberSearchListview.Adapter = null; }
                    unitNumberSearchListview.Adapter = new UnitNumberListAdapter(this, searchList);
                    unitNumberSearchListview.Visibility = ViewStates.Visible;
                    searchLabel.Text = "Unit Number Search - (" + searchList.Count.ToString() + ")";
                }
                else
                {
                    unitNumberSearchListview.Visibility = ViewStates.Gone;
                    searchLabel.Text = "Unit Number Search";
                }
                srchLock = false;
            }
        }

        public void SearchList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int position = e.Position;
            // The adapter was built over searchList itself, so the clicked position indexes it
            // directly.
            String selectedUnit = searchList[position];
            for (int i = 0; i < unitNoSpinner.Count; i++)
            {
                // The first spinner entry with identical text is selected, so duplicate
                // descriptions resolve to the earliest one.
                if (unitNoSpinner.GetItemAtPosition(i).ToString() == selectedUnit)
                {
                    unitNoSpinner.SetSelection(i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A plain list adapter over the unit search matches, with rows striped by position.
    /// </summary>
    class UnitNumberListAdapter : BaseAdapter<string>
    {
        List<string> items;
        Activity context;
        public UnitNumberListAdapter(Activity context, List<string> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// Rows have no stable ids, so the position serves as the id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override string this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            View view = convertView;
            // A recycled convertView is reused, and a row is inflated only when none is supplied.
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.UnitNumberListItem, null);
            // A null or empty item leaves the text view as it was, so a reused row keeps its
            // earlier text.
            if (!string.IsNullOrEmpty(item))
            {
                view.FindViewById<TextView>(Resource.Id.unitNumberNumberlistText).Text = item;
            }
            // Even positions get a gray background with white text, and odd positions get a fixed
            // opaque colour with black text.
            if (position % 2 == 0)
            {
                view.SetBackgroundColor(Android.Graphics.Color.Gray);
                view.FindViewById<TextView>(Resource.Id.unitNumberNumberlistText).SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                view.SetBackgroundColor(Android.Graphics.Color.Argb(255, 219, 132, 26));
                view.FindViewById<TextView>(Resource.Id.unitNumberNumberlistText).SetTextColor(Android.Graphics.Color.Black);
            }
            return view;
        }
    }
}
