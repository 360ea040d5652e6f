using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The engine stand-in and the app keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the player in this process against the server stand-in, which is started once.
/// </summary>
internal static class Play
{
    public const string PASSWORD = "secret1";
    public const string AD = "https://www.youtube.com/watch?v=RhFMIRuHAL4";
    /// <summary>
    /// {0} is the email and {1} is either empty or a toggle line that flips keep-logged. The script
    /// waits 3 seconds before typing and 4 after the click.
    /// </summary>
    private const string SIGN_IN_SCRIPT = "wait 3\ntype LoginScene/_login/_user {0}\ntype LoginScene/_login/_password " + PASSWORD + "\n{1}click LoginScene/_login/_login\nwait 4\n";

    /// <summary>
    /// Lazy built from a function runs StartServer only once even across threads. A start that
    /// throws is cached and rethrown on every later read.
    /// </summary>
    private static readonly Lazy<string> _serverUrl = new Lazy<string>(StartServer);

    public static string ServerUrl => _serverUrl.Value;

    public static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    /// <summary>
    /// Runs the script through the player; returns what it printed.
    /// </summary>
    public static string Run(string script, string prefsFile = null, string fbUserId = null, params string[] args)
    {
        Environment.SetEnvironmentVariable("SERVER_URL", ServerUrl);
        // Set before Main: the PlayerPrefs stub reads PLAYER_PREFS on every access, so this also
        // steers tests that use PlayerPrefs directly.
        Environment.SetEnvironmentVariable("PLAYER_PREFS", prefsFile ?? NewPrefsFile());
        // A null id removes FB_USER_ID, so an id from an earlier run does not carry over.
        Environment.SetEnvironmentVariable("FB_USER_ID", fbUserId);
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetIn(new StringReader(script));
        Console.SetOut(output);
        try
        {
            Player.Main(args);
        }
        finally
        {
            // Restored in finally, so a Main that throws still leaves Console.Out as it was before
            // the run.
            Console.SetOut(console);
        }

        return output.ToString();
    }

    /// <summary>
    /// What each show printed, in order.
    /// </summary>
    public static string[] Shows(string output) => output.Split("VR mode ").Skip(1).ToArray();

    public static string NewEmail() => Guid.NewGuid().ToString("N") + "@example.com";

    /// <summary>
    /// Makes an account on the server; returns its email.
    /// </summary>
    public static string NewAccount()
    {
        var email = NewEmail();
        using var client = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["email"] = email, ["password"] = PASSWORD });
        // Result blocks until the answer arrives, and EnsureSuccessStatusCode throws if the server
        // answers with a failure status.
        client.PostAsync(ServerUrl + "signUp", form).Result.EnsureSuccessStatusCode();
        return email;
    }

    public static string SignIn(string email, bool keepLogged = true) =>
        string.Format(SIGN_IN_SCRIPT, email, keepLogged ? string.Empty : "toggle LoginScene/_login/_keepLogged\n");

    private static string StartServer()
    {
        // Binding to port 0 makes the OS choose a free port. It is read and released at once so
        // the server can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Environment.SetEnvironmentVariable("SERVER_PORT", port.ToString());
        Environment.SetEnvironmentVariable("FB_SECRET", "YOUR_FB_SECRET");
        var roomFile = Path.Combine(AppContext.BaseDirectory, "Room", "room.json");
        // A background thread, so the server does not keep the test process alive once the tests
        // end.
        new Thread(() => Server.Program.Main(new[] { roomFile })) { IsBackground = true }.Start();
        var url = "http://127.0.0.1:" + port + "/mobile/";
        using var client = new HttpClient();
        // Polls up to 100 times, 50 milliseconds apart (about 5 seconds). Any HTTP answer counts,
        // since the status is not checked; a refused connection surfaces from Wait as an
        // AggregateException.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                client.GetAsync(url + "signOut").Wait();
                return url;
            }
            catch (AggregateException)
            {
                Thread.Sleep(50);
            }
        }

        throw new InvalidOperationException("The server stand-in did not start");
    }
}
