// A plain stand-in for the download service that the downloader talks to, which can't be had here.
// It answers the paths of shared/service.md on http://localhost:5080/ from a catalogue folder: one
// subfolder a game title, its files the installers and the files in its extras/ subfolder the extras.
// It checks no signature and no token; only the login path checks the email and password given at start.
//
// dotnet run --project stubs/ApiServer -- CATALOGUE EMAIL PASSWORD [NEWEST-VERSION UPDATE-FILE]

using System.IO.Hashing;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

if (args.Length != 3 && args.Length != 5)
{
    Console.Error.WriteLine("usage: ApiServer CATALOGUE EMAIL PASSWORD [NEWEST-VERSION UPDATE-FILE]");
    return 2;
}

string catalogue = Path.GetFullPath(args[0]);
string email = args[1], password = args[2];
string newestVersion = args.Length == 5 ? args[3] : null;
string updateFile = args.Length == 5 ? Path.GetFullPath(args[4]) : null;
string reports = Path.Combine(Path.GetDirectoryName(catalogue), "reports.txt");
const string BaseUrl = "http://localhost:5080/";

var listener = new HttpListener();
listener.Prefixes.Add(BaseUrl);
listener.Start();
Console.WriteLine($"Serving {catalogue} on {BaseUrl}");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    try
    {
        Answer(context);
        context.Response.Close();
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e.Message);
        context.Response.Abort();
    }
}

void Answer(HttpListenerContext context)
{
    string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
    var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
    string route = path[0] is "download" or "version" or "update" ? path[0] : string.Join("/", path.Take(2));
    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");

    switch (route)
    {
        case "oauth/initialize":
            Text(context, $"oauth_token={Fresh()}&oauth_token_secret={Fresh()}");
            break;
        case "oauth/login":
            if (string.Equals(form["email"], email, StringComparison.OrdinalIgnoreCase) && form["password"] == password)
                Text(context, $"oauth_token={Fresh()}&oauth_verifier={Fresh()}");
            else
                context.Response.StatusCode = 401;
            break;
        case "oauth/token":
            Text(context, $"oauth_token={Fresh()}&oauth_token_secret={Fresh()}");
            break;
        case "user/details":
            Json(context, new { status = "OK", email });
            break;
        case "game/details":
            string[] files = Files(path[2]);
            if (files == null)
                Json(context, new { status = "NotFound" });
            else
                Json(context, new
                {
                    status = "OK",
                    files = files.Select((file, i) => new
                    {
                        number = (i + 1).ToString(),
                        name = Path.GetFileName(file),
                        size = new FileInfo(file).Length,
                        extra = Path.GetFileName(Path.GetDirectoryName(file)) == "extras"
                    })
                });
            break;
        case "downloader/installer" when path.Length == 5 && path[4] == "crc":
            var crc = new Crc32();
            using (FileStream stream = File.OpenRead(GameFile(path[2], path[3])))
            {
                crc.Append(stream);
            }
            Json(context, new { status = "OK", crc = crc.GetCurrentHashAsUInt32().ToString("X8") });
            break;
        case "downloader/file":
        case "downloader/extra":
            string link = GameFile(path[2], path[3]);
            Json(context, new
            {
                status = "OK",
                name = Path.GetFileName(link),
                size = new FileInfo(link).Length,
                url = $"{BaseUrl}download/{Uri.EscapeDataString(path[2])}/{path[3]}"
            });
            break;
        case "download":
            Send(context, GameFile(path[1], path[2]));
            break;
        case "log":
            File.AppendAllText(reports, $"--- {DateTime.Now:u}\ncomment: {form["comment"]}\nreport:\n{form["report"]}\n");
            Text(context, "success");
            break;
        case "version" when path.Length == 2:
            Json(context, new
            {
                status = "OK",
                current_version = new { version = newestVersion ?? path[1], url = BaseUrl + "update/" + Path.GetFileName(updateFile ?? "none") }
            });
            break;
        case "update" when updateFile != null:
            Send(context, updateFile);
            break;
        default:
            context.Response.StatusCode = 404;
            break;
    }
}

// A game's installers, then its extras, each group in name order; null for an unknown title.
string[] Files(string title)
{
    string folder = Path.Combine(catalogue, title);
    if (!Directory.Exists(folder))
        return null;
    string extras = Path.Combine(folder, "extras");
    IEnumerable<string> extraFiles = Directory.Exists(extras) ? Directory.GetFiles(extras).Order(StringComparer.Ordinal) : [];
    return Directory.GetFiles(folder).Order(StringComparer.Ordinal).Concat(extraFiles).ToArray();
}

// File number N (from 1) of a game; throws for an unknown one, which drops the connection.
string GameFile(string title, string number)
{
    return Files(title)[int.Parse(number) - 1];
}

string Fresh()
{
    return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
}

void Text(HttpListenerContext context, string text)
{
    byte[] body = Encoding.UTF8.GetBytes(text);
    context.Response.ContentType = "text/plain; charset=utf-8";
    context.Response.OutputStream.Write(body);
}

void Json(HttpListenerContext context, object value)
{
    byte[] body = JsonSerializer.SerializeToUtf8Bytes(value);
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body);
}

void Send(HttpListenerContext context, string file)
{
    using FileStream stream = File.OpenRead(file);
    context.Response.ContentLength64 = stream.Length;
    stream.CopyTo(context.Response.OutputStream);
}
