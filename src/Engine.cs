/*
 * Runs the ship editor and the shared visual helpers for the game, as a singleton that other code
 * reaches through Engine.instance once Start has run. Each frame, Update raycasts from the mouse
 * and pans the camera, handles tile placement, rotation and removal while the ship screen is open
 * and paused, places hover overlays over the pointed ship item, and rescans shop activators at
 * most once a second. Ship tiles are children of OurShip named "x_y_z" after their build position,
 * and every spot check finds them by that name with Transform.Find across a band of z offsets.
 * Allowed build cells are marker objects that are rebuilt whenever the ship's tile count changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Engine : MonoBehaviour
{

    public System.Collections.Generic.List<string> ClassNames = new System.Collections.Generic.List<string>(); //has all the Type of Pirates that we have.

    public System.Collections.Generic.List<int> TavernClass = new System.Collections.Generic.List<int>(); //Has all the class we need to show.

    internal System.Collections.Generic.List<GameObject> DroppedItems = new System.Collections.Generic.List<GameObject>();
    internal System.Collections.Generic.List<float> DroppedItemsCD = new System.Collections.Generic.List<float>();
    internal System.Collections.Generic.List<Grapple> Grapples = new System.Collections.Generic.List<Grapple>();
    public System.Collections.Generic.List<Effects> HitEffects = new System.Collections.Generic.List<Effects>();
    public System.Collections.Generic.List<Effects> DeathEffects = new System.Collections.Generic.List<Effects>();
    public System.Collections.Generic.List<Effects> BloodEffects = new System.Collections.Generic.List<Effects>();
    public System.Collections.Generic.List<Effects> OtherEffects = new System.Collections.Generic.List<Effects>();
    public System.Collections.Generic.List<Effects> Guts = new System.Collections.Generic.List<Effects>();

    public System.Collections.Generic.List<GameObject> Cannons = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<GameObject> RandomPrefabs = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<Tile> Tiles = new System.Collections.Generic.List<Tile>();
    public System.Collections.Generic.List<PirateTemplate> Pirates = new System.Collections.Generic.List<PirateTemplate>();
    public System.Collections.Generic.List<string> Abilities = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<GameObject> RangedBullets = new System.Collections.Generic.List<GameObject>();


    internal int selected_pirate = -1; // selected pirate in skill system

    public ParticleSystem SailParticle;

    //build
    internal float max_skillpoints = 500;


    //UNITY
    public Material rope_material;
    public GameObject SAILPREFAB;
    internal GameObject SailButton;    public LayerMask piratelayermask;    public LayerMask blocklayermask;    public LayerMask villagelayermask;    public LayerMask saillayermask;    public LayerMask blockandvillagemask;    public LayerMask destroymask;
    public GameObject HITZONE;
    public CC_PhotoFilter MAINCAMERA_PHOTOFILTER;

    public TweenPosition CAMERA_HOLDER;
    internal Vector3 old_camera_holder_pos;

    /// <summary>
    /// Assigned in Start, so it stays null until this component has started; members here also read
    /// their own fields through it.
    /// </summary>
    public static Engine instance;
    public TextLibrary LIBRARY;
    public GameObject OurShip;
    internal ShipData OurShipDATA;
    public GameObject MAP;
    public Equips Equips;
    public Material TileMaterial;
    public Material TileMaterialNonBlock;
    public GameObject PaintTile;
    public GameObject TilePrefab;
    public GameObject BloodCube;
    public GameObject DamageText;
    public GameObject MessageText;
    public GameObject Graple;
    public GameObject Coin;
    public GameObject Emblem;


    public GameObject AllowArea;
    public List<GameObject> InnerShopActons;
    public UIPanel CannonGunOverlay;
    public UIPanel CharOverlay;
    public UIPanel CharOverlay2;
    public UIPanel HullOverlay;
    public UIPanel FoodOverlay;
    public UIPanel CannonOverlay;
    public UIPanel ShopOverlay;
    public UIPanel MapOverlay;
    public UIPanel RadialOverlay;
    public UIPanel ShipBuildTooltipOverlay;
    public UIPanel CharSheet;
    public UILabel InfoLabelCharSheet;
    public Camera NGUICamera;
    public UICamera UICAMERA;
    public Camera MainCamera;
    public Camera MainCameraSail;
    public Camera PauseCamera;
    public TweenPosition MainCameraTweener;


    /// <summary>
    /// Index into Tiles of the tile being painted. 0 means nothing to place: tiles are only built
    /// when it is above 0, and it falls back to 0 when the ship screen is left, when a stack is
    /// used up, or when a right click removes nothing.
    /// </summary>
    internal int tile_index = 0;

    /// <summary>
    /// Last raycast hit. MouseController stores it with z set to 0, and ShipBuilder then overwrites
    /// it with the full hit point; overlays and editor messages are placed relative to it.
    /// </summary>
    internal Vector3 mouseposition = new Vector3();
    /// <summary>
    /// Position of the most recent tile built by ConstructTile.
    /// </summary>
    internal Vector3 lastps = new Vector3();
    /// <summary>
    /// Rebuilt by ShopActions at most once per second, so Opens can count from a list that is up to
    /// a second old.
    /// </summary>
    internal List<ShopActivator> shop_activators = new List<ShopActivator>();
    /// <summary>
    /// Time after which ShopActions may rescan the scene again.
    /// </summary>
    private float shop_del;

    /// <summary>
    /// Marker objects for the cells where a tile may be built; AllowBuildHere matches their
    /// whole-number x and y.
    /// </summary>
    internal List<GameObject> AllowedAreas = new List<GameObject>();
    #region mouse

    internal Vector3 oldmousepos;
    internal Vector3 olddragposcamera;
    internal GameObject collidedobject;
    /// <summary>
    /// True while a pan key is held; pressed holds the time the hold began, and the pan speed grows
    /// from it.
    /// </summary>
    internal bool dragging;
    internal float pressed;

    #endregion

    /// <summary>
    /// OurShipDATA must be found before any editor or overlay code runs, because almost every
    /// method here dereferences it.
    /// </summary>
    void Start()
    {
        OurShipDATA = OurShip.GetComponentInChildren<ShipData>();
        instance = this;
    }
    /// <summary>
    /// Order matters: MouseController resets and sets collidedobject before ShipItemInfoController
    /// reads it, and ShipBuilder overwrites mouseposition before the overlays are placed from it.
    /// </summary>
    void Update()
    {
        MouseController();
        ShipBuilder();
        ShipItemInfoController();
        ShopActions();



    }
    /// <summary>
    /// Counts the activators whose open flag is set, using the cached list rather than searching
    /// the scene.
    /// </summary>
    public int Opens()
    {
        int amount = 0;
        for (int i = 0; i < instance.shop_activators.Count; i++)
        {
            if (instance.shop_activators[i].open)
            {
                amount++;
            }
        }

        return amount;
    }
    /// <summary>
    /// FindGameObjectsWithTag searches the whole scene, so the list is cleared and refilled only
    /// when shop_del has passed, and the next refresh is then put one second later.
    /// </summary>
    void ShopActions(){

        if (shop_del < Time.time)
        {
           GameObject[] shopActionObjects =  GameObject.FindGameObjectsWithTag("shop_action");
           shop_activators.Clear();

   
           for (int i = 0; i < shopActionObjects.Length; i++)
           {
               shop_activators.Add(shopActionObjects[i].GetComponent<ShopActivator>());
           }
           

            shop_del = Time.time + 1f;
        }
    }
    /// <summary>
    /// For the ship item under the cursor, fills and places up to four overlays: hull HP, cannon
    /// load, cannon yes/no, and food. Each flag records whether its overlay was used this frame.
    /// Any overlay left unused is parked at (1000,1000,1000), out of view, instead of being
    /// disabled.
    /// </summary>
    void ShipItemInfoController()
    {
        if (OurShipDATA == null) { return; }
        bool overlay = false;
        bool overlayfood = false;
        bool overlaycannon = false;
        bool overlaycannonblock = false;

        for (float i = -3; i < 3; i++)
        {
            for (int j = 0; j < OurShipDATA.ShipItems.Length; j++)
            {
                if (OurShipDATA.ShipItems[j] != null)
                {
                    if (OurShipDATA.ShipItems[j].gameObject == collidedobject)
                    {



                        // The hull bar only shows for solid (non-trigger) items that still have
                        // HP.
                        if (OurShipDATA.ShipItems[j].collider != null && !OurShipDATA.ShipItems[j].collider.isTrigger && OurShipDATA.ShipItems[j].HP > 0)
                        {
                            Overlay over = HullOverlay.GetComponent<Overlay>();
                            // Bar width is HP/MAXHP scaled to a maximum of 2.5. For example, 50 of
                            // 100 HP gives 0.5*2.5+0.0001 = 1.2501. The tiny addend keeps the x
                            // scale above zero.
                            float scale = OurShipDATA.ShipItems[j].HP / OurShipDATA.ShipItems[j].MAXHP * 2.5f + 0.0001f;
                            over.Life.transform.localScale = new Vector3(scale, over.Life.transform.localScale.y, over.Life.transform.localScale.z);

                            // The overlay sits 4 units right of the cursor and 0.5 down, or 2.5
                            // down while the character overlay is enabled.
                            if (!CharOverlay.enabled)
                            {
                                HullOverlay.transform.position = mouseposition + new Vector3(4f, -0.5f, -190);
                            }
                            else
                            {
                                HullOverlay.transform.position = mouseposition + new Vector3(4f, -2.5f, -190);
                            }
                            overlay = true;
                        }

                        // Items with cannon capacity split two ways. If the tile is not flagged
                        // CANNON, a bar shows loaded over maximum. If it is flagged CANNON, the
                        // next block shows YES or NO instead.
                        if (OurShipDATA.ShipItems[j].CANNONS_MAX > 0 && !Tiles[OurShipDATA.ShipItems[j].TILE_INDEX].CANNON)
                        {
                            Overlay over = CannonOverlay.GetComponent<Overlay>();
                            // The cast forces floating-point division, so a part load is kept
                            // rather than truncated. For example, 3 of 4 gives 0.75*2.5+0.01 =
                            // 1.885.
                            float scale = (float)OurShipDATA.ShipItems[j].CANNONS / OurShipDATA.ShipItems[j].CANNONS_MAX * 2.5f + 0.01f;
                            over.Life.transform.localScale = new Vector3(scale, over.Life.transform.localScale.y, over.Life.transform.localScale.z);

                            if (!CharOverlay.enabled)
                            {
                                CannonOverlay.transform.position = mouseposition + new Vector3(4f, -0.5f, -190);
                            }
                            else
                            {
                                CannonOverlay.transform.position = mouseposition + new Vector3(4f, -2.5f, -190);
                            }
                            overlaycannon = true;
                        }



                        if (OurShipDATA.ShipItems[j].CANNONS_MAX > 0 && Tiles[OurShipDATA.ShipItems[j].TILE_INDEX].CANNON)
                        {
                            Overlay over = CannonGunOverlay.GetComponent<Overlay>();
                            // YES as soon as at least one cannon is loaded.
                            if (OurShipDATA.ShipItems[j].CANNONS > 0)
                            {
                                over.Nimi.text = "YES";

                            }
                            else
                            {
                                over.Nimi.text = "NO";
                            }

                            if (!CharOverlay.enabled)
                            {
                                CannonGunOverlay.transform.position = mouseposition + new Vector3(4f, -0.5f, -190);
                            }
                            else
                            {
                                CannonGunOverlay.transform.position = mouseposition + new Vector3(4f, -2.5f, -190);
                            }
                            overlaycannonblock = true;
                        }

                        if(OurShipDATA.ShipItems[j].FOODMAX > 0)
                        {
                            Overlay over = FoodOverlay.GetComponent<Overlay>();
                            // The Life bar shows FOOD and the Hunger bar shows FOODSTOCK, both as
                            // a share of FOODMAX on the same 2.5-wide scale.
                            float scale = OurShipDATA.ShipItems[j].FOOD / OurShipDATA.ShipItems[j].FOODMAX * 2.5f +0.0001f ;
                            over.Life.transform.localScale = new Vector3(scale, over.Life.transform.localScale.y, over.Life.transform.localScale.z);

                            scale = OurShipDATA.ShipItems[j].FOODSTOCK / OurShipDATA.ShipItems[j].FOODMAX * 2.5f + 0.0001f;
                            over.Hunger.transform.localScale = new Vector3(scale, over.Hunger.transform.localScale.y, over.Hunger.transform.localScale.z);
                            if (!CharOverlay.enabled)
                            {
                                FoodOverlay.transform.position = mouseposition + new Vector3(4f, -0.5f, -190);
                            }
                            else
                            {
                                FoodOverlay.transform.position = mouseposition + new Vector3(4f, -2.5f, -190);
                            }
                            overlayfood = true;
                        }
                    }
                }
            }



        }
        if (!overlaycannon)
        {
            CannonOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
        if (!overlay)
        {
            HullOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
        if (!overlayfood)
        {
            FoodOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
        if (!overlaycannonblock)
        {
            CannonGunOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
    }
    /// <summary>
    /// Clears collidedobject first, so a frame whose ray hits nothing leaves no hovered object.
    /// Panning runs only when the ray hits something and IslandGenerator's menu flag is off.
    /// </summary>
    void MouseController()
    {
        collidedobject = null;

        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit))
        {

            mouseposition = new Vector3(hit.point.x, hit.point.y, 0);
            collidedobject = hit.collider.gameObject;


            if (!IslandGenerator.instance.menu)
            {

                if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) //arrow keys
                {
                    if (!dragging)
                    {
                        dragging = true;
                        pressed = Time.time;
                    }
                    // The step grows with hold time and is applied per frame, not per second. It
                    // is 200 + 800*t units, so after holding for 0.5 s each frame moves 600 units.
                    CAMERA_HOLDER.transform.localPosition += new Vector3(200 + ((4000 * (Time.time - pressed)) / 5), 0, 0);
                }
                else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                {
                    if (!dragging)
                    {
                        dragging = true;
                        pressed = Time.time;
                    }
                    CAMERA_HOLDER.transform.localPosition -= new Vector3(200 + ((4000 * (Time.time - pressed)) / 5), 0, 0);
                }
                else { dragging = false; }
            }
        }

    }
    /// <summary>
    /// Destroys every marker and then empties the list. SetAllowedAreas expects to start from an
    /// empty list.
    /// </summary>
    public void ClearAllowedAreas()
    {
        for (int i = 0; i < AllowedAreas.Count;i++ )
        {
            Destroy(AllowedAreas[i]);
        }
        AllowedAreas.Clear();
    }
    /// <summary>
    /// Rebuilds the build markers from the ship's current children. It also refreshes
    /// OurShipDATA.ShipItems, which SailsAmount, HasWebsNear and the overlays read.
    /// </summary>
    public void SetAllowedAreas()
    {
        // The info label is parked out of view first, and is moved onto the start marker only when
        // the ship is empty.
        PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000, 1000, 1000);
        instance.OurShipDATA.ShipItems = instance.OurShipDATA.GetComponentsInChildren<ShipItemData>();

        GameObject area=null;
        // An empty ship gets one marker at (-17,-7), the only cell where the first tile can go.
        // Instantiate without a parent makes localPosition the world position.
        if (instance.OurShipDATA.ShipItems.Length == 0)
        {
            area = Instantiate(AllowArea) as GameObject;

            area.transform.localPosition = new Vector3(-17, -7, 11);
            AllowedAreas.Add(area);
            PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(area.transform.localPosition.x, area.transform.localPosition.y, -60);
        }

        // Each item adds markers above and below it if its tile has EDITOR_TOPS, and left and
        // right if it has EDITOR_SIDES. For example, an item at (-15,-6) with both flags yields
        // (-15,-7), (-15,-5), (-16,-6) and (-14,-6). Overlapping markers can repeat, but
        // AllowBuildHere only needs one match.
        for (int _i = 0; _i < instance.OurShipDATA.ShipItems.Length;_i++)
        {
            if (instance.OurShipDATA.ShipItems[_i] != null)
            {
                Vector3 ogpos = instance.OurShipDATA.ShipItems[_i].ORIGINAL_POS;
                int index = instance.OurShipDATA.ShipItems[_i].TILE_INDEX;

                if (instance.Tiles[index].EDITOR_TOPS)
                {
                    area = Instantiate(AllowArea) as GameObject;

                    area.transform.localPosition = new Vector3(ogpos.x, ogpos.y - 1, 11);
                    AllowedAreas.Add(area);

                    area = Instantiate(AllowArea) as GameObject;

                    area.transform.localPosition = new Vector3(ogpos.x, ogpos.y + 1, 11);
                    AllowedAreas.Add(area);
                }
                if (instance.Tiles[index].EDITOR_SIDES)
                {
                    area = Instantiate(AllowArea) as GameObject;

                    area.transform.localPosition = new Vector3(ogpos.x - 1, ogpos.y, 11);
                    AllowedAreas.Add(area);

                    area = Instantiate(AllowArea) as GameObject;

                    area.transform.localPosition = new Vector3(ogpos.x + 1, ogpos.y, 11);
                    AllowedAreas.Add(area);
                }
            }
        }

        // Drops every marker with x greater than -13, which keeps building to columns -13 and
        // lower. For example, a side marker at (-12,-6) is removed. The index steps back after
        // RemoveAt so the element that shifts into this slot is still checked.
        for (int _i = 0; _i < AllowedAreas.Count; _i++)
        {
            if(AllowedAreas[_i].transform.localPosition.x > -13)
            {
                Destroy(AllowedAreas[_i]);
                AllowedAreas.RemoveAt(_i);
                _i--;
            }
        }

    }
    /// <summary>
    /// The casts truncate toward zero. ShipBuilder passes cursor cells that are already rounded to
    /// whole numbers, so they match the whole-number marker positions.
    /// </summary>
    private bool AllowBuildHere(int x, int y)
    {
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            if ((int)AllowedAreas[i].transform.localPosition.x == x) {
                if ((int)AllowedAreas[i].transform.localPosition.y == y) { return true; }
            }
        }
        return false;
    }
    /// <summary>
    /// Tile count seen on the last check, so the markers are rebuilt only when the number of
    /// ShipItemData children changes. Destroy takes effect at the end of the frame, so a removed
    /// tile still counts until the next frame.
    /// </summary>
    int lastShipItemCount = 0;
    /// <summary>
    /// Works only while PauseMenu shows "SHIP SYSTEM" and the simulation is paused. Otherwise the
    /// preview tile is hidden and the selection is reset to 0. It also returns early while
    /// UICAMERA.selectedObject2() gives an object.
    /// </summary>
    void ShipBuilder()
    {
        if (PauseMenu.instance.menu != "SHIP SYSTEM" || !Simulation.instance.pause)
        {
            PaintTile.transform.position = new Vector3(10000, 10000, 10000);
            if (tile_index != 0)
            {
                tile_index = 0;
                PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
            }
            return;
        }
        if (UICAMERA.selectedObject2() != null) { return; }
        
        if (lastShipItemCount != instance.OurShipDATA.GetComponentsInChildren<ShipItemData>().Length)
        {
            lastShipItemCount = instance.OurShipDATA.GetComponentsInChildren<ShipItemData>().Length;
            ClearAllowedAreas();
            SetAllowedAreas();
        }


        bool removedTile = false;
        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit))
        {

            mouseposition = hit.point;
            Vector3 worldPos = new Vector3(hit.point.x, hit.point.y, 0);
            // Snaps the hit to the grid. For example, (-15.4,-6.6) becomes (-15,-7). z drops the
            // hit depth and becomes 0 plus the selected tile's LAYER, which is the z that
            // ConstructTile names the tile with.
            worldPos.x = Mathf.Round(worldPos.x / 1f) * 1f;
            worldPos.y = Mathf.Round(worldPos.y / 1f) * 1f;
            worldPos.z = Mathf.Round(worldPos.z / 1f) * 1f + Tiles[tile_index].LAYER;

            // Only hits on colliders tagged "mask" drive the editor. The preview is drawn 10 units
            // nearer in z at 0.4 scale.
            if (hit.collider.tag == "mask")
            {
                PaintTile.transform.position = new Vector3(worldPos.x, worldPos.y, worldPos.z - 10f);
                PaintTile.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();

                if (Input.GetMouseButtonDown(0) && tile_index == 0 && !Simulation.instance.menu)
                {
                    instance.OurShipDATA.ourmaxhp = 0.1f;
                }
                if (Input.GetMouseButtonDown(0) && tile_index > 0)
                {
                    // Builds the same "x_y_z" name that ConstructTile gives, so only a tile at
                    // exactly this layer is found. For example, (-15,-7,2) looks up "-15_-7_2".
                    Transform check = OurShip.transform.Find((worldPos.x).ToString() + "_" + (worldPos.y).ToString() + "_" + (worldPos.z).ToString());

                    if (!AllowBuildHere((int)worldPos.x, (int)worldPos.y))
                    {
                        return;
                    }


                    // SailsAmount reads the cached ShipItems. Above 3 means four sails already
                    // exist, so a fifth is refused.
                    if (instance.Tiles[tile_index].NAME.Contains("SAIL")  && SailsAmount() > 3)
                    {
                        DisplayText(Color.white, "ONLY 4 SAILS IS ALLOWED", 1f, (mouseposition + new Vector3(0, 0, -100)), new Vector3(0, 0, 0));
                        return;
                    }
                    // GRAVITY tiles need a table tile or a solid block in the cell directly below
                    // (y-1).
                    if (instance.Tiles[tile_index].GRAVITY && !HasTableOnSpot(new Vector3(worldPos.x, worldPos.y - 1, worldPos.z)) && !HasBlockTileOnSpot(new Vector3(worldPos.x, worldPos.y - 1, worldPos.z)))
                    {
                        DisplayText(Color.white, "THIS ITEM CANT FLOAT", 1f, (mouseposition + new Vector3(0, 0, -100)), new Vector3(0, 0, 0));
                        return;
                    }
                    // The cell must have no tile at this exact layer and no solid tile in the
                    // nearby z band. It must also meet one of three rules: it touches a solid
                    // neighbour, or the new tile is not a BLOCK and has no solid neighbour, or it
                    // is the start cell (-17,-7). The start-cell test compares formatted strings.
                    if (
                        (check == null && !HasBlockTileOnSpot(worldPos) && HasBlocksNear(worldPos)) ||
                        (check == null && !HasBlockTileOnSpot(worldPos) && !HasBlocksNear(worldPos) && !Tiles[tile_index].BLOCK) ||
                        (check == null && !HasBlockTileOnSpot(worldPos) && worldPos.x.ToString() == "-17" && worldPos.y.ToString() == "-7")
                     )
                    {

                        // Tile 16, the one ConstructTile gives a sail prefab, is placed only over
                        // a tile whose sprite equals 10 within z -8..7 of the cell.
                        if (check == null && tile_index == 16 && !HasTileOnSpot(worldPos, 10)) { return; }
                        // scan=true halves the new tile's HP, prefills its food and cannons where
                        // its template says so, and rescans pathfinding.
                        GameObject newTile = ConstructTile(worldPos, tile_index, true, false);


                        Vector3 ppos = newTile.transform.localPosition;

                        //UPDATE EDITOR TOO
                        ClearAllowedAreas();
                        SetAllowedAreas();

                        // Other tiles drop in from 30 units above over 0.4 s. Tile 16 is left
                        // where ConstructTile put it.
                        if (tile_index != 16)
                        {
                            TweenPosition twn = newTile.AddComponent<TweenPosition>();
                            twn.from = ppos + new Vector3(0, 30, 0);
                            twn.to = ppos;
                            twn.duration = 0.4f;
                            twn.Play(true);
                            twn.enabled = true;
                        }
                        // Plays a click sound through the first ShipItemsList entry's
                        // UIButtonSound.
                        STATE.instance.ShipItemsList[0].GetComponentInChildren<UIButtonSound>().OnClick();
                        // Takes one from the tile stack. true means the stack entry was removed,
                        // and the selection is then cleared below.
                        bool stackUsedUp = DeleteCurrentTileFromInventory(tile_index,1);
                        PauseMenu.instance.DisplayCategory();

                        // Tile 5 is flipped about Y when a solid block is on its right.
                        if (tile_index == 5 && HasBlockTileOnSpot((worldPos + new Vector3(1, 0, 0))))
                        {
                            newTile.transform.Rotate(new Vector3(0, 1, 0), 180, Space.World);
                        }
                        if (stackUsedUp)
                        {
                            tile_index = 0;
                            PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                            PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                        }

                    }
                    else if (check != null)
                    {
                        if (!check.collider.isTrigger)
                        {
                            check.transform.Rotate(new Vector3(0, 0, 1), 90, Space.World);
                        }
                        else
                        {
                            check.transform.Rotate(new Vector3(0, 1, 0), 180, Space.World);
                        }


                    }
                }
                else if (Input.GetMouseButtonDown(0))
                {
                    //IF CROSSHAIR AND TILE HAS BLOCK
                    Transform check = OurShip.transform.Find((worldPos.x).ToString() + "_" + (worldPos.y).ToString() + "_" + (worldPos.z).ToString());
                    if (check != null)
                    {
                        if (!check.collider.isTrigger)
                        {
                            check.transform.Rotate(new Vector3(0, 0, 1), 90, Space.World);
                        }
                        else
                        {
                            check.transform.Rotate(new Vector3(0, 1, 0), 180, Space.World);
                        }

                    }
                }

                // Right click removes at most one tile in this cell and returns it to inventory.
                // If nothing is removed, the selection is cleared. The category list is redrawn
                // either way.
                if (Input.GetMouseButtonDown(1))
                {
                    removedTile = DeleteAllTiles(worldPos);
                    if (!removedTile)
                    {
                        tile_index = 0;
                        PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                        PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                    }
                    PauseMenu.instance.DisplayCategory();
                }
            }
        }
    }
    /// <summary>
    /// Subtracts from the first "tiles" entry with this index. It removes the entry and returns
    /// true once the amount reaches 0 or below; for example, 1-1 = 0 removes it. It returns false
    /// both for a stack that is only partly used and when no matching entry exists.
    /// </summary>
    internal bool DeleteCurrentTileFromInventory(int index, int amount)
    {


        for (int i = 0; i < OurShipDATA.ITEMS.size; i++)
        {
            if (OurShipDATA.ITEMS[i].index == index && OurShipDATA.ITEMS[i].category == "tiles")
            {
                OurShipDATA.ITEMS[i].amount-=amount;
                if (OurShipDATA.ITEMS[i].amount <= 0)
                {

                    OurShipDATA.ITEMS.RemoveAt(i);

                    return true;
                }
                return false;
            }
        }
        return false;

    }
    /// <summary>
    /// Adds to the first matching "tiles" stack and returns true, or appends a new entry and
    /// returns false.
    /// </summary>
    internal bool AddTileFromInventory(int index,int amount)
    {


        for (int i = 0; i < OurShipDATA.ITEMS.size; i++)
        {
            if (OurShipDATA.ITEMS[i].index == index && OurShipDATA.ITEMS[i].category == "tiles")
            {
                OurShipDATA.ITEMS[i].amount+=amount;
                return true;
            }
        }

        Item it = new Item();
        it.index = index;
        it.category = "tiles";
        it.amount = amount;

        OurShipDATA.ITEMS.Add(it);
        return false;

    }
    /// <summary>
    /// Counts items whose tile name contains "SAIL", using the ShipItems array as last refreshed by
    /// SetAllowedAreas.
    /// </summary>
    public int SailsAmount()
    {
        int sails = 0;
        for (int i = 0; i < OurShipDATA.ShipItems.Length; i++)
        {
            
            if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].NAME.Contains("SAIL"))
            {
                sails++;
            }
        }
        return sails;
    }

    /// <summary>
    /// Creates a tile under OurShip and names it "x_y_z" after newPosition, which is how every spot
    /// check later finds it. Layer and collider follow the template, checked in order: no BLOCK,
    /// WALKABLE, LADDER or DESTROYD flag gives a trigger on layer 10; WALKABLE gives a trigger on
    /// layer 10; LADDER gives a trigger on layer 12 with the box grown by 0.9 in x and y; DESTROYD
    /// gives layer 21; anything else gives a solid on layer 11.
    /// </summary>
    public GameObject ConstructTile(Vector3 newPosition, int tile_index, bool scan, bool force)
    {
        GameObject considered = Instantiate(TilePrefab) as GameObject;
        considered.transform.parent = OurShip.transform;
        considered.transform.position = newPosition;
        considered.name = (newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z).ToString();
        if (!Tiles[tile_index].BLOCK && !Tiles[tile_index].WALKABLE && !Tiles[tile_index].LADDER && !Tiles[tile_index].DESTROYD)
        {

            GetMaterial(considered, tile_index);
            considered.collider.isTrigger = true;
            considered.layer = 10;

        }
        else
        {
            if (Tiles[tile_index].WALKABLE) { considered.layer = 10; considered.collider.isTrigger = true; }
            else if (Tiles[tile_index].LADDER)
            {
                considered.layer = 12;
                considered.collider.isTrigger = true;
                (considered.collider as BoxCollider).size += new Vector3(0.9f, 0.9f, 0);
            }
            else if (Tiles[tile_index].DESTROYD)
            {
                considered.layer = 21;
            }
            else { considered.layer = 11; }

            GetMaterial(considered, tile_index);
        }

        // Fresh stats from the template: HP is full, FOOD is 0 with the whole FOODMAX in
        // FOODSTOCK, and no cannons are loaded.
        ShipItemData item = considered.GetComponent<ShipItemData>();
        item.HP = Tiles[tile_index].HP;
        item.MAXHP = Tiles[tile_index].HP;
        item.FOOD = 0;
        item.FOODMAX = Tiles[tile_index].FOOD;
        item.FOODSTOCK = Tiles[tile_index].FOOD;
        item.CANNONS_MAX = Tiles[tile_index].CANNONS;
        item.CANNONS = 0;

        item.TILE_INDEX = tile_index;
        item.ORIGINAL_POS = newPosition;

        item.team = 0;
  

        // When scan or force is set, HP is halved (100 becomes 50). AUTOPREPARE tiles move all
        // food from stock into FOOD. Non-CANNON tiles with capacity start fully loaded.
        if (scan || force)
        {
            item.HP = item.HP /2;
            if(Tiles[tile_index].AUTOPREPARE)
            {
                item.FOOD = item.FOODMAX;
                item.FOODSTOCK = 0;
        
            }
            if (Tiles[tile_index].CANNONS > 0 && !Tiles[tile_index].CANNON)
            {
                item.CANNONS = item.CANNONS_MAX;
          
            }
        }
        considered.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
        considered.GetComponent<AnimateTiledTexture>().enabled = true;
        // Tile 16 hides its own renderer and carries a sail prefab child. The tile then moves to z
        // -15, taking the sail with it, while its name keeps the original z.
        if (tile_index == 16)
        {
            GameObject sail = Instantiate(instance.SAILPREFAB,newPosition,Quaternion.identity) as GameObject;
            considered.renderer.enabled = false;
            sail.transform.position = newPosition;
            sail.transform.parent = considered.transform;
            considered.transform.position = new Vector3(newPosition.x, newPosition.y, -15);
        }

        // A template light prefab, if any, is attached at the tile's centre.
        if (Tiles[tile_index].LightEmit != null)
        {
            GameObject lightEmitter = Instantiate(Tiles[tile_index].LightEmit) as GameObject;
            lightEmitter.transform.parent = considered.transform;
            lightEmitter.transform.localPosition = Vector3.zero;
        }


        // The A* pathfinding graph is rescanned for the new tile. Bulk builds can pass scan=false
        // to skip this.
        if (scan)
        {
            AstarPath.active.Scan();
        }



        // CRAP tiles become loose physics objects on layer 13 with a solid 0.4 box and a
        // RandomPrefabs[1] prop. They are renamed "crap", so name lookups no longer find them, and
        // the removal and neighbour checks also skip them by flag. Without scan they start 0.6
        // higher.
        if (Tiles[tile_index].CRAP)
        {

            considered.AddComponent<Rigidbody>();
            considered.layer = 13;
            (considered.collider as BoxCollider).size = new Vector3(0.4f, 0.4f, 0.4f);

            considered.collider.isTrigger = false;

            considered.AddComponent<IfAboveThenSlow>();
            GameObject crapProp = Instantiate(instance.RandomPrefabs[1]) as GameObject;
            crapProp.transform.parent = considered.transform;
            crapProp.transform.localPosition = Vector3.zero;



            considered.name = "crap";

            if (!scan)
            {
                considered.transform.position += new Vector3(0, 0.6f, 0);
            }

        }
        if (Tiles[tile_index].SHACKLE)
        {
            item.SHACKLED = 1;
        }

        // The "web" name is what HasWebsNear matches on.
        if (Tiles[tile_index].WEB)
        {
            considered.name = "web";
        }



        lastps = newPosition;
        return considered;
    }

    /// <summary>
    /// Copies SLEEP_RECOVER, then gives every tile of the same index one shared Material. The cache
    /// is keyed by material name, set to the index string. The first tile of an index clones the
    /// non-block or block base material and stores it.
    /// </summary>
    public void GetMaterial(GameObject tileObject, int _tile_index)
    {
        ShipItemData item = tileObject.GetComponent<ShipItemData>();
        item.SLEEP_RECOVER = Tiles[_tile_index].SLEEP_RECOVER;


        for (int i = 0; i < instancedMaterials.Count; i++)
        {
            if (instancedMaterials[i].name == _tile_index.ToString())
            {
                tileObject.renderer.material = instancedMaterials[i];
                return;
            }
        }

        if (!Tiles[_tile_index].BLOCK)
        {
            tileObject.renderer.material = new Material(TileMaterialNonBlock);
        }
        else
        {
            tileObject.renderer.material = new Material(TileMaterial);
        }

        tileObject.renderer.material.name = _tile_index.ToString();
        instancedMaterials.Add(tileObject.renderer.material);
    }
    private List<Material> instancedMaterials = new List<Material>();
    /// <summary>
    /// Scans z offsets -5..4 and removes only the first non-CRAP tile it finds. Before destroying
    /// it, paths aimed at its original position are reset and the tile is returned to the
    /// inventory.
    /// </summary>
    private bool DeleteAllTiles(Vector3 newPosition)
    {

        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                OurShipDATA.ResetGoingTo(check.gameObject.GetComponent<ShipItemData>().ORIGINAL_POS);
                AddTileFromInventory(check.gameObject.GetComponent<ShipItemData>().TILE_INDEX,1);
                Destroy(check.gameObject);
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// true if any tile in the cell within z offsets -5..4 has a solid (non-trigger) collider. For
    /// example, z=2 checks names ending in -3 through 6.
    /// </summary>
    internal bool HasBlockTileOnSpot(Vector3 newPosition)
    {
        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && check.collider != null && !check.collider.isTrigger)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// true if a "web" item is within 1 unit on both axes, or a light-emitting tile is within 1 in
    /// x and 3 in y. It uses live transform positions from the cached ShipItems.
    /// </summary>
    internal bool HasWebsNear(Vector3 newPosition)
    {
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
            {
                if (instance.OurShipDATA.ShipItems[i].name == "web")
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 1f)
                    {
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 1f)
                        {
                            return true;
                        }
                    }
                }
                if (instance.Tiles[instance.OurShipDATA.ShipItems[i].TILE_INDEX].LightEmit != null)
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 1f)
                    {
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 3f)
                        {
                            return true;

                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the position of the first trigger-collider item within 0.7 on both axes, or
    /// Vector3.zero when none is that close.
    /// </summary>
    internal Vector3 GetPostionOfWall(Vector3 newPosition)
    {
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
            {
                if (instance.OurShipDATA.ShipItems[i].collider != null && instance.OurShipDATA.ShipItems[i].collider.isTrigger)
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 0.7f)
                    {
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 0.7f)
                        {
                            return instance.OurShipDATA.ShipItems[i].transform.position;
                        }
                    }
                }
                
            }
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Checks the four neighbour cells (right, left, up, down), each across z offsets -5..4, for a
    /// solid non-CRAP tile.
    /// </summary>
    private bool HasBlocksNear(Vector3 _newPosition)
    {

        Vector3 newPosition = new Vector3(_newPosition.x + 1, _newPosition.y, _newPosition.z);
        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && check.collider != null && !check.collider.isTrigger && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                return true;
            }
        }

        newPosition = new Vector3(_newPosition.x - 1, _newPosition.y, newPosition.z);
        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && check.collider != null && !check.collider.isTrigger && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                return true;
            }
        }

        newPosition = new Vector3(_newPosition.x, _newPosition.y + 1, newPosition.z);
        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && check.collider != null && !check.collider.isTrigger && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                return true;
            }
        }
        newPosition = new Vector3(_newPosition.x, _newPosition.y - 1, newPosition.z);
        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && check.collider != null && !check.collider.isTrigger && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Like HasBlockTileOnSpot, but any non-CRAP tile counts, trigger or not.
    /// </summary>
    private bool HasBAnyTileOnSpot(Vector3 newPosition)
    {
        for (int i = -5; i < 5; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the wider band of z offsets -8..7 and matches on the tile's displayed sprite value, not
    /// its TILE_INDEX. It matches when that template's INDEX equals _tileindex.
    /// </summary>
    private bool HasTileOnSpot(Vector3 newPosition, int _tileindex)
    {
        for (int i = -8; i < 8; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && check.GetComponent<AnimateTiledTexture>()._sprite == _tileindex && !instance.Tiles[check.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Uses the sprite value as an index into Tiles to read its TABLE flag, across z offsets -8..7.
    /// </summary>
    private bool HasTableOnSpot(Vector3 newPosition)
    {
        for (int i = -8; i < 8; i++)
        {
            Transform check = OurShip.transform.Find((newPosition.x).ToString() + "_" + (newPosition.y).ToString() + "_" + (newPosition.z + i).ToString());
            if (check != null && instance.Tiles[check.GetComponent<AnimateTiledTexture>()._sprite].TABLE)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any list entry can be picked. An empty
    /// list spawns nothing.
    /// </summary>
    internal void HitEffect(Vector3 pos)
    {
        if (instance.HitEffects.Count > 0)
        {
            Instantiate(instance.HitEffects[UnityEngine.Random.Range(0, instance.HitEffects.Count)].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }
    internal void DeathEffect(Vector3 pos)
    {
        if (instance.DeathEffects.Count > 0)
        {
            Instantiate(instance.DeathEffects[UnityEngine.Random.Range(0, instance.DeathEffects.Count)].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }
    /// <summary>
    /// index is not range-checked; only an empty list is guarded.
    /// </summary>
    internal void OtherEffect(Vector3 pos,int index)
    {
        if (instance.OtherEffects.Count > 0)
        {
            Instantiate(instance.OtherEffects[index].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }
    internal void BloodEffect(Vector3 pos)
    {
        if (instance.BloodEffects.Count > 0)
        {
            Instantiate(instance.BloodEffects[UnityEngine.Random.Range(0, instance.BloodEffects.Count)].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }
    /// <summary>
    /// Each gut piece is parented to the given ship, so it moves with it, and is pushed along
    /// expldirection.
    /// </summary>
    internal void GutsEffect(Vector3 pos, Vector3 expldirection,ShipData ship)
    {
        if (instance.Guts.Count > 0)
        {
            GameObject gut = Instantiate(instance.Guts[UnityEngine.Random.Range(0, instance.Guts.Count)].Effect) as GameObject;
            gut.transform.position = pos;
            gut.transform.parent = ship.transform;
            gut.rigidbody.AddForce(expldirection, ForceMode.Force);
        }
    } 
    internal void SpawnBloodCube(Vector3 pos, Vector3 expldirection, ShipData ship)
    {
        GameObject bloodCube = Instantiate(instance.BloodCube, pos, new Quaternion(0, 0, 0, 0)) as GameObject;
        bloodCube.transform.parent = ship.transform;
        bloodCube.rigidbody.AddForce(expldirection, ForceMode.Force);
    }    
    /// <summary>
    /// Skipped while the simulation menu is up. The text is parented to the NGUI camera and scaled
    /// to 2000.
    /// </summary>
    internal void DisplayDamage(Color vari,int damage, Vector3 pos, Vector3 expldirection)
    {
        if (Simulation.instance.menu) { return; }
        GameObject floatingText = Instantiate(instance.DamageText, pos, new Quaternion(0, 0, 0, 0)) as GameObject;
        floatingText.GetComponentInChildren<UILabel>().color = vari;
        floatingText.transform.parent = instance.NGUICamera.transform;
        floatingText.transform.localScale = new Vector3(2000, 2000, 2000);
        floatingText.GetComponentInChildren<UILabel>().text = damage.ToString();
        floatingText.rigidbody.AddForce(expldirection, ForceMode.Force);
    }
    /// <summary>
    /// Same as DisplayDamage, except the 1500 size goes into the TweenScale start value instead of
    /// localScale.
    /// </summary>
    internal void DisplayCombatMessage(Color vari, string message, Vector3 pos, Vector3 expldirection)
    {
        if (Simulation.instance.menu) { return; }
        GameObject floatingText = Instantiate(instance.DamageText, pos, new Quaternion(0, 0, 0, 0)) as GameObject;
        floatingText.GetComponentInChildren<UILabel>().color = vari;
        floatingText.transform.parent = instance.NGUICamera.transform;
        floatingText.GetComponent<TweenScale>().from = new Vector3(1500, 1500, 1500);
        floatingText.GetComponentInChildren<UILabel>().text = message.ToString();
        floatingText.rigidbody.AddForce(expldirection, ForceMode.Force);
    }
    /// <summary>
    /// Sets a manual kill time of now+time. Below 99 seconds, scale and position tweens run over
    /// that time and the end point moves by expldirection; for example, time=1 animates and removes
    /// the text after 1 s. At 99 or more the timer component is removed, so the returned object
    /// lasts until the caller destroys it.
    /// </summary>
    internal GameObject DisplayText(Color vari, string _text, float time, Vector3 pos, Vector3 expldirection)
    {
        GameObject floatingText = Instantiate(instance.MessageText, pos, new Quaternion(0, 0, 0, 0)) as GameObject;

        floatingText.transform.parent = instance.NGUICamera.transform;
        floatingText.transform.localScale = new Vector3(2000, 2000, 2000);
        floatingText.GetComponentInChildren<UILabel>().text = _text.ToString();
        floatingText.GetComponentInChildren<UILabel>().color = vari;

        floatingText.GetComponent<DestroyAfterSomeTime>().manual = true;
        floatingText.GetComponent<DestroyAfterSomeTime>().manualKillTime = Time.time + time;

        if (time < 99)
        {
            TweenScale twsc = floatingText.GetComponentInChildren<TweenScale>();
            twsc.duration = time;
            twsc.Reset();
            twsc.Play(true);

            TweenPosition twpos = floatingText.GetComponentInChildren<TweenPosition>();
            twpos.duration = time;
            twpos.Reset();
            twpos.to += expldirection;
            twpos.enabled = true;
            twpos.Play(true);
        }
        else
        {
            Destroy(floatingText.GetComponent<DestroyAfterSomeTime>());
        }
        return floatingText;
    }
    /// <summary>
    /// Only pos.x is used. The tween replays from (pos.x,0,0) back to the origin, so each call
    /// restarts the shake.
    /// </summary>
    internal void ShakeMainCamera(Vector3 pos)
    {


        MainCameraTweener.from = new Vector3( pos.x , 0, 0);
        MainCameraTweener.to = new Vector3(0, 0, 0);
        MainCameraTweener.Reset();
        MainCameraTweener.enabled = true;
        MainCameraTweener.Play(true);
    }
}
