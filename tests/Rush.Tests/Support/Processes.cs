// The example (the Unity player's part) and the config server stand-in as their own processes, for
// jobs that need a fresh first launch; and a small HTTP server on 127.0.0.1 for the SDK and
// download tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Rush.Tests
{
    /// <summary>
    /// Starts the Example and ConfigServer programs with dotnet from the test output folder, with
    /// redirected standard streams and optional extra environment variables. FreePort supplies
    /// loopback ports for the config server and for LocalHttp. RunExample turns a
    /// semicolon-separated script into input lines ending with quit and returns everything the
    /// program printed. StartConfigServer checks the server's first output line before returning
    /// its API address. LocalHttp runs an in-process HttpListener on a background thread, records
    /// each request as path and body, and answers through the caller's function.
    /// </summary>
    public static class Processes
    {
        static string Dll(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, name + ".dll");
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and then released for the
            // caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Process Start(string dll, string args, Dictionary<string, string> env = null)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Dll(dll) + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // A null env leaves the environment unchanged.
            foreach (var pair in env ?? new Dictionary<string, string>())
            {
                info.Environment[pair.Key] = pair.Value;
            }
            return Process.Start(info);
        }

        // Runs the example on a save folder with the typed commands; its whole output.
        public static string RunExample(string saveDir, string commands, Dictionary<string, string> env = null, int timeoutSeconds = 90)
        {
            using (Process process = Start("Example", "\"" + saveDir + "\"", env))
            {
                var output = new StringBuilder();
                // Both handlers append to one builder under a lock because they run on separate
                // threads; error lines mix in with output lines in arrival order.
                process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
                process.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // "a; b;c" becomes three lines; quit ends the program, and closing the input ends
                // its reading.
                process.StandardInput.Write(commands.Replace("; ", "\n").Replace(";", "\n") + "\nquit\n");
                process.StandardInput.Close();
                if (!process.WaitForExit(timeoutSeconds * 1000))
                {
                    process.Kill();
                    throw new TimeoutException("the example did not finish: " + output);
                }
                // The call without a timeout also waits for the asynchronous readers to drain, so
                // the returned text is complete.
                process.WaitForExit();
                lock (output)
                {
                    return output.ToString();
                }
            }
        }

        // The config server stand-in on a free port of 127.0.0.1; its API address.
        public static Process StartConfigServer(string appDataFile, out string apiUrl)
        {
            int port = FreePort();
            Process server = Start("ConfigServer", port + " \"" + appDataFile + "\"");
            // Readiness is judged by the first output line beginning with "ConfigServer on"; a
            // null line means the output closed first.
            string first = server.StandardOutput.ReadLine();
            if (first == null || !first.StartsWith("ConfigServer on"))
            {
                server.Kill();
                throw new InvalidOperationException("ConfigServer did not start: " + first + server.StandardError.ReadToEnd());
            }
            apiUrl = "http://127.0.0.1:" + port + "/api";
            return server;
        }
    }

    // Answers each request with answer(path, body); a null answer is never sent (the request hangs
    // until Dispose).
    public sealed class LocalHttp : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Func<string, string, string> _answer;
        /// <summary>
        /// Each entry is the path, a space, then the body; Serve adds entries from its own thread,
        /// so all access is locked.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        public LocalHttp(Func<string, string, string> answer)
        {
            _answer = answer;
            int port = Processes.FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener, GetContext throws, and that ends the loop.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (Requests)
                {
                    Requests.Add(context.Request.Url.AbsolutePath + " " + body);
                }
                string answer = _answer(context.Request.Url.AbsolutePath, body);
                if (answer == null)
                {
                    continue;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                // The body is sent even with status 500, and the 500 case in SaltrTests expects
                // that text to begin its failure message.
                context.Response.StatusCode = answer.StartsWith("500") ? 500 : 200;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public int Count(string text)
        {
            lock (Requests)
            {
                // Matches text anywhere in either the path or the body.
                return Requests.FindAll(r => r.Contains(text)).Count;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
