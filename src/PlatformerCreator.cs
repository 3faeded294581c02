/*
 * Builds one platform segment when it starts. It scales its ground, lays a row of background tiles
 * across its width, may add background items and a coin, moves the left and right walls to its
 * edges, and turns walls and ground on or off by block type. Start reads shared values from the
 * GameManager and PlatformerGenerator singletons, so both must exist before it runs.
 * CreateBackgroundTile works outward from the centre in pairs, then in OLD and BRIDGE modes adds
 * two scaled filler tiles at the ends. While enabled, the segment listens for
 * PlayerController.PlayerUp and destroys itself once it is below the camera view.
 */
using UnityEngine;

public class PlatformerCreator : MonoBehaviour
{
    /// <summary>
    /// Chooses which of wallLeft, wallRight and ground checkType leaves active.
    /// </summary>
    public enum blockType
    {
        FULL,
        LEFT,
        RIGHT,
        EMPTY,
        FULLLEFT,
        FULLRIGHT
    }

    private GameObject[] itemBackGround;
    /// <summary>
    /// Changed only by CreateTRap: raised by one when its roll succeeds, reset to 0 when it fails.
    /// </summary>
    public int numOfTrap = 4;
    /// <summary>
    /// 1 scales the ground to the segment width and allows items; 2 gives a random x scale of 1.5
    /// to 2.5 and a random right shift of 0.5 to 1; any other value leaves the ground as placed.
    /// </summary>
    public int noType = 1;
    public GameObject ground;
    public GameObject wallLeft;
    public GameObject wallRight;
    public GameObject background;
    /// <summary>
    /// World width of the segment; wall positions and the tile and item counts all derive from it.
    /// </summary>
    public float size;
    public bool isCheckPoint;

    public float widthGround;
    public float scaleAmmount;

