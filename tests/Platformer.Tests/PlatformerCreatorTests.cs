using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Mode = PlatformerGenerator.StructureMode;
using Type = PlatformerCreator.blockType;

// Each test builds its scene as a scene file would: behaviours added, fields set, then one frame.
public class PlatformerCreatorTests
{
    readonly GameManager manager;
    readonly PlatformerGenerator generator;
    readonly GameObject player;

    public PlatformerCreatorTests()
    {
        // Scene.objects is static, so without this, objects from an earlier test would still get
        // Update in Frame and could be returned by Camera.main.
        Scene.Clear();
        // A fixed seed repeats the random draws on every run; the assertions still allow for
        // ranges.
        Random.InitState(5);
        manager = new GameObject().AddComponent<GameManager>();
        manager.groundWidth = 3;
        generator = new GameObject().AddComponent<PlatformerGenerator>();
        generator.level = 3;
        generator.coin = Art("coin");
        generator.itemBackGround = new[] { Art("item") };
        generator.steel = new[] { new Sprite("steel1", 2, 2), new Sprite("steel2", 2, 2) };
        generator.windowSprite = new Sprite("window", 2, 2);
        player = new GameObject();
        player.AddComponent<PlayerController>();
        new GameObject().AddComponent<Camera>().transform.parent = player.transform;
    }

    // A segment of size 14 centred on x = 5, with 2 x 2 art: six whole tiles and a 1-unit filler each side.
    static PlatformerCreator Segment(float y = 0, Type type = Type.FULL, int noType = 1, bool checkPoint = false)
    {
        var segment = new GameObject().AddComponent<PlatformerCreator>();
        segment.size = 14;
        segment.type = type;
        segment.noType = noType;
        segment.isCheckPoint = checkPoint;
        segment.ground = Art("ground", segment.transform);
        segment.wallLeft = Art("wall", segment.transform);
        segment.wallRight = Art("wall", segment.transform);
        segment.background = Art("background", segment.transform);
        // The art was parented while the segment sat at the origin, so each piece has local
        // position 0 and moves with the segment to (5, y).
        segment.transform.position = new Vector3(5, y, 0);
        return segment;
    }

    static GameObject Art(string name, Transform parent = null)
    {
        var art = new GameObject(name);
        art.AddComponent<SpriteRenderer>().sprite = new Sprite(name, 2, 2);
        art.transform.parent = parent;
        return art;
    }

    /// <summary>
    /// A prefix match, so copies, which the stub's Instantiate names with a "(Clone)" suffix, are
    /// counted too.
    /// </summary>
    static GameObject[] Children(PlatformerCreator segment, string name) =>
        segment.transform.Cast<Transform>().Select(t => t.gameObject).Where(o => o.name.StartsWith(name)).ToArray();

    static string[] Sprites(GameObject[] objects) => objects.Select(o => o.GetComponent<SpriteRenderer>().sprite.name).ToArray();

    [Fact]
    public void GroundSpansTheSegment()
    {
        var segment = Segment();
        Scene.Frame();
        // 14 units over a groundWidth of 3 gives a scale of about 4.67.
        Assert.Equal(14 / 3f, segment.ground.transform.localScale.x);
    }

    [Fact]
    public void WallsSitOnTheSegmentEdges()
    {
        var segment = Segment();
        Scene.Frame();
        // Half of 14 either side of x = 5: 5 - 7 = -2 and 5 + 7 = 12.
        Assert.Equal(-2, segment.wallLeft.transform.position.x);
        Assert.Equal(12, segment.wallRight.transform.position.x);
    }

