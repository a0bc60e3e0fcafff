// Stand-in for the game's server: one table of food and destroyers, bullet IDs, and the relay of
// each player's messages to the other players at the table. Listens on the loopback address only.
// Usage: GameServer PORT [FOOD] [DESTROYERS]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class GameServer : IDisposable
{
    public static void Main(string[] args)
    {
        int Arg(int i, int fallback) => args.Length > i ? int.Parse(args[i]) : fallback;
        using var server = new GameServer(Arg(0, 7777), Arg(1, 100), Arg(2, 5));
        Console.WriteLine("Listening on port " + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    readonly TcpListener listener;
    readonly List<string> food = new();
    readonly Dictionary<string, string> destroyers = new();
    readonly List<StreamWriter> table = new();
    int players, bullets;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public GameServer(int port, int foodCount, int destroyerCount)
    {
        var random = new Random();
        string Point() => string.Create(CultureInfo.InvariantCulture, $"{(float)(random.NextDouble() * 90 - 45)}\t{(float)(random.NextDouble() * 90 - 45)}");
        for (int i = 0; i < foodCount; i++) food.Add(Point() + "\t" + random.Next(8));
        for (int i = 1; i <= destroyerCount; i++) destroyers[i.ToString()] = Point();
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            try { while (true) { TcpClient client = listener.AcceptTcpClient(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException) { }
        }) { IsBackground = true }.Start();
    }

    void Serve(TcpClient client)
    {
        string id = Interlocked.Increment(ref players).ToString();
        var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                Console.WriteLine(id + ": " + line);
                string[] f = line.Split('\t');
                lock (table)
                {
                    if (f[0] == "JoinTable")
                    {
                        food.ForEach(item => Write(writer, "Food\t" + item));
                        foreach (var destroyer in destroyers) Write(writer, "Destroyer\t" + destroyer.Key + "\t" + destroyer.Value);
                        Write(writer, "Joined");
                        table.Add(writer);
                    }
                    else if (f[0] == "CreateFireBullet")
                    {
                        string bullet = "FireBullet\t" + ++bullets + line.Substring(f[0].Length);
                        table.ForEach(player => Write(player, bullet));
                    }
                    else
                    {
                        table.ForEach(player => { if (player != writer) Write(player, f[0] + "\t" + id + line.Substring(f[0].Length)); });
                        if (f[0] == "FoodDestroy") food.Remove(string.Join("\t", f[1..]));
                        if (f[0] == "DestroyDestroy") destroyers.Remove(f[1]);
                        if (f[0] == "LeaveTable") table.Remove(writer);
                    }
                }
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        lock (table) table.Remove(writer);
        client.Close();
    }

    static void Write(StreamWriter player, string line)
    {
        try { player.WriteLine(line); } catch (IOException) { }
    }

    public void Dispose()
    {
        listener.Stop();
        lock (table) table.ForEach(player => player.BaseStream.Close());
    }
}
