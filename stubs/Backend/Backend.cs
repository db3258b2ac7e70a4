// Stands in for the remotes backend (REST, XML bodies, HTTP Basic auth "username@combcode:password"):
// serves the requests the app makes, on 127.0.0.1, from a data file that it changes in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Backend
{
    public class Server : IDisposable
    {
        // what each kind of record shows of itself, in this order
        static readonly Dictionary<string, string> fields = new Dictionary<string, string>
        {
            { "user", "id organisation_id active user_role_id" },
            { "organisation", "id display_name" },
            { "remote", "id description serial_number" },
            { "unit", "id trigger_config_template_id res_code email description" },
            { "trigger", "id type_of trigger_order description data receives_sms unit_id changed" }
        };

        readonly HttpListener listener = new HttpListener();

        public Server(string dataFile, int port)
        {
            Data = XElement.Load(dataFile);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public XElement Data { get; }

        static void Main(string[] args)
        {
            var port = 8080;
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    data = args[i + 1];
            }
            new Server(data, port);
            Console.WriteLine("Remotes backend stand-in on http://127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;     // closed
                }
                var status = 200;
                string body;
                lock (Data)
                    body = Answer(context.Request, ref status);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.KeepAlive = false;
                context.Response.StatusCode = status;
                context.Response.ContentType = status == 200 ? "application/xml" : "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Answer(HttpListenerRequest request, ref int status)
        {
            var login = Login(request.Headers["Authorization"]);
            if (login == null)
            {
                status = 401;
                return "Invalid username, comb code or password.";
            }
            var route = request.HttpMethod + " " + Uri.UnescapeDataString(request.Url.AbsolutePath);
            var found = Match(route, "^GET /users/(.+)$");
            if (found != null)
            {
                var user = Data.Elements("user").FirstOrDefault(u => Name(u) == found[0]);
                return user == null ? NotFound(ref status) : Show(user).ToString(SaveOptions.DisableFormatting);
            }
            found = Match(route, "^GET /tokens/users/(\\d+)/organisations/TRIGGER_MANAGER$");
            if (found != null)
            {
                var user = Find("user", found[0]);
                return user == null ? NotFound(ref status) : List("organisations", Data.Elements("organisation").Where(o => ((string)user.Attribute("manages")).Split(' ').Contains(Id(o))));
            }
            found = Match(route, "^(GET|POST) /organisations/(\\d+)/(remotes|triggers|units)$");
            if (found != null && Find("organisation", found[1]) != null)
            {
                var units = Data.Elements("unit").Where(u => (string)u.Attribute("organisation_id") == found[1]).ToList();
                if (found[0] == "POST")
                    return found[2] == "remotes" ? Add(request, "remote", new XAttribute("organisation_id", found[1])) : NotFound(ref status);
                if (found[2] == "units")
                    return List("units", units);
                if (found[2] == "triggers")
                    return List("triggers", Data.Elements("trigger").Where(t => units.Any(u => Id(u) == (string)t.Attribute("unit_id"))));
                return List("remotes", Data.Elements("remote").Where(r => (string)r.Attribute("organisation_id") == found[1]));
            }
            found = Match(route, "^POST /units/(\\d+)/triggers$");
            if (found != null && Find("unit", found[0]) != null)
                return Add(request, "trigger", new XAttribute("unit_id", found[0]), new XAttribute("receives_sms", "false"), new XAttribute("changed", "false"));
            found = Match(route, "^DELETE /remotes/(\\d+)$");
            var remote = found == null ? null : Find("remote", found[0]);
            if (remote == null)
                return NotFound(ref status);
            // the remote's triggers go with it
            Data.Elements("trigger").Where(t => (string)t.Attribute("data") == (string)remote.Attribute("serial_number")).Remove();
            remote.Remove();
            return "OK";
        }

        // the user whose "username@combcode:password" the Basic auth header carries
        XElement Login(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
                return null;
            var credentials = Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6)));
            var colon = credentials.IndexOf(':');
            return colon < 0 ? null : Data.Elements("user").FirstOrDefault(u =>
                Name(u) == credentials.Substring(0, colon) && (string)u.Attribute("password") == credentials.Substring(colon + 1));
        }

        // a new record of the posted kind, with the fields the body gives; answers its address
        string Add(HttpListenerRequest request, string kind, params XAttribute[] owner)
        {
            XElement posted;
            using (var reader = new StreamReader(request.InputStream))
                posted = XDocument.Parse(reader.ReadToEnd()).Root;
            var id = Data.Elements(kind).Select(e => (int)e.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
            var record = new XElement(kind, new XAttribute("id", id), owner);
            foreach (var field in fields[kind].Split(' ').Where(f => record.Attribute(f) == null))
                record.SetAttributeValue(field, (string)posted.Element(field));
            Data.Add(record);
            return new XElement("url", request.Url.GetLeftPart(UriPartial.Authority) + "/" + kind + "s/" + id + ".xml").ToString();
        }

        XElement Find(string kind, string id)
        {
            return Data.Elements(kind).FirstOrDefault(e => Id(e) == id);
        }

        static string[] Match(string route, string pattern)
        {
            var match = Regex.Match(route, pattern);
            return match.Success ? match.Groups.Cast<Group>().Skip(1).Select(g => g.Value).ToArray() : null;
        }

        static string Id(XElement record)
        {
            return (string)record.Attribute("id");
        }

        static string Name(XElement user)
        {
            return (string)user.Attribute("username") + "@" + (string)user.Attribute("combcode");
        }

        static string NotFound(ref int status)
        {
            status = 404;
            return "Not found.";
        }

        static XElement Show(XElement record)
        {
            return new XElement(record.Name, fields[record.Name.LocalName].Split(' ').Select(f => new XElement(f, (string)record.Attribute(f))));
        }

        // a list ends with its closing tag even when it is empty
        static string List(string name, IEnumerable<XElement> records)
        {
            return new XElement(name, records.Select(Show), "").ToString(SaveOptions.DisableFormatting);
        }
    }
}
