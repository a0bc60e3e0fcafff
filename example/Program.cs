// The start, playing Unity's part: loads the scene against the server and plays its frames.
// Usage: example NICK [HOST] [PORT]
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static long frames;

    public static void Main(string[] args)
    {
        Scene.Build(args[0], args.Length > 1 ? args[1] : "localhost", args.Length > 2 ? int.Parse(args[2]) : 7777);
        // Until the own cell is on the table, five seconds at most.
        for (int i = 0; i < 300 && GameObject.FindGameObjectWithTag("myPlayer") == null; i++)
            Play(1);
    }

    // Plays frames at 60 a second in real time.
    static void Play(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame(1f / 60);
            frames++;
            int wait = (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
    }
}
