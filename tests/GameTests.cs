using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

// Each test loads the scene that the start builds against a stand-in server of its own; the other
// player is a second connection at the table. The scene is static, so the tests run one at a time.
public class GameTests : IDisposable
{
    readonly GameServer server = new GameServer(0, 5, 2);
    readonly TcpClient other;
    readonly StreamReader otherReader;
    readonly StreamWriter otherWriter;

    public GameTests()
    {
        other = new TcpClient("localhost", server.Port) { ReceiveTimeout = 5000 };
        otherReader = new StreamReader(other.GetStream());
        otherWriter = new StreamWriter(other.GetStream()) { AutoFlush = true, NewLine = "\n" };
        Say("JoinTable");
        Expect("Joined");
        Scene.Build("Alice", "localhost", server.Port);
    }

    public void Dispose()
    {
        other.Close();
        server.Dispose();
    }

    void Say(string line) => otherWriter.WriteLine(line.Replace(' ', '\t'));

    // Reads what reaches the other player until a line starts with the given text.
    string Expect(string start)
    {
        string line;
        while (!(line = otherReader.ReadLine()).StartsWith(start)) { }
        return line;
    }

    static void Play(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
            Host.Frame(1f / 60);
    }

    // Plays frames until the condition holds, for five seconds of real time at most.
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
        {
            Host.Frame(1f / 60);
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    static PlayerController Join()
    {
        Until(() => GameObject.FindGameObjectWithTag("myPlayer") != null);
        Play(0.1f);
        return GameObject.FindGameObjectWithTag("myPlayer").GetComponent<PlayerController>();
    }

    static void Stick(float horizontal, float vertical)
    {
        CNJoystick joystick = GameObject.Find("Camera").GetComponent<CNJoystick>();
        joystick.Horizontal = horizontal;
        joystick.Vertical = vertical;
    }

    [Fact]
    public void JoinsMovesAndIsSeenByTheOtherPlayer()
    {
        PlayerController cell = Join();
        Assert.Equal("Alice", cell._text.GetComponent<TextMeshPro>().text);
        float x = cell.transform.position.x;
        Stick(1, 0);
        Play(1);
        Assert.True(cell.transform.position.x > x + 5);
        Assert.EndsWith("\tAlice\t" + cell._agarID, Expect("Location"));
    }
}