    [Theory]
    [InlineData(Mode.OLD)]
    [InlineData(Mode.BRIDGE)]
    public void BackdropIsTiledInMirroredPairsWithWindowsAndFillers(Mode mode)
    {
        generator.mode = mode;
        var segment = Segment();
        Scene.Frame();
        var tiles = Children(segment, "background").OrderBy(t => t.transform.position.x).ToArray();
        // Six 2-unit tiles centred 0 to 10 cover -1 to 11; two fillers at scale 0.5, so 1 unit
        // wide, centred at -1.5 and 11.5 cover the last unit out to -2 and 12.
        Assert.Equal(new[] { -1.5f, 0, 2, 4, 6, 8, 10, 11.5f }, tiles.Select(t => t.transform.position.x));
        Assert.Equal(0.5f, tiles[0].transform.localScale.x);
        Assert.Equal(0.5f, tiles[7].transform.localScale.x);
        Assert.Contains("window", Sprites(tiles[1..^1]));
        // tiles[3..5] is the middle pair at x = 4 and 6, which must have no window, while some
        // tile between the fillers must.
        Assert.DoesNotContain("window", Sprites(tiles[3..5]));
        Assert.Equal(new Color(1, 1, 1), segment.ground.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void CoinAndItemsAreScatteredInsideTheSegment()
    {
        manager.coinFrequency = 1;
        var segment = Segment();
        Scene.Frame();
        var coin = Assert.Single(Children(segment, "coin"));
        Assert.InRange(coin.transform.position.x, 1, 9);
        var items = Children(segment, "item");
        Assert.NotEmpty(items);
        Assert.All(items, item => Assert.Contains(item.transform.position.x, new[] { 0.5f, 3.5f, 6.5f, 9.5f }));
    }

    [Fact]
    public void ClimbingDestroysTheSegmentsBelowTheViewOnly()
    {
        var low = Segment(0);
        var high = Segment(10);
        Scene.Frame();
        // The first frame ran Start with the player at y 0, so the next Update sees a climb and
        // raises PlayerUp. The camera, a child of the player, then has viewport y (0 - 13) / 10 +
        // 0.5 = -0.8 for the low segment and 0.2 for the high one.
        player.transform.position = new Vector3(0, 13, 0);
        Scene.Frame();
        Assert.True(low == null);
        Assert.False(high == null);
        // Reads the event's delegate through its private static field, to check that the removed
        // segment has also left the event.
        var listeners = ((System.Action)typeof(PlayerController).GetField("PlayerUp", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).GetInvocationList();
        Assert.DoesNotContain(listeners, l => ReferenceEquals(l.Target, low));
        Assert.Contains(listeners, l => ReferenceEquals(l.Target, high));
    }

    [Fact]
    public void TypeTwoGroundGetsARandomWidthAndShiftAndNoItems()
    {
        var segment = Segment(noType: 2);
        Scene.Frame();
        Assert.InRange(segment.ground.transform.localScale.x, 1.5f, 2.5f);
        Assert.InRange(segment.ground.transform.localPosition.x, 0.5f, 1f);
        Assert.Empty(Children(segment, "item"));
    }

    /// <summary>
    /// EMPTY keeps the ground, the FULL- types hide it, and the undefined (Type)6 is expected to
    /// show everything, as FULL does.
    /// </summary>
    [Theory]
    [InlineData(Type.FULL, true, true, true)]
    [InlineData(Type.LEFT, true, false, true)]
    [InlineData(Type.RIGHT, false, true, true)]
    [InlineData(Type.EMPTY, false, false, true)]
    [InlineData(Type.FULLLEFT, true, false, false)]
    [InlineData(Type.FULLRIGHT, false, true, false)]
    [InlineData((Type)6, true, true, true)]
    public void TypeShowsOrHidesWallsAndGround(Type type, bool left, bool right, bool ground)
    {
        var segment = Segment(type: type);
        Scene.Frame();
        Assert.Equal(new[] { left, right, ground }, new[] { segment.wallLeft.activeSelf, segment.wallRight.activeSelf, segment.ground.activeSelf });
    }

    [Fact]
    public void NewModeUsesSteelAndARedGroundWithoutFillersOrItems()
    {
        generator.mode = Mode.NEW;
        var segment = Segment();
        Scene.Frame();
        var tiles = Children(segment, "background");
        // Six steel tiles, without the two 1-unit fillers of OLD and BRIDGE.
        Assert.Equal(6, tiles.Length);
        Assert.All(Sprites(tiles), sprite => Assert.StartsWith("steel", sprite));
        Assert.Equal(new Color(0.6f, 0.03f, 0.01f), segment.ground.GetComponent<SpriteRenderer>().color);
        Assert.Empty(Children(segment, "item"));
    }

    [Fact]
    public void CheckPointKeepsThePlainBackdropAndGetsNoItems()
    {
        var segment = Segment(checkPoint: true);
        Scene.Frame();
        Assert.Equal(8, Children(segment, "background").Length);
        Assert.DoesNotContain("window", Sprites(Children(segment, "background")));
        Assert.Empty(Children(segment, "item"));
    }

    [Fact]
    public void NoCoinBelowLevelThree()
    {
        manager.coinFrequency = 1;
        // Level 2 with coinFrequency 1 must give no coin, so the level alone rules it out.
        generator.level = 2;
        var segment = Segment();
        Scene.Frame();
        Assert.Empty(Children(segment, "coin"));
    }
}
