// What Unity's scene and prefab assets would hold, built in code: the one place that the start and
// the tests load the game from.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each GameObject constructor adds the new object to Host.scene, and everything below is built
/// from such objects, so Host.Clear runs before any of them.
/// </summary>
public static class Scene
{
    public static void Build(string nick, string host, int port)
    {
        Host.Clear();
        // The menu comes first, so the name label holds the nickname before the table is joined.
        var input = new GameObject("Name Input").AddComponent<InputField>();
        input.text = nick;
        var label = new GameObject("Name").AddComponent<PrintName>();
        label._txt = label.gameObject.AddComponent<TextMesh>();
        label._ifield = input;

        var multiplayer = new GameObject("Multiplayer Controller") { tag = "multiplayer" }.AddComponent<MultiplayerController>();
        multiplayer._serverHost = host;
        multiplayer._serverPort = port;
        // This shares the label's own TextMesh, so Joined puts on the first cell whatever text
        // that label holds when the server answers.
        multiplayer._nameLabel = label._txt;
        // The walls sit at ±50 on each axis, and Joined draws the first cell's x between the left
        // and right wall centres and its y between the down and up ones, so both run from -50 to
        // 50.
        multiplayer._upWalls = Place(new GameObject("Up Wall"), 0, 50, 100, 2);
        multiplayer._downWalls = Place(new GameObject("Down Wall"), 0, -50, 100, 2);
        multiplayer._leftWalls = Place(new GameObject("Left Wall"), -50, 0, 2, 100);
        multiplayer._rightWalls = Place(new GameObject("Right Wall"), 50, 0, 2, 100);

        var camera = new GameObject("Camera");
        // Movement and the joystick share one object. Program finds it by the name "Camera" to set
        // the axes, and Joined moves it to the first cell.
        camera.AddComponent<Movement>().MovementJoystick = camera.AddComponent<CNJoystick>();
        var main = new GameObject("Main Camera") { tag = "MainCamera" };
        main.transform.parent = camera.transform;
        // Program prints only objects within this distance of the camera on both axes.
        main.AddComponent<Camera>().orthographicSize = 4.1f;
        new GameObject("GameController").AddComponent<GameController>();

        var player = Prefab("myPlayer", 0.15f);
        player.AddComponent<CharacterController>();
        var controller = player.AddComponent<PlayerController>();
        player.AddComponent<PlayerFirstMove>().enabled = false;
        // Child returns the child GameObject, not its component, so these fields hold the child
        // objects named "name" and "image".
        controller._text = Child<TextMeshPro>(player, "name");
        controller._playerImage = Child<SpriteRenderer>(player, "image");
        Child<CapsuleCollider>(player, "capsule");

        var opponent = Prefab("opponent", 0.15f);
        opponent.AddComponent<CharacterController>();
        opponent.AddComponent<CapsuleCollider>();
        // With three sprites, UpdateOpponent picks a sprite index of 0, 1 or 2.
        opponent.AddComponent<OpponentPlayer>().bacterySprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        Child<SpriteRenderer>(opponent, "image");
        Child<TextMeshPro>(opponent, "name");

        // Each prefab is registered under its name, the same string MultiplayerController passes
        // to Resources.Load.
        foreach (GameObject prefab in new[] { player, opponent, Item<FoodRandomPlayer>("food"), Item<DestroyerController>("destroyer"), Item<BulletMove>("firebullet") })
            Host.Register(prefab.name, prefab);
        for (int i = 0; i < 4; i++)
            Host.Register("Rounds/" + i, new Sprite());
    }

    static GameObject Place(GameObject wall, float x, float y, float width, float height)
    {
        wall.transform.position = new Vector3(x, y);
        wall.transform.localScale = new Vector3(width, height, 1);
        return wall;
    }

    // A prefab object: tagged with its name, with a blank sprite.
    static GameObject Prefab(string name, float scale)
    {
        // The tag equals the name and Instantiate copies tags, so FindGameObjectsWithTag finds
        // each copy under its prefab's name.
        var prefab = new GameObject(name) { tag = name };
        prefab.transform.localScale = new Vector3(scale, scale, scale);
        prefab.AddComponent<SpriteRenderer>().sprite = new Sprite();
        return prefab;
    }

    static GameObject Item<T>(string name) where T : Component, new()
    {
        var item = Prefab(name, 1);
        item.AddComponent<CapsuleCollider>();
        item.AddComponent<T>();
        return item;
    }

    static GameObject Child<T>(GameObject parent, string name) where T : Component, new()
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.AddComponent<T>();
        return child;
    }
}
