// The start, playing Unity's part: loads the scene against the server, plays its frames, is the
// joystick and the buttons, and prints the screen. Usage: example NICK [HOST] [PORT]
// Commands on standard input, one a line: "H V SECONDS" holds the joystick and plays, "split" and
// "fire" press the buttons; at the end of input the player leaves the table.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using TMPro;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build(args[0], args.Length > 1 ? args[1] : "localhost", args.Length > 2 ? int.Parse(args[2]) : 7777);
        // Until the own cell is on the table, five seconds at most.
        for (int i = 0; i < 300 && GameObject.FindGameObjectWithTag("myPlayer") == null; i++)
            Play(1);
        Screen();
        CNJoystick joystick = GameObject.Find("Camera").GetComponent<CNJoystick>();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string command = line.Trim();
            if (words.Length == 3)
            {
                joystick.Horizontal = float.Parse(words[0], CultureInfo.InvariantCulture);
                joystick.Vertical = float.Parse(words[1], CultureInfo.InvariantCulture);
                Play((int)(float.Parse(words[2], CultureInfo.InvariantCulture) * 60));
            }
            else if (command == "split" || command == "fire")
            {
                foreach (GameObject cell in GameObject.FindGameObjectsWithTag("myPlayer"))
                {
                    if (command == "split") cell.GetComponent<PlayerController>().split();
                    else cell.GetComponent<PlayerController>().PlayerFire();
                }
                Play(1);
            }
            else continue;
            Screen();
        }
        GameObject.FindGameObjectWithTag("multiplayer").GetComponent<MultiplayerController>().userLeaveFromTable();
    }

    // Plays frames at 60 a second in real time.
    static void Play(int count)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 1; i <= count; i++)
        {
            Host.Frame(1f / 60);
            int wait = (int)(i * 1000 / 60 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
    }

    // The zoom, then each object in view whose sprite shows: its tag and position, and the mass and
    // name of cells and opponents.
    static void Screen()
    {
        GameObject view = GameObject.FindGameObjectWithTag("MainCamera");
        float size = view.GetComponent<Camera>().orthographicSize;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "zoom {0:0.00}", size));
        foreach (string tag in new[] { "myPlayer", "opponent", "food", "destroyer", "firebullet" })
            foreach (GameObject thing in GameObject.FindGameObjectsWithTag(tag))
            {
                Vector3 at = thing.transform.position;
                if (!thing.GetComponent<Renderer>().enabled || Math.Abs(at.x - view.transform.position.x) > size || Math.Abs(at.y - view.transform.position.y) > size)
                    continue;
                string text = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00} {2:0.00}", tag, at.x, at.y);
                int? mass = thing.GetComponent<PlayerController>()?._myMass ?? thing.GetComponent<OpponentPlayer>()?._myMass;
                if (mass != null)
                    text += " " + mass + " " + thing.GetComponentInChildren<TextMeshPro>().text;
                Console.WriteLine(text);
            }
    }
}
