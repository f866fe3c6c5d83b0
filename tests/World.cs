/*
 * Starts a fresh run of the game for each test, pointing the ad switch and timer URLs at a
 * loopback HTTP listener with fixed reply bodies. Line and Until feed text commands into the game
 * frame by frame, and Count searches the captured console output. Start must come first, because
 * it sets the output writer, clears the ad manager's static state and starts the listener on first
 * use.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's game, with the ad switch and timer served by a loopback listener of the tests' own.</summary>
static class World
{
    /// <summary>
    /// Console output of the current run, replaced on each Start.
    /// </summary>
    public static StringWriter output;
    public static string switchReply, timerReply;
    /// <summary>
    /// Requests from the current run only, raised on the listener's thread.
    /// </summary>
    public static int switchAsked, timerAsked;
    static TcpListener server;
    /// <summary>
    /// Run number, sent in every URL query so the listener can tell this run's requests from late
    /// ones.
    /// </summary>
    static int run;

    public static void Start(int level, string switchBody = "1", string timerBody = "30")
    {
        switchReply = switchBody;
        timerReply = timerBody;
        run++;
        switchAsked = timerAsked = 0;
        if (server == null)
        {
            // Port 0 lets the system pick a free port, and the listener is then shared by all
            // later tests.
            server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }
        string url = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
        // Each start's requests carry its number, so that those left over from the test before are not counted.
        AdManager.bgurl = url + "/ads/switch.php?" + run;
        AdManager.timeurl = url + "/ads/timer.php?" + run;
        AdManager.Instance = null;
        // Resets every non-public static bool of AdManager to false so that state from the test
        // before does not carry over.
        foreach (var flag in typeof(AdManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
        {
            if (flag.FieldType == typeof(bool)) flag.SetValue(null, false);
        }
        PlayerPrefs.SetInt("level", level);
        Console.SetOut(output = new StringWriter());
        Example.Start();
    }

    public static string Line(string line)
    {
        // Returns only the output written while this command ran.
        int from = output.GetStringBuilder().Length;
        Example.Line(line);
        return output.ToString().Substring(from);
    }

    /// <summary>Runs frames until done, 150 at most.</summary>
    public static bool Until(Func<bool> done)
    {
        for (int i = 0; i < 150 && !done(); i++) Example.Line("wait 1");
        return done();
    }

    public static bool Until(string text) => Until(() => output.ToString().Contains(text));

    /// <summary>
    /// Splitting on the text gives one more piece than there are matches: "xabyab" split on "ab"
    /// gives three pieces, so two matches.
    /// </summary>
    public static int Count(string text) => output.ToString().Split(text).Length - 1;

    static void Serve()
    {
        while (true)
        {
            // Serves one request per connection and closes it.
            using var client = server.AcceptTcpClient();
            var stream = client.GetStream();
            var request = new StreamReader(stream);
            string asked = request.ReadLine();
            // The request line looks like "GET /ads/switch.php?3 HTTP/1.1", so the space after the
            // number keeps run 3 from also matching run 31.
            bool timer = asked.Contains("timer"), now = asked.Contains("?" + run + " ");
            // Skips the headers up to the blank line that ends them.
            while (request.ReadLine() != "") { }
            string body = timer ? timerReply : switchReply;
            if (now && timer) timerAsked++;
            else if (now) switchAsked++;
            // Content-Length counts UTF-8 bytes, not characters.
            stream.Write(Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body));
        }
    }
}