    public blockType type;
    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops a disabled or destroyed segment
        // from receiving PlayerUp.
        PlayerController.PlayerUp += DestroySelf;
    }
    void OnDisable()
    {
        PlayerController.PlayerUp -= DestroySelf;
    }
    void Start()
    {
        widthGround = GameManager.Instance.groundWidth;
        // For example, size 6 and groundWidth 2 give an x scale of 3. widthGround must be set here
        // before CreateBackgroundTile, which uses it for coin placement.
        scaleAmmount = size / widthGround;
        if (noType == 1)
        {
            ground.transform.localScale = new Vector3(scaleAmmount, 1, 1);
        }
        else if (noType == 2)
        {
            ground.transform.localScale = new Vector3(Random.Range(1.5f, 2.5f), 1, 1);
            ground.transform.localPosition = new Vector3(ground.transform.localPosition.x + Random.Range(0.5f, 1f), ground.transform.localPosition.y, ground.transform.localPosition.z);
        }

        // In OLD and BRIDGE modes only type 1, non-checkpoint segments get items; every other mode
        // instead tints the ground dark red.
        if (PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.OLD || PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.BRIDGE)
        {
            CreateBackgroundTile();
            if (noType == 1 && !isCheckPoint)
            {
                CreateItem();
            }
        }
        else
        {
            CreateBackgroundTile();
            ground.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.03f, 0.01f);
        }

        // Only x is changed, to the centre plus or minus size/2; each wall keeps its own y and z.
        wallLeft.transform.position = new Vector3(transform.position.x - size / 2, wallLeft.transform.position.y, wallLeft.transform.position.z);
        wallRight.transform.position = new Vector3(transform.position.x + size / 2, wallRight.transform.position.y, wallRight.transform.position.z);
        checkType();
    }

    void DestroySelf()
    {
        // A viewport y below -0.1 means the centre is slightly under the bottom edge of the main
        // camera; each PlayerUp event checks this again.
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(transform.position);

        if (viewportPoint.y < -0.1f)
        {
            Destroy(gameObject);
        }
    }

    void CreateItem()
    {
        itemBackGround = PlatformerGenerator.Instance.itemBackGround;
        float w = GameManager.Instance.groundWidth;
        // For example, size 10 and w 2 give 5 slots, so the loop runs 5/2 = 2 times.
        int numOfItem = (int)(size / w);
        // The two positions start half a ground width either side of centre and step outward by w,
        // giving slots at centre ±w/2, ±3w/2, and so on.
        Vector3 pos = new Vector3(transform.position.x - w / 2, transform.position.y, transform.position.z);
        Vector3 pos2 = new Vector3(transform.position.x + w / 2, transform.position.y, transform.position.z);
        Vector3 dir = new Vector3(w, 0, 0);
        for (int i = 0; i < numOfItem / 2; i++)
        {
            // Each step has a 40% chance of one item, placed left or right with equal odds, so a
            // step never gets two items.
            if (Random.value < 0.4f)
            {
                int id = Random.Range(0, itemBackGround.Length);
                if (Random.value < 0.5f)
                {
                    var plat = Instantiate(itemBackGround[id], pos, Quaternion.identity);
                    plat.transform.parent = transform;
                }
                else
                {
                    var plat = Instantiate(itemBackGround[id], pos2, Quaternion.identity);
                    plat.transform.parent = transform;
                }
            }

            pos -= dir;
            pos2 += dir;
        }
    }
    void CreateBackgroundTile()
    {
        // Coins appear only above level 2. The x range keeps the coin at least one ground width
        // inside each edge, and y sits half a ground width up, less 0.2.
        if (PlatformerGenerator.Instance.level > 2)
        {
            if (Random.value < GameManager.Instance.coinFrequency)
            {
                Vector3 posCoin = new Vector3(transform.position.x + Random.Range(-size / 2 + widthGround, size / 2 - widthGround), transform.position.y + widthGround / 2 - 0.2f, transform.position.z);
                var coin = Instantiate(PlatformerGenerator.Instance.coin, posCoin, Quaternion.identity);
                coin.transform.parent = transform;
            }


        }
        int count = 0;
        // Tile width comes from the sprite's own bounds, so it ignores the background object's
        // scale.
        float sizeX = background.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        int numOfBg = (int)(size / sizeX);
        Vector3 pos = new Vector3(transform.position.x - sizeX / 2, background.transform.position.y, background.transform.position.z);
        Vector3 pos2 = new Vector3(transform.position.x + sizeX / 2, background.transform.position.y, background.transform.position.z);

        // The existing background object is reused as the first tile left of centre, and plat2 is
        // the first tile right of centre, which is why count starts at 2.
        background.transform.position = pos;
        var plat2 = Instantiate(background, pos2, Quaternion.identity);
        plat2.transform.parent = transform;

        // The two centre tiles each get their own random steel sprite. Copies made later start
        // with background's new sprite, and the loop below replaces it again.
        if (PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.NEW)
        {

            int randomType = Random.Range(0, PlatformerGenerator.Instance.steel.Length);
            plat2.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[randomType];

            randomType = Random.Range(0, PlatformerGenerator.Instance.steel.Length);
            background.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[randomType];
        }

        Vector3 dir = new Vector3(sizeX, 0, 0);
        count = 2;
        // Each pass adds one tile on each side. Example: size 10 and sizeX 2 give numOfBg 5 and a
        // bound of 1. At i = 0, 0 + 4 > 10 is false, so one pair is added, count becomes 4, and 8
        // units are covered.
        for (int i = 0; i < numOfBg / 2 - 1; i++)
        {
            if (i * 2 * sizeX + 2 * sizeX > size) break;
            pos -= dir;
            pos2 += dir;
            var plat = Instantiate(background, pos, Quaternion.identity);
            plat.transform.parent = transform;
            var plat1 = Instantiate(background, pos2, Quaternion.identity);
            plat1.transform.parent = transform;
            count += 2;
            // Checkpoint tiles are still placed but keep the plain background sprite.
            if (isCheckPoint) continue;
            if (PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.OLD || PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.BRIDGE)
            {
                // A 40% chance per pair of turning one of the two tiles, chosen with equal odds,
                // into a window.
                if (Random.value < 0.4)
                {

                    if (Random.value < 0.5)
                    {
                        plat.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.windowSprite;
                    }
                    else
                    {
                        plat1.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.windowSprite;
                    }
                }
            }
            else
            {
                int randomType = Random.Range(0, PlatformerGenerator.Instance.steel.Length);
                plat.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[randomType];
                randomType = Random.Range(0, PlatformerGenerator.Instance.steel.Length);
                plat1.GetComponent<SpriteRenderer>().sprite = PlatformerGenerator.Instance.steel[randomType];

            }

        }
        if (PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.OLD || PlatformerGenerator.Instance.mode == PlatformerGenerator.StructureMode.BRIDGE)
        {
            // Fills the width not covered by whole tiles. Continuing the example: (10 - 4·2)/2 =
            // 1, so dir is 1 + 0.5 = 1.5. The last left tile at centre −3 moves to −4.5. Scale 1/2
            // makes it 1 wide, covering −5 to −4, exactly the left edge.
            float fillerWidth = (size - count * sizeX) / 2;
            dir = new Vector3(sizeX / 2 + fillerWidth / 2, 0, 0);
            pos -= dir;
            pos2 += dir;
            var plat3 = Instantiate(background, pos, Quaternion.identity);
            plat3.transform.parent = transform;
            plat3.transform.localScale = new Vector3(fillerWidth / sizeX, 1, 1);
            var plat4 = Instantiate(background, pos2, Quaternion.identity);
            plat4.transform.parent = transform;
            plat4.transform.localScale = new Vector3(fillerWidth / sizeX, 1, 1);
        }
    }

    /// <summary>
    /// Only FULLLEFT and FULLRIGHT hide the ground; the other cases leave it as it is. The default
    /// branch only logs, for a type value outside the named members.
    /// </summary>
    void checkType()
    {
        switch (type)
        {
            case blockType.FULL:
                wallLeft.SetActive(true);
                wallRight.SetActive(true);
                break;

            case blockType.LEFT:
                wallLeft.SetActive(true);
                wallRight.SetActive(false);
                break;

            case blockType.RIGHT:
                wallLeft.SetActive(false);
                wallRight.SetActive(true);
                break;

            case blockType.EMPTY:
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
                break;
            case blockType.FULLLEFT:
                wallLeft.SetActive(true);
                ground.SetActive(false);
                wallRight.SetActive(false);
                break;
            case blockType.FULLRIGHT:
                wallLeft.SetActive(false);
                ground.SetActive(false);
                wallRight.SetActive(true);
                break;
            default:
                Debug.Log("NOTHING");
                break;
        }
    }

    /// <summary>
    /// With probability GameManager.difficulty, adds one trap and hides the left wall (40%), the
    /// right wall (40%) or both (20%); otherwise resets the trap count to 0.
    /// </summary>
    private void CreateTRap()
    {
        float value = Random.value;
        if (value < GameManager.Instance.difficulty)
        {
            numOfTrap = numOfTrap + 1;
            value = Random.value;
            if (value < 0.4)
            {
                wallLeft.SetActive(false);
            }
            else if (value < 0.8)
            {
                wallRight.SetActive(false);
            }
            else
            {
                wallLeft.SetActive(false);
                wallRight.SetActive(false);
            }

        }
        else
        {
            numOfTrap = 0;
        }
    }
    void RepeatSpriteBoundary()
    {
        SpriteRenderer spriteRenderer = background.GetComponent<SpriteRenderer>();

        // Width and height are divided by this segment's own scale, so the step between copies is
        // in units before that scale.
        Vector2 tempBoundarySize = new Vector2(spriteRenderer.bounds.size.x / transform.localScale.x, spriteRenderer.bounds.size.y / transform.localScale.y);

        // A template object is built with background's sprite at this segment's position. It is
        // cloned, then parented here as well, and the original renderer is hidden.
        GameObject tempSpriteGameObject = new GameObject();
        SpriteRenderer tempSpriteRenderer = tempSpriteGameObject.AddComponent<SpriteRenderer>();

        tempSpriteGameObject.transform.position = transform.position;
        tempSpriteRenderer.sprite = spriteRenderer.sprite;

        GameObject instantiatedSpriteGameObject;
        // The number of copies comes from the rounded sprite height: a height of 3.4 rounds to 3
        // and gives copies 1 and 2 widths left of centre.
        for (int i = 1, size = (int)Mathf.Round(spriteRenderer.bounds.size.y); i < size; i++)
        {
            instantiatedSpriteGameObject = Instantiate(tempSpriteGameObject);
            instantiatedSpriteGameObject.transform.position = transform.position - new Vector3(tempBoundarySize.x, 0, 0) * i;
            instantiatedSpriteGameObject.transform.parent = transform;
        }

        tempSpriteGameObject.transform.parent = transform;
        spriteRenderer.enabled = false;
    }
}
