/*
 * Runs the client game in xUnit by stepping the Host frame loop, with a real TCP server and a
 * second socket acting as the other player. The constructor starts the server, seats the other
 * player, then builds Alice's scene. Say sends that player's messages, Expect reads what the
 * server relays to it, Play advances simulated time, and Until mixes frames with real sleeps
 * because server replies arrive on other threads. Tests set component fields and joystick values
 * directly, then assert on objects found by tag or name and on relayed lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test loads the scene that the start builds against a stand-in server of its own; the other
// player is a second connection at the table. The scene is static, so the tests run one at a time.
public class GameTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own server and
    /// other-player socket.
    /// </summary>
    readonly GameServer server = new GameServer(0, 1, 2);
    readonly TcpClient other;
    readonly StreamReader otherReader;
    readonly StreamWriter otherWriter;

    public GameTests()
    {
        // With a 5000 ms receive timeout, a ReadLine in Expect throws instead of hanging when the
        // awaited line never comes, which fails the test.
        other = new TcpClient("localhost", server.Port) { ReceiveTimeout = 5000 };
        otherReader = new StreamReader(other.GetStream());
        otherWriter = new StreamWriter(other.GetStream()) { AutoFlush = true, NewLine = "\n" };
        // The other player is at the table before Alice's scene connects, so her messages reach
        // it.
        Say("JoinTable");
        Expect("Joined");
        Scene.Build("Alice", "localhost", server.Port);
    }

    public void Dispose()
    {
        // The client socket is closed before the server is disposed.
        other.Close();
        server.Dispose();
    }

    /// <summary>
    /// Messages are written with spaces and sent tab-separated, so "Location 10 10 41 Bob bob" goes
    /// out as six tab-separated fields; a field cannot contain a space.
    /// </summary>
    void Say(string line) => otherWriter.WriteLine(line.Replace(' ', '\t'));

    // Reads what reaches the other player until a line holds the given text.
    string Expect(string part)
    {
        string line;
        // Lines that do not contain the part are skipped. At end of stream ReadLine returns null,
        // and the Contains call on it throws, failing the test.
        while (!(line = otherReader.ReadLine()).Contains(part)) { }
        return line;
    }

    static void Play(float seconds)
    {
        // Frames are 1/60 s long, so Play(1) runs 60 frames and Play(0.5f) runs 30.
        for (int i = 0; i < seconds * 60; i++)
            Host.Frame(1f / 60);
    }

    // Plays frames until the condition holds, for five seconds of real time at most.
    static void Until(Func<bool> done)
    {
        // At most 500 frames with 10 ms sleeps between them, which gives server threads about five
        // seconds to deliver. The final assert fails the test if the condition never held.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Host.Frame(1f / 60);
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    static PlayerController Join()
    {
        // The cell exists only after the server answers, so Join waits in real time. The extra 0.1
        // s lets the new cell's behaviours start.
        Until(() => GameObject.FindGameObjectWithTag("myPlayer") != null);
        Play(0.1f);
        return GameObject.FindGameObjectWithTag("myPlayer").GetComponent<PlayerController>();
    }

    static void Place(PlayerController cell, float x, float y)
    {
        cell.transform.position = new Vector3(x, y, 9.8f);
        GameObject.Find("Camera").transform.position = new Vector3(x, y);
    }

    /// <summary>
    /// Cells are sorted by ascending mass, so mass lists compare in a fixed order, such as {24, 24,
    /// 32}.
    /// </summary>
    static PlayerController[] Cells() => GameObject.FindGameObjectsWithTag("myPlayer").Select(g => g.GetComponent<PlayerController>()).OrderBy(c => c._myMass).ToArray();

    static GameObject Opponent() => GameObject.FindGameObjectWithTag("opponent");

    static void Stick(float horizontal, float vertical)
    {
        // The joystick's values are set directly and stand in for touch input.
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
        // One second with the stick fully right must carry the cell more than 5 units right.
        Assert.True(cell.transform.position.x > x + 5);
        Assert.EndsWith("\tAlice\t" + cell._agarID, Expect("Location"));
    }

    [Fact]
    public void WallsKeepTheCellInside()
    {
        PlayerController cell = Join();
        // The stick pushes diagonally from (48, 48) for a second. The camera may pass 50, but the
        // cell stays within 50 on both axes.
        Place(cell, 48, 48);
        Stick(1, 1);
        Play(1);
        Assert.True(GameObject.Find("Camera").transform.position.x > 50);
        Assert.True(cell.transform.position.x <= 50 && cell.transform.position.y <= 50);
    }

    [Fact]
    public void EatsFood()
    {
        PlayerController cell = Join();
        GameObject food = GameObject.FindGameObjectWithTag("food");
        Place(cell, food.transform.position.x, food.transform.position.y);
        Play(0.1f);
        Assert.Equal(2, cell._myMass);
        Assert.True(cell.transform.localScale.x > 0.15f);
        Assert.True(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().orthographicSize > 4.1f);
        // Assert.True with == is used instead of Assert.Null because a destroyed Unity object is
        // still a live reference, and only its == operator reports it as null.
        Assert.True(food == null);
        Expect("FoodDestroy\t2\t");
    }

    [Fact]
    public void SplitsOnlyWithADiagonalStick()
    {
        PlayerController cell = Join();
        // With a horizontal stick, split does nothing. With a diagonal stick, mass 101 becomes two
        // cells of 50, and the original stays the biggest.
        cell._myMass = 101;
        Stick(1, 0);
        Play(0.1f);
        cell.split();
        Assert.Single(Cells());
        Stick(1, 1);
        Play(0.1f);
        cell.split();
        Play(0.1f);
        Assert.Equal(new[] { 50, 50 }, Cells().Select(c => c._myMass));
        Assert.True(cell.isBiggestAgar);
        PlayerController piece = Cells().Single(c => c != cell);
        Assert.StartsWith("CreateNewAgar\t2\t", Expect("\t50\t" + piece._agarID));
    }

    [Fact]
    public void ThePieceMergesIntoTheBiggestAfterItsMassInSeconds()
    {
        PlayerController cell = Join();
        cell._myMass = 60;
        // A piece is made straight from the prefab, bypassing the server, 2 units beside the cell.
        var piece = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("myPlayer"), cell.transform.position + new Vector3(2, 0), Quaternion.identity)).GetComponent<PlayerController>();
        piece._myMass = 5;
        piece._agarID = "piece";
        // At mass 5 the piece still exists after 3 s and has merged by 8 s, leaving 60 + 5 = 65.
        Play(3);
        Assert.True(piece != null);
        Play(5);
        Assert.True(piece == null);
        Assert.Equal(65, cell._myMass);
        Expect("UyduPlayerDestroy\t2\tpiece");
    }

    [Fact]
    public void FiresABulletAboveMass30()
    {
        PlayerController cell = Join();
        // At mass 30 firing does nothing, and at 50 it costs 10. The bullet keeps its diagonal
        // course after the stick is released, so its direction is fixed when it is fired.
        cell._myMass = 30;
        Stick(1, 1);
        Play(0.1f);
        cell.PlayerFire();
        Assert.Equal(30, cell._myMass);
        cell._myMass = 50;
        cell.PlayerFire();
        Assert.Equal(40, cell._myMass);
        Stick(0, 0);
        Until(() => GameObject.FindGameObjectWithTag("firebullet") != null);
        Vector3 start = GameObject.FindGameObjectWithTag("firebullet").transform.position;
        Play(0.5f);
        Vector3 end = GameObject.FindGameObjectWithTag("firebullet").transform.position;
        Assert.True(end.x > start.x + 3 && end.y > start.y + 3);
        Expect("FireBullet");
    }

    [Fact]
    public void BulletsFeedOwnCellsAndAreRemovedByOpponents()
    {
        PlayerController cell = Join();
        Place(cell, 10, 10);
        // A server bullet on Alice's cell feeds it to mass 11. A bullet on Bob's opponent cell is
        // gone within 0.2 s.
        Say("CreateFireBullet 10 10 1 0");
        Until(() => cell._myMass == 11);
        Expect("DestroyFireBullet\t2\t");
        Say("Location -10 -10 20 Bob bob");
        Until(() => Opponent() != null);
        Say("CreateFireBullet -10 -10 1 0");
        Expect("FireBullet");
        Play(0.2f);
        Assert.Null(GameObject.FindGameObjectWithTag("firebullet"));
    }

    [Fact]
    public void ADestroyerSplitsACellOf80OrMore()
    {
        PlayerController cell = Join();
        GameObject[] destroyers = GameObject.FindGameObjectsWithTag("destroyer");
        // At mass 79 the first destroyer does not split the cell. At 80 the second one splits it
        // into 24, 24 and 32, which is 30%, 30% and 40% of 80, and the destroyer is removed.
        cell._myMass = 79;
        Place(cell, destroyers[0].transform.position.x, destroyers[0].transform.position.y);
        Play(0.1f);
        Assert.Single(Cells());
        cell._myMass = 80;
        Place(cell, destroyers[1].transform.position.x, destroyers[1].transform.position.y);
        Play(0.1f);
        Assert.Equal(new[] { 24, 24, 32 }, Cells().Select(c => c._myMass));
        Expect("DestroyDestroy\t2\t" + destroyers[1].GetComponent<DestroyerController>().DestroyerID);
        Assert.True(destroyers[1] == null);
    }

    [Fact]
    public void TheOtherPlayersCellIsAnOpponentUntilItLeaves()
    {
        Join();
        // Location fields are x, y, mass, name and id. A second Location with the same id moves
        // the existing opponent, and at mass 41 its scale is 0.21 to three decimals.
        Say("Location 10 10 41 Bob bob");
        Until(() => Opponent() != null);
        Say("Location 11 10 41 Bob bob");
        Until(() => Opponent().transform.position.x == 11);
        Assert.Equal("Bob", Opponent().GetComponentInChildren<TextMeshPro>().text);
        Assert.Equal(41, Opponent().GetComponent<OpponentPlayer>()._myMass);
        Assert.Equal(0.21f, Opponent().transform.localScale.x, 3);
        Say("LeaveTable");
        Until(() => Opponent() == null);
    }

    [Fact]
    public void WhatTheOtherPlayerRemovesIsGoneHereToo()
    {
        Join();
        Vector3 food = GameObject.FindGameObjectWithTag("food").transform.position;
        // The invariant culture keeps '.' as the decimal point whatever the machine's locale.
        Say(string.Create(CultureInfo.InvariantCulture, $"FoodDestroy {food.x} {food.y} 0"));
        Say("DestroyDestroy 1");
        Say("CreateFireBullet -20 -20 1 0");
        Say("DestroyFireBullet 1");
        Say("Location -30 -30 10 Bob merged");
        Say("UyduPlayerDestroy merged");
        Say("Location 30 30 10 Bob eaten");
        Say("DestroyOpponent 2 eaten");
        // After these messages, the opponent with id "merged" is removed and "eaten" remains only
        // hidden. The food, the bullet and one destroyer are gone as well.
        Until(() => Opponent() != null && !Opponent().GetComponent<SpriteRenderer>().enabled);
        Assert.Single(GameObject.FindGameObjectsWithTag("opponent"));
        Assert.Null(GameObject.FindGameObjectWithTag("food"));
        Assert.Null(GameObject.FindGameObjectWithTag("firebullet"));
        Assert.Single(GameObject.FindGameObjectsWithTag("destroyer"));
    }

    [Fact]
    public void EatsAnOpponentAtOneAndAQuarterItsMassOrIsEaten()
    {
        PlayerController cell = Join();
        // 100 is exactly 1.25 × 80, so Alice eats Bob and reaches 180, and Bob is hidden at once
        // and removed within a second. Dave at an equal 180 eats nobody. Carl's 300 is at least
        // 1.25 × 180 = 225, so Alice's cell is eaten, hidden, and she leaves the table.
        cell._myMass = 100;
        Place(cell, 10, 10);
        Say("Location 10 10 80 Bob bob");
        Until(() => cell._myMass == 180);
        Expect("DestroyOpponent\t2\t1\tbob");
        GameObject eaten = Opponent();
        Play(0.1f);
        Assert.False(eaten.GetComponent<SpriteRenderer>().enabled);
        Play(1);
        Assert.True(eaten == null);
        Say("Location 20 20 180 Dave dave");
        Place(cell, 20, 20);
        Until(() => Opponent() != null);
        Play(0.5f);
        Assert.True(cell.GetComponent<SpriteRenderer>().enabled);
        Say("Location -10 -10 300 Carl carl");
        Place(cell, -10, -10);
        Until(() => !cell.GetComponent<SpriteRenderer>().enabled);
        Expect("LeaveTable\t2");
    }

    [Fact]
    public void MassDecaysAbove10Only()
    {
        PlayerController cell = Join();
        // Mass 10 does not decay in 41 s. Mass 400 is unchanged after 29 s and has lost one unit
        // by 31 s.
        cell._myMass = 10;
        Play(41);
        Assert.Equal(10, cell._myMass);
        cell._myMass = 400;
        Play(29);
        Assert.Equal(400, cell._myMass);
        Play(2);
        Assert.Equal(399, cell._myMass);
    }

    [Fact]
    public void TheNameLabelIsTrimmedTo12Characters()
    {
        // The name is typed before any player joins, and its 16 characters are cut to 12 on the
        // Name label.
        GameObject.Find("Name Input").GetComponent<InputField>().text = "ABCDEFGHIJKLMNOP";
        Play(0.1f);
        Assert.Equal("ABCDEFGHIJKL", GameObject.Find("Name").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void AnOpponentWithAgarID0MakesThePlayerLeave()
    {
        Join();
        // An opponent whose id is "0" makes the client leave the table.
        Say("Location 10 10 10 Zero 0");
        Until(() => !GameObject.Find("Multiplayer Controller").GetComponent<MultiplayerController>().PlayerIsConntectedToTable);
        Expect("LeaveTable\t2");
    }

    [Fact]
    public void WithoutAServerTheErrorIsLoggedAndFramesGoOn()
    {
        // The server is shut down before the scene is rebuilt against its port, so the connection
        // is refused. Console output is captured to check that the refusal is logged without an
        // exception.
        int port = server.Port;
        server.Dispose();
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Scene.Build("Alice", "localhost", port);
        Play(1);
        GameObject.Find("Multiplayer Controller").GetComponent<MultiplayerController>().userLeaveFromTable();
        Play(1);
        // Console is restored before the asserts, so a failing assert cannot leave it redirected.
        Console.SetOut(console);
        Assert.Contains("refused", log.ToString());
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Equal("Alice", GameObject.Find("Name").GetComponent<TextMesh>().text);
    }
}
