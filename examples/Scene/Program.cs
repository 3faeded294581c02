// Plays Unity's part for one scene, as a scene file would: builds the scene through the engine stand-in,
// runs a frame and prints what each segment built, then moves the player up and prints the segments left.
// Usage: dotnet run --project examples/Scene -- [OLD|NEW|BRIDGE]
using System;
using System.Linq;
using UnityEngine;

var mode = args.Length > 0 ? Enum.Parse<PlatformerGenerator.StructureMode>(args[0], true) : PlatformerGenerator.StructureMode.OLD;

var manager = new GameObject("GameManager").AddComponent<GameManager>();
manager.groundWidth = 3;
manager.coinFrequency = 0.5f;

var generator = new GameObject("PlatformerGenerator").AddComponent<PlatformerGenerator>();
generator.mode = mode;
generator.level = 3;
generator.coin = Placeholder("coin", null);
generator.itemBackGround = new[] { Placeholder("item1", null), Placeholder("item2", null) };
generator.steel = new[] { new Sprite("steel1", 2, 2), new Sprite("steel2", 2, 2) };
generator.windowSprite = new Sprite("window", 2, 2);

var player = new GameObject("player");
player.AddComponent<PlayerController>();
new GameObject("camera").AddComponent<Camera>().transform.parent = player.transform;

// One segment for each blockType, 3 units apart; the second has noType 2 and the third is a checkpoint.
var segments = Enum.GetValues<PlatformerCreator.blockType>().Select((type, i) =>
{
    var segment = new GameObject("segment " + i).AddComponent<PlatformerCreator>();
    segment.size = 14;
    segment.type = type;
    segment.noType = i == 1 ? 2 : 1;
    segment.isCheckPoint = i == 2;
    segment.ground = Placeholder("ground", segment.transform);
    segment.wallLeft = Placeholder("wallLeft", segment.transform);
    segment.wallRight = Placeholder("wallRight", segment.transform);
    segment.background = Placeholder("background", segment.transform);
    segment.transform.position = new Vector3(0, 3 * i, 0);
    return segment;
}).ToList();

Console.WriteLine($"Mode {mode}, after the first frame:");
Scene.Frame();
foreach (var segment in segments)
{
    Console.WriteLine($"{segment.gameObject.name}: {segment.type}, noType {segment.noType}{(segment.isCheckPoint ? ", checkpoint" : "")}, at {segment.transform.position}");
    foreach (Transform child in segment.transform)
    {
        var renderer = child.GetComponent<SpriteRenderer>();
        Console.WriteLine($"  {child.gameObject.name}: {(child.gameObject.activeSelf ? "shown" : "hidden")} at {child.position}, scale {child.localScale}, sprite {renderer.sprite.name}, colour {renderer.color}");
    }
}

player.transform.position = new Vector3(0, 13, 0);
Scene.Frame();
Console.WriteLine($"After the player climbs to {player.transform.position}, still in the scene: {string.Join(", ", segments.Where(s => s != null).Select(s => s.gameObject.name))}");

// A blank 2 x 2 placeholder sprite on a new object, named after what it stands for.
static GameObject Placeholder(string name, Transform parent)
{
    var placeholder = new GameObject(name);
    placeholder.AddComponent<SpriteRenderer>().sprite = new Sprite(name, 2, 2);
    placeholder.transform.parent = parent;
    return placeholder;
}
