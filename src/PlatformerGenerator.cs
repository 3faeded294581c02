/*
 * Holds the structure mode, level and shared art (coin, item backgrounds, steel and window
 * sprites), published through Instance when Awake runs.
 */
using UnityEngine;

public class PlatformerGenerator : MonoBehaviour
{
    public enum StructureMode
    {
        OLD,
        NEW,
        BRIDGE
    }

    public static PlatformerGenerator Instance;
    public StructureMode mode;
    public int level;
    public GameObject coin;
    public GameObject[] itemBackGround;
    public Sprite[] steel;
    public Sprite windowSprite;
    void Awake()
    {
        Instance = this;
    }
}
