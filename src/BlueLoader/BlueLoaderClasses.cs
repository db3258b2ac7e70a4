/*
 * Defines plain record classes for device, user, organisation, remote, trigger and unit data, plus
 * three list adapters that turn lists of them into rows with alternating colours. LoginRepository
 * keeps login rows in a local SQLite file and creates the file and its table on first use.
 * BackendComms checks connectivity, converts to and from base64, and sends GET, DELETE, POST and
 * PUT requests with a Basic authorization header. Each request method returns either the response
 * body or an error text, and sets the shared static postError flag that callers read after
 * awaiting the call. Globals holds session values in static properties that any code can read or
 * replace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Mono.Data.Sqlite;
using Android.Service;
using System.IO;

using System.Net;
using System.Net.Sockets;

using Android.Content.Res;
using System.Threading.Tasks;
using Android.Net;
using Android.Media;

namespace BlueLoader
{
    /// <summary>
    /// Name and identifier of one device row shown by BTListAdapter; either may be null or empty,
    /// in which case that row's TextView is not written.
    /// </summary>
    public class BTDevice_result
    {
        public string deviceName { get; set; }
        public string deviceID { get; set; }
    }
    /// <summary>
    /// Every field is kept as a string, so any numeric or flag meaning is left to the code that
    /// reads it.
    /// </summary>
    public class UserData
    {
        public string user_id { get; set; }
        public string organisation_id { get; set; }
        public string user_active { get; set; }
        public string user_role_id { get; set; }
    }
    public class Organisations
    {
        public string org_id { get; set; }
        public string display_name { get; set; }
    }
    /// <summary>
    /// One remote as listed by RemoteListAdapter; an empty unit_description is shown as "None"
    /// there.
    /// </summary>
    public class Remotes
    {
        public string description { get; set; }
        public string id { get; set; }
        public string serial_number { get; set; }
        public string unit_description { get; set; }
    }
    /// <summary>
    /// Trigger record whose fields, including order and flags, are all strings, so sorting by
    /// trigger_order would compare text, e.g. "10" before "9".
    /// </summary>
    public class Triggers
    {
        public string id { get; set; }
        public string type_of { get; set; }
        public string trigger_order { get; set; }
        public string description { get; set; }
        public string data { get; set; }
        public string receives_sms { get; set; }
        public string unit_id { get; set; }
        public string changed { get; set; }
    }
    public class Units
    {
        public string id { get; set; }
        public string trigger_config_template_id { get; set; }
        public string res_code { get; set; }
        public string email { get; set; }
        public string description { get; set; }
    }
    /// <summary>
    /// Adapts a list of device results to rows of CustomBTDeviceListLayout; it holds the caller's
    /// list itself, so changes to that list appear once the view refreshes.
    /// </summary>
    class BTListAdapter : BaseAdapter<BTDevice_result>
    {
        List<BTDevice_result> items;

        Activity context;
        public BTListAdapter(Activity context, List<BTDevice_result> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// The position doubles as the item id, so ids follow list order and shift when items are
        /// inserted or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override BTDevice_result this[int position]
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

            // A non-null convertView is a recycled row, so every field set below must be written
            // on each call or the old row's value stays.
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.CustomBTDeviceListLayout, null);
            // When the name is empty the text is not set, so a recycled view keeps the name from
            // the row it last showed.
            if (!string.IsNullOrEmpty(item.deviceName))
                view.FindViewById<TextView>(Resource.Id.textViewDeviceName).Text = item.deviceName;

            if (!string.IsNullOrEmpty(item.deviceID))
                view.FindViewById<TextView>(Resource.Id.textViewDeviceID).Text = item.deviceID;

            // Even positions get dark grey (48,48,48) and odd ones black, e.g. position 0 grey, 1
            // black, 2 grey; the colour is set every time because recycled rows carry their old
            // one.
            if ((position % 2) == 0)
                view.SetBackgroundColor(Android.Graphics.Color.Argb(255, 48, 48, 48));
            else
                view.SetBackgroundColor(Android.Graphics.Color.Black);
            return view;
        }

    }

    /// <summary>
    /// Login record; it derives from Java.Lang.Object so it can be handed to Android APIs, and an
    /// Id of -1 marks a record not yet stored, which SaveLogin treats as an insert.
    /// </summary>
    public class LoginClass : Java.Lang.Object
    {
        public long Id { get; set; }
        public string Username { get; set; }
        public string CombCode { get; set; }
        public string Password { get; set; }
        public string RememberMe { get; set; }

        public LoginClass()
        {
            // -1 makes SaveLogin take its INSERT branch for a new record.
            this.Id = -1;
            Username = string.Empty;
            CombCode = string.Empty;
            Password = string.Empty;
            RememberMe = string.Empty;
        }

        public LoginClass(long id, string uname, string ccode, string pwd,string rememberMe)
        {
            this.Id = id;
            this.Username = uname;
            this.CombCode = ccode;
            this.Password = pwd;
            this.RememberMe = rememberMe;
        }
        /// <summary>
        /// Joins all five fields with underscores, e.g. Id 3 with fields "a","b","c","d" gives
        /// "3_a_b_c_d"; a field that itself contains an underscore makes the parts impossible to
        /// split back apart.
        /// </summary>
        public override string ToString()
        {

            return this.Id.ToString() + "_" + this.Username + "_" + this.CombCode + "_" + this.Password+"_"+this.RememberMe;
        }
    }
    /// <summary>
    /// Stores login data in a SQLite file in the personal documents folder, with every connection
    /// opened and disposed within a single call.
    /// </summary>
    class LoginRepository
    {

        /// <summary>
        /// Builds the path from the documents folder and db_file and checks existence before
        /// CreateFile, so the table is created only when the file is new; the connection comes back
        /// closed, so callers must Open it.
        /// </summary>
        private static SqliteConnection GetConnection()
        {

            var documentsPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), db_file);
            var exists = System.IO.File.Exists(documentsPath);
            if (!exists)
            {
                SqliteConnection.CreateFile(documentsPath);
            }
            var connection = new SqliteConnection("Data Source=" + documentsPath);
            // Uses the exists value captured before the file was created; checking again here
            // would find the new file and skip creating the table.
            if (!exists)
            {
                CreateDatabase(connection);
            }
            return connection;
        }

        /// <summary>
        /// Column order here (Id, USERNAME, COMBCODE, PASSWORD, REMEMBERME) is what GetLogin relies
        /// on when it reads columns 0 to 4 by index. The connection is opened and then closed again
        /// so GetConnection can return it unopened.
        /// </summary>
        private static void CreateDatabase(SqliteConnection connection)
        {
            var commandText = "CREATE TABLE LOGIN (Id INTEGER PRIMARY KEY AUTOINCREMENT, USERNAME ntext, COMBCODE ntext, PASSWORD ntext, REMEMBERME ntext);";
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                command.ExecuteNonQuery();
            }
            connection.Close();
        }

        /// <summary>
        /// Returns the first row read as a LoginClass, or null when the table has no rows.
        /// </summary>
        public static LoginClass GetLogin()
        {
            var commandText = "SELECT * FROM LOGIN;";

            using (var connection = GetConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = commandText;
                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is used; with no ORDER BY, which row comes first
                        // among several is up to SQLite.
                        if (reader.Read())
                        {
                            // Column 0 is read as a 32-bit integer and widened to the long Id.
                            return new LoginClass(reader.GetInt32(0), reader.GetString(1), reader.GetString(2), reader.GetString(3),reader.GetString(4));
                        }
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// Inserts when the record has no stored Id yet and updates by Id otherwise, so saving the
        /// same object twice gives one row.
        /// </summary>
        public static void SaveLogin(LoginClass logins)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    if (logins.Id < 0)
                    {
                        command.CommandText = "INSERT INTO LOGIN (USERNAME, COMBCODE, PASSWORD, REMEMBERME) VALUES (@Username, @Combcode, @Password, @RememberMe); SELECT last_insert_rowid();";
                        command.Parameters.AddWithValue("@Username", logins.Username);
                        command.Parameters.AddWithValue("@Combcode", logins.CombCode);
                        command.Parameters.AddWithValue("@Password", logins.Password);
                        command.Parameters.AddWithValue("@RememberMe", logins.RememberMe);
                        // ExecuteScalar returns the value of the last statement, SELECT
                        // last_insert_rowid(), a boxed 64-bit integer, so the cast is to long;
                        // writing it back means the next save of this object updates instead of
                        // inserting.
                        logins.Id = (long)command.ExecuteScalar();
                    }
                    else
                    {
                        // If no row has this Id the UPDATE changes nothing and raises no error.
                        command.CommandText = "UPDATE LOGIN SET USERNAME = @Username, COMBCODE = @Combcode, PASSWORD = @Password, REMEMBERME = @RememberMe WHERE Id = @Id";
                        command.Parameters.AddWithValue("@Id", logins.Id);
                        command.Parameters.AddWithValue("@Username", logins.Username);
                        command.Parameters.AddWithValue("@Combcode", logins.CombCode);
                        command.Parameters.AddWithValue("@Password", logins.Password);
                        command.Parameters.AddWithValue("@RememberMe", logins.RememberMe);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Bare file name combined with the documents folder in GetConnection.
        /// </summary>
        static string db_file = "btloaderlogin.db3";

    }
    class BackendComms
    {
        /// <summary>
        /// Returns true when any network the manager reports with type name "WIFI" or "MOBILE" is
        /// connected; e.g. Wi-Fi down and mobile up gives true, and other type names are ignored.
        /// </summary>
        public static bool HaveNetworkConnection(Context context)
        {
            bool haveConnectedWifi = false;
            bool haveConnectedMobile = false;
            ConnectivityManager connManager = (ConnectivityManager)(context.GetSystemService(Context.ConnectivityService));
            NetworkInfo[] netInfo = connManager.GetAllNetworkInfo();
            foreach (NetworkInfo ni in netInfo)
            {
                if (ni.TypeName.Equals("WIFI"))
                    if (ni.IsConnected)
                        haveConnectedWifi = true;
                if (ni.TypeName.Equals("MOBILE"))
                    if (ni.IsConnected)
                        haveConnectedMobile = true;
            }

            return haveConnectedWifi || haveConnectedMobile;
        }

        /// <summary>
        /// ASCII encoding turns each non-ASCII character into '?', so such text does not round-trip
        /// through StringToBase64DecodeString.
        /// </summary>
        public static String StringToBase64String(string inputString)
        {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(inputString));
        }
        public static String ByteArrayToBase64String(byte[] inArray)
        {
            return Convert.ToBase64String(inArray);
        }
        /// <summary>
        /// Invalid base64 makes FromBase64String throw FormatException here, unlike the byte-array
        /// variant below, which returns null.
        /// </summary>
        public static String StringToBase64DecodeString(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.ASCII.GetString(base64EncodedBytes);
        }
        /// <summary>
        /// Any decoding failure is swallowed and null is returned, so callers must check for null.
        /// </summary>
        public static byte[] StringToBase64DecodeStringByteArray(string base64EncodedData)
        {
            try
            {
                var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
                return base64EncodedBytes;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Shared by all four request methods: each one resets it to false on entry and sets it
        /// true on any error or empty body, so read it after awaiting a call and before starting
        /// another.
        /// </summary>
        static public bool postError = false;
        /// <summary>
        /// The BTLOADER_URL environment variable overrides the built-in address when set.
        /// </summary>
        static public string defaultUrl = System.Environment.GetEnvironmentVariable("BTLOADER_URL") ?? "http://api.loader-service.example";

        /// <summary>
        /// Sends a GET with dat placed after "Basic " unchanged, so dat must already be the encoded
        /// credentials. It returns the body on success, or error text that postError marks as a
        /// failure.
        /// </summary>
        public static async Task<string> DoAsyncGet(string url, string dat)
        {
            postError = false;
            string responseFromServer = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.Accept = "application/xml";
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Headers.Add(HttpRequestHeader.Authorization, "Basic " + dat);
                System.IO.Stream datastream;
                try
                {
                    // A WebException from getting the response is handled here and returns the
                    // server's error body with no "Web Exception : " prefix; the outer handlers
                    // cover failures elsewhere in the try.
                    datastream = (await request.GetResponseAsync()).GetResponseStream();
                }
                catch (WebException ex)
                {
                    //Error Debug
                    var reader = new StreamReader(ex.Response.GetResponseStream());
                    var result = reader.ReadToEnd();
                    postError = true;
                    return result;
                }

                // A null stream leaves responseFromServer empty, which the finally block then
                // marks as an error.
                if (datastream != null)
                {
                    // Open streams
                    StreamReader reader = new StreamReader(datastream);
                    // read back the data 
                    responseFromServer = reader.ReadToEnd();
                    return responseFromServer;
                }
                else
                {
                    return responseFromServer;
                }
            }
            catch (WebException ex)
            {
                postError = true;
                //Error Debug
                if (ex.Response != null)
                {
                    var reader = new StreamReader(ex.Response.GetResponseStream());
                    var result = reader.ReadToEnd();
                    return "Web Exception : " + result;
                }

                return "Web Exception : " + ex.Message;
            }
            catch (Exception ex)
            {
                postError = true;
                return "Exception : " + ex.Message;
            }
            finally
            {
                // An empty body counts as failure even after a successful status, e.g. a reply
                // with no content sets postError to true; on the error paths responseFromServer is
                // still empty, so the flag stays true there too.
                if (responseFromServer == "")
                    postError = true;
            }

        }
        //delete
        public static async Task<string> DoAsyncDelete(string url, string dat)
        {
            // Same flow as DoAsyncGet with the DELETE verb, including the unprefixed error body
            // from the inner catch and the rule that an empty body sets postError.
            postError = false;
            string responseFromServer = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "DELETE";
                request.Accept = "application/xml";
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Headers.Add(HttpRequestHeader.Authorization, "Basic " + dat);
                System.IO.Stream datastream;
                try
                {
                    datastream = (await request.GetResponseAsync()).GetResponseStream();
                }
                catch (WebException ex)
                {
                    //Error Debug
                    var reader = new StreamReader(ex.Response.GetResponseStream());
                    var result = reader.ReadToEnd();
                    postError = true;
                    return result;
                }

                if (datastream != null)
                {
                    // Open streams
                    StreamReader reader = new StreamReader(datastream);
                    // read back the data 
                    responseFromServer = reader.ReadToEnd();
                    return responseFromServer;
                }
                else
                {
                    return responseFromServer;
                }
            }
            catch (WebException ex)
            {
                postError = true;
                //Error Debug
                if (ex.Response != null)
                {
                    var reader = new StreamReader(ex.Response.GetResponseStream());
                    var result = reader.ReadToEnd();
                    return "Web Exception : " + result;
                }

                return "Web Exception : " + ex.Message;
            }
            catch (Exception ex)
            {
                postError = true;
                return "Exception : " + ex.Message;
            }
            finally
            {
                if (responseFromServer == "")
                    postError = true;
            }
        }

        /// <summary>
        /// Sends dat as an XML body with auth in the Basic header; it returns the body on success
        /// or prefixed error text, with postError set on failure.
        /// </summary>
        public static async Task<string> DoAsyncPost(string url, string auth, string dat)
        {
            postError = false;
            string responseFromServer = "";
            try
            {
                // Create POST data and convert it to a byte array.

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Accept = "application/xml";
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Headers.Add(HttpRequestHeader.Authorization, "Basic " + auth);
                string message = dat;
                // An empty body is replaced by one space, so ContentLength becomes 1 instead of 0;
                // a null dat throws here and comes back as "Exception : ..." text.
                if (message.Length == 0) message = " ";
                // ASCII gives one byte per character, so the length equals the character count,
                // e.g. "<a/>" is 4 bytes; non-ASCII characters are sent as '?'.
                byte[] byteArray = Encoding.ASCII.GetBytes(message);

                // Set the ContentType property of the WebRequest. 
                // Set the ContentLength property of the WebRequest to 
                request.ContentLength = byteArray.Length;
                // Headers such as ContentLength and ContentType must be set before the request
                // stream is opened below, because HttpWebRequest rejects header changes once
                // writing starts.
                request.ContentType = "application/xml";
                // Get the request stream.
                System.IO.Stream dataStream = await request.GetRequestStreamAsync();
                // Write the data to the request stream.
                dataStream.Write(byteArray, 0, byteArray.Length);
                // Close the Stream object.
                dataStream.Close();
                // Get the response.
                WebResponse response = await request.GetResponseAsync();
                // The whole body is read before the reader, stream and response are closed in
                // turn.
                System.IO.Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                // read back the data 
                responseFromServer = reader.ReadToEnd();

                reader.Close();
                // Close the Stream object.
                responseStream.Close();
                // Close the response
                response.Close();

                return responseFromServer;
            }
            catch (WebException ex)
            {
                postError = true;
                //Error Debug
                if (ex.Response != null)
                {
                    var reader = new StreamReader(ex.Response.GetResponseStream());
                    var result = reader.ReadToEnd();
                    return "Web Exception : " + result;
                }

                return "Web Exception : " + ex.Message;
            }
            catch (Exception ex)
            {              
                // Any non-web failure, including a null dat, ends here with the message text and
                // postError set.
                postError = true;
                return "Exception : " + ex.Message;
            }
            finally
            {
                if (responseFromServer == "")
                {
                    postError = true;
                }
            }
        }

        /// <summary>
        /// Same flow as DoAsyncPost with the PUT verb: a blank body is sent as one space, text is
        /// ASCII encoded, and an empty reply sets postError.
        /// </summary>
        public static async Task<string> DoAsyncPut(string url, string auth, string dat)
        {
            postError = false;
            string responseFromServer = "";
            try
            {
                // Create PUT data and convert it to a byte array.

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "PUT";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Accept = "application/xml";
                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Headers.Add(HttpRequestHeader.Authorization, "Basic " + auth);
                string message = dat;
                // Same empty-body rule as DoAsyncPost: ContentLength becomes 1 for an empty
                // string.
                if (message.Length == 0) message = " ";
                byte[] byteArray = Encoding.ASCII.GetBytes(message);

                // Set the ContentType property of the WebRequest. 
                // Set the ContentLength property of the WebRequest to 
                request.ContentLength = byteArray.Length;
                request.ContentType = "application/xml";
                // Get the request stream.
                System.IO.Stream dataStream = await request.GetRequestStreamAsync();
                // Write the data to the request stream.
                dataStream.Write(byteArray, 0, byteArray.Length);
                // Close the Stream object.
                dataStream.Close();
                // Get the response.
                WebResponse response = await request.GetResponseAsync();
                System.IO.Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                // read back the data 
                responseFromServer = reader.ReadToEnd();

                reader.Close();
                // Close the Stream object.
                responseStream.Close();
                // Close the response
                response.Close();

                return responseFromServer;
            }
            catch (WebException ex)
            {
                postError = true;
                //Error Debug
                if (ex.Response != null)
                {
                    var reader = new StreamReader(ex.Response.GetResponseStream());
                    var result = reader.ReadToEnd();
                    return "Web Exception : " + result;
                }

                return "Web Exception : " + ex.Message;
            }
            catch (Exception ex)
            {
                postError = true;
                return "Exception : " + ex.Message;
            }
            finally
            {
                if (responseFromServer == "")
                {
                    postError = true;
                }
            }
        }

        /// <summary>
        /// Creates a new player from a raw resource id on each call and starts it, returning at
        /// once without waiting for playback to end.
        /// </summary>
        public static void PlayAlertTone(Context context, int resid)
        {
            MediaPlayer mpa = MediaPlayer.Create(context, resid);
            mpa.Start();
        }
    }
    /// <summary>
    /// Shows plain strings in CustomComplexListLayout rows, using the position as the item id as
    /// BTListAdapter does.
    /// </summary>
    class ComplexesListAdapter : BaseAdapter<string>
    {
        List<string> items;

        Activity context;
        public ComplexesListAdapter(Activity context, List<string> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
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

            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.CustomComplexListLayout, null);

            // An empty string leaves the TextView untouched, so a recycled row keeps its previous
            // text.
            if (!string.IsNullOrEmpty(item))
                view.FindViewById<TextView>(Resource.Id.textViewComplexDisplayName).Text = item;

            // Even rows are grey with white text and odd rows orange (219,132,26) with black text;
            // both colours are set every time so recycled rows don't keep the wrong pair.
            if ((position % 2) == 0)
            {
                view.SetBackgroundColor(Android.Graphics.Color.Gray);
                view.FindViewById<TextView>(Resource.Id.textViewComplexDisplayName).SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                view.SetBackgroundColor(Android.Graphics.Color.Argb(255, 219, 132, 26));
                view.FindViewById<TextView>(Resource.Id.textViewComplexDisplayName).SetTextColor(Android.Graphics.Color.Black);
            }
            return view;
        }

    }

    /// <summary>
    /// Shows each remote's description, serial number and unit in three columns of
    /// CustomRemoteListLayout.
    /// </summary>
    class RemoteListAdapter : BaseAdapter<Remotes>
    {
        List<Remotes> items;

        Activity context;
        public RemoteListAdapter(Activity context, List<Remotes> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Remotes this[int position]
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

            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.CustomRemoteListLayout, null);
            // Description and serial number are only written when non-empty, so recycled rows can
            // keep older values in those two columns.
            if (!string.IsNullOrEmpty(item.description))
                view.FindViewById<TextView>(Resource.Id.textViewRemoteNumber).Text = item.description;

            if (!string.IsNullOrEmpty(item.serial_number))
                view.FindViewById<TextView>(Resource.Id.textViewRemoteSerialNumber).Text = item.serial_number;

            // Unlike the other two columns, an empty unit description is always overwritten with
            // "None", so this column never shows stale text.
            if (!string.IsNullOrEmpty(item.unit_description))
                view.FindViewById<TextView>(Resource.Id.textViewRemoteUnitNo).Text = item.unit_description;
            else
                view.FindViewById<TextView>(Resource.Id.textViewRemoteUnitNo).Text = "None";

            // Same alternating scheme as ComplexesListAdapter, applied to all three TextViews:
            // grey with white text at even positions, orange with black text at odd ones.
            if ((position % 2) == 0)
            {
                view.SetBackgroundColor(Android.Graphics.Color.Gray);
                view.FindViewById<TextView>(Resource.Id.textViewRemoteNumber).SetTextColor(Android.Graphics.Color.White);
                view.FindViewById<TextView>(Resource.Id.textViewRemoteSerialNumber).SetTextColor(Android.Graphics.Color.White);
                view.FindViewById<TextView>(Resource.Id.textViewRemoteUnitNo).SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                view.SetBackgroundColor(Android.Graphics.Color.Argb(255, 219, 132, 26));
                view.FindViewById<TextView>(Resource.Id.textViewRemoteNumber).SetTextColor(Android.Graphics.Color.Black);
                view.FindViewById<TextView>(Resource.Id.textViewRemoteSerialNumber).SetTextColor(Android.Graphics.Color.Black);
                view.FindViewById<TextView>(Resource.Id.textViewRemoteUnitNo).SetTextColor(Android.Graphics.Color.Black);
            }
            return view;
        }
    }

    /// <summary>
    /// Static properties shared by the whole process; nothing here sets them, so each is null until
    /// some code assigns it.
    /// </summary>
    public class Globals
    {
        public static string username { get; set; }
        public static string combcode { get; set; }
        public static string password { get; set; }
        public static string orgID { get; set; }
        public static List<Remotes> remotesList { get; set; }
        public static List<Triggers> triggersList { get; set; }
        public static List<Units> unitsList { get; set; }


    }
}
