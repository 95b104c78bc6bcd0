// A small working replacement of the note service that the app logs in to and syncs with: it keeps
// notes per account in memory and answers what the app's callers send and read. POST api/login with
// base64 of email=...&password=... answers a token; api2/index lists an account's notes a page at a
// time through a mark; api2/data/KEY reads a note; POST api2/data creates one and POST api2/data/KEY
// updates it. Every api2 call carries auth and email in its query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace NoteServer
{
    public class Note
    {
        public string key { get; set; }
        public int deleted { get; set; }
        public double modifydate { get; set; }
        public double createdate { get; set; }
        public int syncnum { get; set; }
        public int version { get; set; }
        public int minversion { get; set; }
        public string sharekey { get; set; }
        public string publishkey { get; set; }
        public List<string> systemtags { get; set; }
        public List<string> tags { get; set; }
        public string content { get; set; }
    }

    public class Server : IDisposable
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };
        private readonly HttpListener listener = new HttpListener();
        private readonly int pageLength;
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, HashSet<string>> tokens = new Dictionary<string, HashSet<string>>();
        private readonly Dictionary<string, List<Note>> notes = new Dictionary<string, List<Note>>();

        /// <summary>Where each request is logged with the status it got; null logs nothing.</summary>
        public System.IO.TextWriter Log { get; set; }

        /// <param name="prefix">the address to answer on, such as http://127.0.0.1:8080/</param>
        /// <param name="pageLength">how many notes an index page holds when the call gives no length</param>
        /// <param name="accounts">email:password for each account</param>
        public Server(string prefix, int pageLength, IEnumerable<string> accounts)
        {
            this.pageLength = pageLength;
            foreach (string account in accounts)
            {
                string[] parts = account.Split(new[] { ':' }, 2);
                passwords[parts[0]] = parts[1];
                tokens[parts[0]] = new HashSet<string>();
                notes[parts[0]] = new List<Note>();
            }
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:8080/";
            int page = 100;
            var accounts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls")
                    prefix = args[++i].TrimEnd('/') + "/";
                else if (args[i] == "--page")
                    page = int.Parse(args[++i]);
                else
                    accounts.Add(args[i]);
            }
            var server = new Server(prefix, page, accounts) { Log = Console.Out };
            server.Start();
            Console.WriteLine("note server on " + prefix + " for " + string.Join(", ", accounts.Select(a => a.Split(':')[0])));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    lock (notes)
                        Answer(context);
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (var reader = new System.IO.StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            int status = 200;
            string reply = "";
            try
            {
                reply = Route(request.HttpMethod, request.Url.AbsolutePath.Trim('/'), HttpUtility.ParseQueryString(request.Url.Query), body);
            }
            catch (ReplyException e)
            {
                status = e.Status;
                reply = e.Message;
            }
            catch (Exception e) when (e is JsonException || e is FormatException)
            {
                status = 400;
                reply = e.Message;
            }
            if (Log != null)
                Log.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private class ReplyException : Exception
        {
            public ReplyException(int status, string message) : base(message)
            {
                Status = status;
            }

            public int Status { get; private set; }
        }

        private string Route(string method, string path, System.Collections.Specialized.NameValueCollection query, string body)
        {
            if (method == "POST" && path == "api/login")
                return Login(body);
            string email = query["email"];
            if (email == null || !tokens.ContainsKey(email) || !tokens[email].Contains(query["auth"] ?? ""))
                throw new ReplyException(401, "not logged in");
            List<Note> account = notes[email];
            if (method == "GET" && path == "api2/index")
                return Index(account, query["length"], query["mark"]);
            if (path == "api2/data" && method == "POST")
                return Save(account, null, body);
            if (path.StartsWith("api2/data/"))
            {
                string key = path.Substring("api2/data/".Length);
                if (method == "POST")
                    return Save(account, key, body);
                Note note = account.FirstOrDefault(n => n.key == key) ?? throw new ReplyException(404, "no note " + key);
                return JsonSerializer.Serialize(note, Json);
            }
            throw new ReplyException(404, "no such call");
        }

        private string Login(string body)
        {
            var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim())));
            string email = form["email"];
            string password;
            if (email == null || !passwords.TryGetValue(email, out password) || password != form["password"])
                throw new ReplyException(401, "wrong e-mail or password");
            string token = Guid.NewGuid().ToString("N");
            tokens[email].Add(token);
            return token;
        }

        private string Index(List<Note> account, string length, string mark)
        {
            int size = length == null ? pageLength : int.Parse(length);
            int from = mark == null ? 0 : int.Parse(mark);
            List<Note> page = account.Skip(from).Take(size).Select(n => new Note
            {
                key = n.key, deleted = n.deleted, modifydate = n.modifydate, createdate = n.createdate,
                syncnum = n.syncnum, version = n.version, minversion = n.minversion, sharekey = n.sharekey,
                publishkey = n.publishkey, systemtags = n.systemtags, tags = n.tags,
            }).ToList();
            string next = from + size < account.Count ? (from + size).ToString() : null;
            return JsonSerializer.Serialize(new { count = page.Count, data = page, mark = next }, Json);
        }

        private string Save(List<Note> account, string key, string body)
        {
            Note sent = JsonSerializer.Deserialize<Note>(body);
            Note note;
            if (key == null)
            {
                note = new Note { key = Guid.NewGuid().ToString("N"), minversion = 1, content = "" };
                account.Add(note);
            }
            else
                note = account.FirstOrDefault(n => n.key == key) ?? throw new ReplyException(404, "no note " + key);
            note.syncnum++;
            if (sent.content != null && sent.content != note.content)
            {
                note.content = sent.content;
                note.version++;
            }
            note.deleted = sent.deleted;
            note.modifydate = sent.modifydate;
            note.createdate = sent.createdate;
            note.tags = sent.tags ?? new List<string>();
            note.systemtags = sent.systemtags ?? new List<string>();
            return JsonSerializer.Serialize(note, Json);
        }
    }
}
