// Stand-in for the remote-config (JalteVex) server; the game's real server is not rebuilt.
// Usage: ConfigServer <port> [appDataFile]   (default app data: the shipped JalteVex/AppData.json)
// Listens on http://127.0.0.1:<port>/. A POST is an API call whose JSON body names its "action":
// getAppData answers success with the features and experiments of the app data file (read anew
// on every call), addProperties and heartbeat answer success. A GET serves a file relative to the
// app data file's folder (level contents, e.g. /Levels/GameLevels/0.json). One line per request.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

class ConfigServerMain
{
    static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: ConfigServer <port> [appDataFile]");
            return 1;
        }
        string appDataFile = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "JalteVex", "AppData.json"));
        string root = Path.GetDirectoryName(appDataFile);

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("ConfigServer on http://127.0.0.1:" + port + "/ serving " + appDataFile);

        while (true)
        {
            var context = listener.GetContext();
            var request = context.Request;
            int status = 200;
            string what = request.Url.AbsolutePath;
            byte[] body;
            try
            {
                if (request.HttpMethod == "POST")
                {
                    string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    what = JsonNode.Parse(text)?["action"]?.GetValue<string>() ?? "(no action)";
                    body = Encoding.UTF8.GetBytes(Answer(what, appDataFile).ToJsonString());
                    context.Response.ContentType = "application/json";
                }
                else
                {
                    string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
                    bool found = path.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(path);
                    status = found ? 200 : 404;
                    body = found ? File.ReadAllBytes(path) : Encoding.UTF8.GetBytes("not found");
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + request.HttpMethod + " " + what + " " + status);
        }
    }

    // {"response":[{"success":true, ...}]}, the envelope the SDK reads.
    static JsonObject Answer(string action, string appDataFile)
    {
        var entry = new JsonObject();
        switch (action)
        {
            case "getAppData":
                var appData = JsonNode.Parse(File.ReadAllText(appDataFile));
                entry["success"] = true;
                entry["features"] = appData["features"]?.DeepClone();
                entry["experiments"] = appData["experiments"]?.DeepClone() ?? new JsonArray();
                break;
            case "addProperties":
            case "heartbeat":
                entry["success"] = true;
                break;
            default:
                entry["success"] = false;
                entry["error"] = new JsonObject { ["message"] = "Unknown action " + action };
                break;
        }
        return new JsonObject { ["response"] = new JsonArray(entry) };
    }
}
