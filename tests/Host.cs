using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the program's scene in this process: settings, the server (started once, from portField and
/// StartServer), frames, and players on real sockets.
/// </summary>
public static class Host
{
    public static readonly string settings = Path.Combine(Application.dataPath, "settings.txt");
    public static readonly List<Player> players = new List<Player>();
    public static int port;
    static readonly string defaults;

    static Host()
    {
        // The server's socket callbacks run on the thread pool; no waiting for it to grow.
        ThreadPool.SetMinThreads(16, 16);
        File.Delete(settings);
        Scene.Load(0);
        defaults = File.ReadAllText(settings);
    }

    /// <summary>
    /// A fresh scene with the default settings but for `changes`, once the host has seen the last test's
    /// players leave.
    /// </summary>
    public static void Load(int howMany = 0, params string[] changes)
    {
        players.ForEach(p => p.client.Close());
        players.Clear();
        Until(() => ServerTCP.clients.All(c => c == null || c.socket == null || c.closing));
        File.WriteAllText(settings, defaults + string.Join("\n", changes));
        Scene.Load(howMany);
        if (port == 0)
        {
            Program.Operate("type portField 0");
            Program.Operate("click StartServer");
            port = ((IPEndPoint)ServerTCP.serverSocket.LocalEndPoint).Port;
        }
        Engine.Frame(0.02f);
    }

    /// <summary>
    /// Players connected and named, one after another.
    /// </summary>
    public static Player[] Join(params string[] names)
    {
        return names.Select(name =>
        {
            Player player = new Player(name, port);
            Until(() => ServerTCP.clients[player.index].name == name);
            return player;
        }).ToArray();
    }

    /// <summary>
    /// A started match of these players, each told its start.
    /// </summary>
    public static Player[] Match(params string[] names)
    {
        Player[] joined = Join(names);
        UIManager.Instance.StartGame();
        foreach (Player player in joined)
            player.Wait("startedat|");
        return joined;
    }

    public static void Until(Func<bool> done, int frames = 5000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Engine.Frame(0.02f);
            Thread.Sleep(1);
        }
        Assert.True(done());
    }

    public static void Play(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.02f)
            Engine.Frame(0.02f);
    }
}

/// <summary>
/// A programmed player on a real socket.
/// </summary>
public class Player
{
    public readonly TcpClient client = new TcpClient(AddressFamily.InterNetwork);
    string received = "";
    int read;

    public Player(string name, int port)
    {
        client.NoDelay = true;
        client.Connect("127.0.0.1", port);
        Host.players.Add(this);
        Wait("You are succesfully connected to the server.");
        Send("setname|" + name);
    }

    public int index => Array.FindIndex(ServerTCP.clients, c => c.ip == client.Client.LocalEndPoint.ToString());

    public TankManager tank => UnityEngine.Object.FindObjectsOfType<TankManager>().Single(t => t.tank.index == index);

    public void Send(string command)
    {
        client.GetStream().Write(Encoding.UTF8.GetBytes(command + ";"));
    }

    /// <summary>
    /// Whether `message` came after the last one waited for.
    /// </summary>
    public bool Has(string message)
    {
        while (client.Available > 0)
        {
            byte[] bytes = new byte[client.Available];
            received += Encoding.UTF8.GetString(bytes, 0, client.GetStream().Read(bytes));
        }
        return received.IndexOf(message, read) >= 0;
    }

    /// <summary>
    /// Plays frames until `message` comes, and gives it whole.
    /// </summary>
    public string Wait(string message)
    {
        Host.Until(() => Has(message));
        int start = received.IndexOf(message, read);
        int end = received.IndexOf(';', start);
        read = start + message.Length;
        return received.Substring(start, (end < 0 ? received.Length : end) - start);
    }
}

/// <summary>
/// The program as its operator starts it, in a child process: lines in, standard output read back.
/// </summary>
public class Operator : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int read;

    public Operator()
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location);
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        process = Process.Start(start);
        process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
        process.BeginOutputReadLine();
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Say(string line) => process.StandardInput.WriteLine(line);

    public bool Has(string text)
    {
        lock (output)
            return output.ToString().Contains(text);
    }

    /// <summary>
    /// Says `show` until the output after the last text shown holds `text`.
    /// </summary>
    public void Shows(string text)
    {
        for (int i = 0; i < 100 && Find(text) < 0; i++)
        {
            Say("show");
            Thread.Sleep(100);
        }
        Assert.True(Find(text) >= 0, output.ToString());
        read = Find(text) + text.Length;
    }

    int Find(string text)
    {
        lock (output)
            return output.ToString().IndexOf(text, read);
    }

    public void Dispose() => process.Kill();
}
