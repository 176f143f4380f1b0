using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in, started once on a free port for all tests and stopped after them.</summary>
public sealed class Server : IDisposable
{
    public static string Url;
    /// <summary>
    /// Non-null means the server runs, so a repeated construction returns at once; Dispose resets
    /// it.
    /// </summary>
    static Process process;
    static readonly StringBuilder log = new StringBuilder();

    public Server()
    {
        if (process != null)
            return;
        var root = AppDomain.CurrentDomain.BaseDirectory;
        // Climbs one folder at a time from the test binaries until stubs/server/server.js is found
        // there.
        while (!File.Exists(Path.Combine(root, "stubs/server/server.js")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        // Port 0 lets the OS choose a free port; stopping the listener frees it for the node
        // process, which is told the port through PORT.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var info = new ProcessStartInfo("node", "stubs/server/server.js") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true };
        info.EnvironmentVariables["PORT"] = port.ToString();
        process = Process.Start(info);
        // The handler runs on another thread, hence the lock, which Log takes too.
        process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        Url = "http://127.0.0.1:" + port;
        Game.Until(() => Log.Contains("server stand-in on"), 20);
    }

    public static string Log { get { lock (log) return log.ToString(); } }

    /// <summary>Signs a user up straight through the server's REST API; password is the hash the game would send.</summary>
    public static void CreateUser(string username, string publickey, string password)
    {
        new WebClient().UploadValues(Url + "/app/register/createUser", new NameValueCollection
        {
            { "username", username }, { "email", username + "@example.com" }, { "publickey", publickey }, { "password", password }
        });
    }

    public void Dispose()
    {
        process.Kill();
        process = null;
    }
}

/// <summary>
/// Binds the Server as a fixture shared by every class marked [Collection("server")].
/// </summary>
[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<Server> { }

/// <summary>One game, the example program, driven by a player's typed commands.</summary>
public sealed class Game : IDisposable
{
    static int users;
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int sent;
    public readonly string Data;
    public string Name;

    /// <summary>timeZone: the game's machine's zone, such as "Asia/Tokyo"; UTC when null.</summary>
    public Game(string data = null, string timeZone = null)
    {
        // A new GUID path per game unless one is given, so MenuTests can reopen a stored user by
        // passing an old game's path.
        Data = data ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        var info = new ProcessStartInfo("mono", $"Example.exe --server {Server.Url} --data {Data}")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false,
            RedirectStandardInput = true, RedirectStandardOutput = true
        };
        if (timeZone != null)
            info.EnvironmentVariables["TZ"] = timeZone;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        Do("wait 0.5");
    }

    /// <summary>A new user, registered with a new wallet through the form, on the game menu.</summary>
    public static Game Registered(string password = "secret1", string timeZone = null)
    {
        var game = new Game(null, timeZone);
        // E.g. process id 12345 at the third registration gives player345x3.
        game.Name = "player" + Process.GetCurrentProcess().Id % 1000 + "x" + ++users;
        game.Do("click MainMenuController.OpenRegistration false", "click Modal.ChooseOption 2", "click Modal.Close",
            "type RegisterMenu/username " + game.Name, "type RegisterMenu/email " + game.Name + "@example.com",
            "type RegisterMenu/password " + password, "type RegisterMenu/passwordRepeat " + password, "click RegisterMenu.Register");
        Assert.True(game.Shows("GameMenu/Counter/rock  \"5\"", 30));
        return game;
    }

    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary>Types the commands and returns once the game has run them all.</summary>
    public void Do(params string[] commands)
    {
        foreach (var command in commands.Concat(new[] { "wait 0 #" }))
            process.StandardInput.WriteLine(command);
        var count = ++sent;
        // The game echoes each command it runs after "> "; after the third Do, three marker echoes
        // must exist, and since commands run in order, the last one means the batch is done.
        Assert.True(Until(() => Output.Split('\n').Count(l => l.StartsWith("> wait 0 #")) >= count, 60), "game stopped answering");
    }

    /// <summary>What `show` prints: every active object with its texts.</summary>
    public string Screen()
    {
        // Only output after this point is searched, so lines from earlier shows are left out.
        var start = Output.Length;
        Do("show");
        return string.Join("\n", Output.Substring(start).Split('\n').Where(l => l.StartsWith("#")));
    }

    /// <summary>Runs the game until the screen shows the text.</summary>
    public bool Shows(string text, float seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        // Looks at least once even at a zero limit; each miss lets the game run 0.2 s more.
        while (!Screen().Contains(text))
        {
            if (DateTime.Now > end)
                return false;
            Do("wait 0.2");
        }
        return true;
    }

    public static bool Until(Func<bool> done, float seconds)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > end)
                return false;
            Thread.Sleep(50);
        }
        return true;
    }

    public void SelectCards()
    {
        // Zones 0, 4 and 8 show up in MatchTests as "Pos Array 100010001"; the tutorial's home
        // button brings the game back to its menu.
        Do("click GameMenuController.OpenCardSelect", "wait 0.3", "drag ROCK DropZone(Clone)@0", "drag PAPER DropZone(Clone)@4",
            "drag SCISSORS DropZone(Clone)@8", "click Modal.ShowMenu", "click ModalMenu.TutorialPressed", "wait 0.3",
            "click TutorialController.HomePressed", "wait 0.5");
    }

    public void Dispose()
    {
        process.StandardInput.WriteLine("quit");
        // Gives the game 5 s to quit before killing it.
        if (!process.WaitForExit(5000))
            process.Kill();
        File.WriteAllText(Data + ".log", Output); // what the game printed, for a failing test
    }
}
