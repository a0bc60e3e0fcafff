/*
 * Keeps the scene in step with the game server over one TCP connection. Start connects, starts a
 * background thread that only queues incoming lines, and asks to join the table. Update drains
 * that queue on the main thread and dispatches each tab-separated line on its first field. It
 * copies prefabs through Resources.Load and Instantiate, or destroys objects that it finds by tag
 * and matches on an ID. The Joined answer spawns the own first cell, and the public Send methods
 * report the player's own actions in the same line format.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using TMPro;

public class MultiplayerController : MonoBehaviour {

    // The game server's host name and port: settings, given on the command line.
    public string _serverHost = "localhost";
    public int _serverPort = 7777;
    /// <summary>
    /// This is set only after the connection succeeds, and Send checks it, so after a failed
    /// connect every message is dropped.
    /// </summary>
    public bool PlayerIsConnectedToServer = false;
    public bool PlayerIsConntectedToTable = false;
    public GameObject _upWalls = null;
    public GameObject _downWalls = null;
    public GameObject _leftWalls = null;
    public GameObject _rightWalls = null;
    public int maxPlayerSize = 2000;
    public int _ColorID = 0;
    public TextMesh _nameLabel = null;

    StreamWriter _writer;
    /// <summary>
    /// This queue is the only state shared with the reader thread, so it has to stay a thread-safe
    /// queue.
    /// </summary>
    ConcurrentQueue<string> _received = new ConcurrentQueue<string>();

    // Use this for initialization
    void Start ()
    {
        try
        {
            // This connects synchronously. A refused or unresolved host throws SocketException,
            // which is caught below and leaves both flags false.
            TcpClient client = new TcpClient(_serverHost, _serverPort);
            _writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(client.GetStream());
            // The reader thread only queues the lines; Update handles them on the main thread.
            new Thread(() =>
            {
                try
                {
                    string line;
                    // ReadLine gives null once the server closes the stream, which ends the
                    // thread.
                    while ((line = reader.ReadLine()) != null)
                        _received.Enqueue(line);
                }
                catch (IOException) { }
            }) { IsBackground = true }.Start();
            PlayerIsConnectedToServer = true;
            // This comes after the flag is set, because Send writes nothing while the flag is
            // false.
            Send("JoinTable");
        }
        catch (SocketException e)
        {
            Debug.Log(e.Message);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        string line;
        // Every line queued since the last frame is handled in this one frame.
        while (_received.TryDequeue(out line))
        {
            // Each line is a message name and its fields, separated by tabs. Relayed messages
            // carry the sender's player ID as the first field.
            string[] f = line.Split('\t');
            // A message name with no case here is ignored. Food and Destroyer lines carry no
            // sender ID: Food holds x, y and colour, and Destroyer holds an ID, x and y.
            switch (f[0])
            {
                case "Joined":
                    Joined();
                    break;
                case "Food":
                    Place("food", f[1], f[2]).GetComponent<FoodRandomPlayer>().ColorID = int.Parse(f[3]);
                    break;
                case "Destroyer":
                    Place("destroyer", f[2], f[3]).GetComponent<DestroyerController>().DestroyerID = f[1];
                    break;
                case "FireBullet":
                    // The bullet glides 10 units along its direction.
                    BulletMove bullet = Place("firebullet", f[2], f[3]).GetComponent<BulletMove>();
                    bullet._fireBulletID = f[1];
                    // For a direction of 3, 4 the end is the start plus 6, 8. A zero direction
                    // leaves the end at the start.
                    bullet.endMarker = bullet.transform.position + new Vector3(Number(f[4]), Number(f[5]), 0).normalized * 10;
                    break;
                case "Location":
                    UpdateOpponent(f[1], f[2], f[3], f[4], f[5], f[6]);
                    break;
                case "UyduPlayerDestroy":
                    Destroy(FindOpponent(f[2]));
                    break;
                case "DestroyOpponent":
                    // The fields are the sender, the eaten player's ID and the eaten agarID, so
                    // f[3] picks the cell.
                    GameObject eaten = FindOpponent(f[3]);
                    if (eaten != null)
                    {
                        eaten.GetComponent<OpponentPlayer>()._destroyMe = true;
                        eaten.GetComponent<OpponentPlayer>().DestroyMe();
                    }
                    break;
                case "FoodDestroy":
                    // Food has no ID, so it is matched by exact equality with the sent x and y.
                    // The colour in f[4] is not compared.
                    DestroyAll("food", o => o.transform.position.x == Number(f[2]) && o.transform.position.y == Number(f[3]));
                    break;
                case "DestroyFireBullet":
                    DestroyAll("firebullet", o => o.GetComponent<BulletMove>()._fireBulletID == f[2]);
                    break;
                case "DestroyDestroy":
                    DestroyAll("destroyer", o => o.GetComponent<DestroyerController>().DestroyerID == f[2]);
                    break;
                case "LeaveTable":
                    // This removes every cell with that player ID, however many agarIDs it had.
                    DestroyAll("opponent", o => o.GetComponent<OpponentPlayer>()._PlayerID == f[1]);
                    break;
            }
        }
    }

    void Joined()
    {
        PlayerIsConntectedToTable = true;
        // The own first cell starts at a random point inside the walls, and the camera mover with it.
        Vector3 position = new Vector3(UnityEngine.Random.Range(_leftWalls.transform.position.x, _rightWalls.transform.position.x), UnityEngine.Random.Range(_downWalls.transform.position.y, _upWalls.transform.position.y), 9.8f);
        GameObject player = Instantiate(Resources.Load("myPlayer"), position, Quaternion.identity) as GameObject;
        GameObject camera = GameObject.Find("Camera");
        camera.transform.position = new Vector3(position.x, position.y, camera.transform.position.z);
        // A fresh GUID names this cell for the other players, who match opponents by it.
        player.GetComponent<PlayerController>()._agarID = System.Guid.NewGuid().ToString();
        player.GetComponentInChildren<TextMeshPro>().text = _nameLabel.text;
        SendCreateNewAgar(position.x, position.y, player.GetComponent<PlayerController>()._myMass, player.GetComponent<PlayerController>()._agarID);
    }

    void UpdateOpponent(string playerID, string x, string y, string mass, string nick, string agarID)
    {
        // The first Location for an unseen agarID creates the opponent with its name and a random
        // sprite. Later ones only set its destination and mass.
        GameObject opponent = FindOpponent(agarID);
        if (opponent == null)
        {
            opponent = Place("opponent", x, y);
            OpponentPlayer created = opponent.GetComponent<OpponentPlayer>();
            created._PlayerID = playerID;
            created._agarID = agarID;
            created._nick = nick;
            opponent.GetComponentInChildren<TextMeshPro>().text = nick;
            // The int overload of Range excludes its maximum, so the index runs from 0 to the
            // sprite count less one.
            created.SetBacteryNumber(UnityEngine.Random.Range(0, created.bacterySprites.Length));
        }
        opponent.GetComponent<OpponentPlayer>()._destinationPos = new Vector3(Number(x), Number(y), 9.8f);
        opponent.GetComponent<OpponentPlayer>()._myMass = int.Parse(mass);
        opponent.GetComponent<OpponentPlayer>().IfThereIsNotExit();
    }

    /// <summary>
    /// Scans all opponents in order and returns the first with that agarID, or null.
    /// </summary>
    GameObject FindOpponent(string agarID)
    {
        foreach (GameObject opponent in GameObject.FindGameObjectsWithTag("opponent"))
        {
            if (opponent.GetComponent<OpponentPlayer>()._agarID == agarID)
                return opponent;
        }
        return null;
    }

    void DestroyAll(string tag, System.Func<GameObject, bool> match)
    {
        foreach (GameObject o in GameObject.FindGameObjectsWithTag(tag))
        {
            if (match(o))
                Destroy(o);
        }
    }

    GameObject Place(string prefab, string x, string y)
    {
        return Instantiate(Resources.Load(prefab), new Vector3(Number(x), Number(y), 9.8f), Quaternion.identity) as GameObject;
    }

    float Number(string field)
    {
        // The invariant culture makes "1.5" parse the same on any locale. A malformed field throws
        // FormatException.
        return float.Parse(field, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Receivers read these fields one index later, after the sender ID that comes first; for
    /// example, SendDestroyOpponent's agarID arrives as f[3].
    /// </summary>
    public void SendUpdateLocation(float x, float y, int mass, string nick, string agarID) { Send("Location", x, y, mass, nick, agarID); }
    public void SendCreateNewAgar(float x, float y, int mass, string agarID) { Send("CreateNewAgar", x, y, mass, agarID); }
    public void sendUyduPlayerDestroy(string agarID) { Send("UyduPlayerDestroy", agarID); }
    public void SendFoodDestroy(float x, float y, int colorID) { Send("FoodDestroy", x, y, colorID); }
    public void SendCreateFireBullet(float x, float y, float dirX, float dirY) { Send("CreateFireBullet", x, y, dirX, dirY); }
    public void SendDestroyFireBullet(string bulletID) { Send("DestroyFireBullet", bulletID); }
    public void SendDestroyDestroy(string destroyerID) { Send("DestroyDestroy", destroyerID); }
    public void SendDestroyOpponent(string playerID, string agarID) { Send("DestroyOpponent", playerID, agarID); }

    public void userLeaveFromTable()
    {
        // The connection stays open; only the table flag is cleared.
        Send("LeaveTable");
        PlayerIsConntectedToTable = false;
    }

    // One line a message, fields separated by tabs, numbers in the invariant culture. Nothing is
    // sent without a connection.
    void Send(params object[] fields)
    {
        if (PlayerIsConnectedToServer)
        {
            // For example, Send("FoodDestroy", 1.5f, -2f, 3) writes FoodDestroy, 1.5, -2 and 3
            // separated by tabs, then one newline, flushed at once by AutoFlush.
            _writer.WriteLine(string.Join("\t", System.Array.ConvertAll(fields, field => System.Convert.ToString(field, CultureInfo.InvariantCulture))));
        }
    }
}
