using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace TeslaCoreForms.Tests
{
    /// <summary>
    /// Runs the phone (stubs/Device) as its own process with its own data folder and drives the app
    /// through its typed commands.
    /// </summary>
    public sealed class DeviceSession : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();
        private int _marks;
        private readonly bool _ownsFolder;

        public string DataFolder { get; }
        public string Documents => Path.Combine(DataFolder, "Documents");

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "TeslaCoreForms.slnx")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <param name="locale">the phone's language, e.g. de_DE.UTF-8 (comma decimals)</param>
        public DeviceSession(string ownerApiAddress = null, string dataFolder = null, string locale = null)
        {
            _ownsFolder = dataFolder == null;
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "teslacore-test-" + Guid.NewGuid().ToString("N"));
            string config = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(RepoRoot, "stubs", "Device", "bin", config, "net10.0", "Device.dll")}\" --data \"{DataFolder}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            if (ownerApiAddress != null)
                psi.Environment["OWNER_API_ADDRESS"] = ownerApiAddress;
            if (locale != null)
                psi.Environment["LC_ALL"] = locale;
            _process = Process.Start(psi);
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) { _lines.Add(e.Data); Monitor.PulseAll(_lines); } };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) { _lines.Add("[stderr] " + e.Data); Monitor.PulseAll(_lines); } };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            WaitFor("[device] started", 30);
        }

        public string Output { get { lock (_lines) return string.Join("\n", _lines); } }

        public int LineCount { get { lock (_lines) return _lines.Count; } }

        /// <summary>Sends one command and returns what it printed (up to a marker command's answer).</summary>
        public string Send(string command)
        {
            string mark = "mark" + (++_marks);
            int from = LineCount;
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.WriteLine(mark);
            _process.StandardInput.Flush();
            string end = "unknown command: " + mark;
            WaitFor(end, 30, from);
            lock (_lines)
            {
                var got = _lines.Skip(from).TakeWhile(l => l != end).Where(l => !l.StartsWith("[")).ToList();
                return string.Join("\n", got);
            }
        }

        public string Show() => Send("show");

        /// <summary>Waits until a line printed after line 'from' contains the text.</summary>
        public string WaitFor(string text, int seconds, int from = 0)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            lock (_lines)
            {
                while (true)
                {
                    string hit = _lines.Skip(from).FirstOrDefault(l => l.Contains(text));
                    if (hit != null)
                        return hit;
                    TimeSpan left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        Assert.Fail($"no '{text}' within {seconds} s; output:\n" + string.Join("\n", _lines));
                    Monitor.Wait(_lines, left);
                }
            }
        }

        /// <summary>Sends show until the screen holds the text.</summary>
        public string ShowUntil(string text, int seconds)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                string screen = Show() + "\n";
                if (screen.Contains(text))
                    return screen;
                if (DateTime.Now > until)
                    Assert.Fail($"screen never showed '{text}'; last screen:\n{screen}\noutput:\n{Output}");
                Thread.Sleep(300);
            }
        }

        /// <summary>Signs in through the login dialog and waits for the first car on the Tops tab.</summary>
        public string SignIn(string email, string password)
        {
            ShowUntil("== LoginDialog ==", 20);
            Send("type Loginname " + email);
            Send("type Password " + password);
            Send("tap OK");
            return ShowUntil("Label Vin: 5YJ", 20);
        }

        /// <summary>Wakes both cars (so both have data and traces), signs in and returns the current car's VIN.</summary>
        public string SignInOnline(OwnerApi.OwnerApiServer server)
        {
            foreach (string id in new[] { "1492931337155540", "2252185042117360" })
                Post(server, "api/1/vehicles/" + id + "/wake_up");
            string vin = Vin(SignIn(server.Email, server.Password));
            ShowUntil("Label Status: online", 20);
            ShowUntil("Label SoftwareVersion: 20", 10);
            return vin;
        }

        /// <summary>What happens to the car outside the app: a command from elsewhere or the world's endpoints.</summary>
        public static string Post(OwnerApi.OwnerApiServer server, string path, string json = "")
        {
            using var hc = new System.Net.Http.HttpClient();
            hc.DefaultRequestHeaders.Add("Authorization", "Bearer " + server.Token);
            var resp = hc.PostAsync(server.Address + path, new System.Net.Http.StringContent(json)).Result;
            return resp.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The stand-in's data file with a change, written to a temporary file.</summary>
        public static string DataFile(Action<Newtonsoft.Json.Linq.JObject> change)
        {
            var data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(OwnerApi.OwnerApiServer.DefaultDataFile));
            change(data);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            return file;
        }

        /// <summary>The line of the screen that starts with the text.</summary>
        public static string Line(string screen, string start) => screen.Split('\n').First(l => l.StartsWith(start));

        /// <summary>The VIN the Tops tab shows: the current car.</summary>
        public static string Vin(string screen) => screen.Split('\n').First(l => l.StartsWith("Label Vin: ")).Substring(11);

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.StandardInput.WriteLine("quit");
                    if (!_process.WaitForExit(3000))
                        _process.Kill(true);
                }
            }
            catch (Exception)
            {
            }
            if (_ownsFolder)
                try { Directory.Delete(DataFolder, true); } catch (Exception) { }
        }
    }
}
