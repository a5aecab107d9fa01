/*
 * Drives a minimap and a full-screen map, both drawn by one orthographic camera looking straight
 * down. In the small mode the camera follows the player or the active vehicle each LateUpdate. In
 * the full mode it is panned by rigidbody force and clamped to bounds that depend on zoom. Scene
 * icons are gathered, sorted by priority and scaled with camera size, and when the full map opens,
 * filters show or hide them and build a left-hand list whose entries select and centre their
 * icons. Network players get marker objects that are added on spawn and removed once their player
 * is gone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

//class to handle all map screen
public class UIMap : MonoBehaviour
{
    /// <summary>
    /// SMALL is the minimap that follows and turns with the player; NORMAL is the full map,
    /// north-up and panned freely.
    /// </summary>
    public enum MapCameraMode { SMALL, NORMAL}
    public MapCameraMode mode;
    /// <summary>
    /// normalCameraSize is used for the minimap and fullCameraSize when the map opens. Zoom keeps
    /// the size between minCameraSize and maxCameraSize, which also span the 0..1 factor used to
    /// scale icons.
    /// </summary>
    public float normalCameraSize = 150;
    public float fullCameraSize = 155;
    public float minCameraSize = 120;
    public float maxCameraSize = 180;
    /// <summary>
    /// Markers sit one unit below the map camera height, so they stay just under the camera as it
    /// looks straight down.
    /// </summary>
    public float mapCameraHeight = 1700;
    public float playerMapHeight = 1699;

    /// <summary>
    /// maxX, minX, maxZ and minZ hold the limits for the camera centre, derived from the const_
    /// bounds by RecalculateMapBounds; the starting values here are replaced in Start.
    /// </summary>
    float maxX;
    public GameObject player;
    public RectTransform north;

    [Header("Map bounds")]
    public float const_maxX = 276;
    public float const_minX = -1178;
    public float const_maxZ = -296;
    public float const_minZ = -1754;

    [Header("Left Menu Prefabs")]
    public RectTransform simpleItem;
    public RectTransform farmBuildingItem;
    public RectTransform grainDealerItem;
    public RectTransform vehicleItem;
    public RectTransform fieldItem;

    public RectTransform smallMap;
    public RectTransform normalMap;
    public RectTransform itemsList;

    public Animator showHideAnimator;

    public Camera renderTextureCam;
    public Camera UICamera;

    /// <summary>
    /// Icons known to the map, kept in priority order by UpdatePointsList; entries can refer to
    /// destroyed objects, which is why several loops skip null entries.
    /// </summary>
    List<MapIconPoint> iconPoints = new List<MapIconPoint>();
    bool state = true;
    /// <summary>
    /// Accumulated by SetDragPosition, with screen x mapped to world x and screen y to world z.
    /// </summary>
    Vector3 DragOffset = Vector3.zero;
    public Vector2 DragMovementSpeed = new Vector2(0.5f, 0.35f);

    float mapHeight;
    float mapWidth;
    /// <summary>
    /// The icon that is currently pulsing, so that selecting another icon or closing the map can
    /// stop its pulse.
    /// </summary>
    MapIconPoint lastItem;
    /// <summary>
    /// Kept because the main camera is deactivated while the full map is open, and Camera.main does
    /// not return an inactive camera; this reference is needed to turn it back on.
    /// </summary>
    Camera mainCamera;
    /// <summary>
    /// While false, LateUpdate reapplies each marker's player colour every frame in multiplayer
    /// games; AddNewPlayer resets it to false.
    /// </summary>
    bool colorSet = false;

    float minX = -948;
    float maxZ = -497;
    float minZ = -1518;
    Transform playerTransform;
    Transform renderTextureTransform;

    public UIMapFilter[] filters;
    public UnityEngine.UI.ScrollRect scrollRect;

    /// <summary>
    /// List entries built by CheckFilters, one per icon the first time its type is shown; their
    /// order gives the scroll position in SelectItem.
    /// </summary>
    List<MapItem> mapItems = new List<MapItem>();

    /// <summary>
    /// Pairs a network player with the marker object that LateUpdate moves to follow it.
    /// </summary>
    struct PlayerMark { public MgNetworkPlayer netPlayer;   public GameObject mark; public PlayerMark(MgNetworkPlayer newPlayer, GameObject newMark) {
            netPlayer = newPlayer;
            mark = newMark;
        } };

    List<PlayerMark> players;

    /// <summary>
    /// Created in Awake so the list exists before OnEnable adds the players already spawned.
    /// </summary>
    void Awake() {
        players = new List<PlayerMark>();
    }

    /// <summary>
    /// Null players and players already registered are ignored, so repeated spawn events and the
    /// OnEnable scan never create duplicate markers.
    /// </summary>
    public void AddNewPlayer(MgNetworkPlayer newPlayer) {
        if (newPlayer == null) {
            return;
        }

        if (players != null) {
            for (int a = 0; a < players.Count; a++) {
                if (players[a].netPlayer == newPlayer)
                {
                    return;
                }
            }


            // Spawned from the player prefab at the player's pose; LateUpdate moves it every frame
            // to playerMapHeight.
            GameObject newMark = Instantiate(player, newPlayer.transform.position, newPlayer.transform.rotation);
            if(GameController.getInstance().muliplayerGame)
            {
                newMark.GetComponent<MapIconPlayerColor>().SetIconColor(newPlayer.playerColor);
            }

            players.Add(new PlayerMark(newPlayer, newMark));

            // Rescales the new marker to the current zoom and refreshes which transform the
            // minimap follows.
            CheckTransform();

            colorSet = false;
        }

    }


    // Use this for initialization
    void Start()
    {
        // Starts at the minimap size and derives the camera limits from it before any frame clamps
        // the camera.
        renderTextureCam.GetComponent<Camera>().orthographicSize = normalCameraSize;

        RecalculateMapBounds();

        mapHeight = Mathf.Abs(const_maxZ - const_minZ);
        mapWidth = Mathf.Abs(const_maxX - const_minX);
    }
    void OnEnable()
    {
        // Every subscription made here is removed in OnDisable, so a disabled map receives no
        // callbacks.
        UIControl.OnClosePopups += UIControl_OnClosePopups;

        EventsManager.OnEnterVehicleAction += OnEnterVehicleAction;
        EventsManager.OnExitVehicleAction += OnExitVehicleAction;
        EventsManager.OnSellVehicleAction += OnSellVehicleAction;
        EventsManager.OnVehicleChange += OnVehicleChange;
        EventsManager.OnNetworkPlayerSpawned += AddNewPlayer;
        GameController.OnGameStarted += CheckTransform;
        GameController.OnGameEnded += OnGameEnded;
        // Players spawned before this object was enabled missed OnNetworkPlayerSpawned, so they
        // are added from the manager's list instead.
        if (MgNetworkManager.GetInstance() != null && MgNetworkManager.GetInstance().PlayerObjects != null)
        {
            for (int a = 0; a < MgNetworkManager.GetInstance().PlayerObjects.Count; a++)
            {
                AddNewPlayer(MgNetworkManager.GetInstance().PlayerObjects[a].GetComponent<MgNetworkPlayer>());
            }

        }
        // Sets renderTextureTransform before the first Update reads it, and sets playerTransform
        // if a Player exists.
        CheckTransform();
    }

    /// <summary>
    /// When the game ends, vehicle icons and their list entries are destroyed and all player
    /// markers are removed; icons of other types stay.
    /// </summary>
    void OnGameEnded()
    {
        // Searches the scene rather than iconPoints, so vehicle icons that were never gathered
        // into the list are removed as well.
        List<MapIconPoint> tempPoints = ((MapIconPoint[])FindObjectsOfType(typeof(MapIconPoint))).ToList();
        for (int i = 0; i < tempPoints.Count; i++)
        {
            if (tempPoints[i].type == MapIconPoint.MapIconType.VEHICLE)
            {
                if(tempPoints[i].listItem != null)
                {
                    Destroy(tempPoints[i].listItem.gameObject);
                }
                Destroy(tempPoints[i].gameObject);
            }
        }
        ClearPlayers();
    }

    /// <summary>
    /// Each of the four vehicle handlers re-runs CheckTransform, so the map follows the vehicle or
    /// the player on foot, whichever is current.
    /// </summary>
    void OnVehicleChange()
    {
        CheckTransform();
    }
    void OnExitVehicleAction(Vehicle vehicle)
    {
        CheckTransform();
    }
    void OnSellVehicleAction(FarmVehicle vehicle)
    {
        CheckTransform();
    }
    void OnEnterVehicleAction(Vehicle vehicle)
    {
        CheckTransform();
    }

    void OnDisable()
    {
        UIControl.OnClosePopups -= UIControl_OnClosePopups;

        EventsManager.OnEnterVehicleAction -= OnEnterVehicleAction;
        EventsManager.OnExitVehicleAction -= OnExitVehicleAction;
        EventsManager.OnSellVehicleAction -= OnSellVehicleAction;

        GameController.OnGameStarted -= CheckTransform;

        EventsManager.OnVehicleChange -= OnVehicleChange;
        EventsManager.OnNetworkPlayerSpawned-= AddNewPlayer;
        GameController.OnGameEnded -= OnGameEnded;
        // Markers are destroyed on disable; OnEnable recreates them from the manager's list of
        // players.
        ClearPlayers();
    }

    void ClearPlayers() {

        if (players != null) {
            for (int a = 0; a < players.Count; a++) {
                Destroy(players[a].mark);
            }
            players.Clear();
        }
    }

    /// <summary>
    /// Refreshes the icon list and rescales icons and markers to the current camera size. It also
    /// picks what the minimap follows: the active vehicle when the player is in one, otherwise the
    /// player.
    /// </summary>
    void CheckTransform()
    {
        UpdatePointsList();

        // Maps camera size to a 0..1 factor. Size 150 gives (150-120)/(180-120) = 0.5, so icons
        // scale to Mathf.Lerp(13, 50, 0.5) = 31.5. Mathf.Lerp clamps the factor, so sizes outside
        // the range give 13 or 50.
        float lerper = (renderTextureCam.GetComponent<Camera>().orthographicSize - minCameraSize) / (maxCameraSize - minCameraSize);
        float iconScale = Mathf.Lerp(13, 50, lerper);

        foreach (MapIconPoint p in iconPoints)
        {
            if (p != null)
            {
                Transform mapItemT = p.GetComponent<Transform>();
                if (mapItemT != null)
                {
                    mapItemT.localScale = new Vector3(iconScale, iconScale, iconScale);
                }
            }
        }



        for (int a = 0; a < players.Count; a++) {
            players[a].mark.transform.localScale = new Vector3(iconScale, iconScale, iconScale);
        }

        // Without a Player instance, playerTransform keeps its previous value, and LateUpdate does
        // nothing while that value is null.
        if (Player.GetInstance() != null)
        {
            if (Player.GetInstance().inVehicle)
            {
                playerTransform = Player.GetInstance().activeVehicle.GetComponent<Transform>();
            }
            else
            {
                playerTransform = Player.GetInstance().GetComponent<Transform>();
            }
        }
        renderTextureTransform = renderTextureCam.GetComponent<Transform>();
    }

    /// <summary>
    /// Adds the point without checking for duplicates; UpdatePointsList also appends any scene icon
    /// that is not yet listed.
    /// </summary>
    public void AddMapPoint(MapIconPoint point) {
        iconPoints.Add(point);
    }

    /// <summary>
    /// Closes the full map when popups are closed; an open minimap is left as it is.
    /// </summary>
    void UIControl_OnClosePopups()
    {
        if (mode == MapCameraMode.NORMAL) {
            OpenCloseMap();
        }
    }

    public void OpenCloseMap() {
        if (mode == MapCameraMode.SMALL)
        {
            // Opening the full map pauses the active vehicle and hides the main camera; closing it
            // resumes the vehicle and restores the camera.
            if (Player.GetInstance().GetActiveVehicle() != null)
            {
                Player.GetInstance().GetActiveVehicle().PauseVehicle();
            }
            smallMap.gameObject.SetActive(false);
            normalMap.gameObject.SetActive(true);
            mode = MapCameraMode.NORMAL;
            renderTextureCam.GetComponent<Camera>().orthographicSize = fullCameraSize;
            mainCamera = Camera.main;
            if (mainCamera != null) {
                mainCamera.gameObject.SetActive(false);
            }

            // Icons must be gathered before CheckFilters, so that new icons get their list entries
            // and filter visibility.
            UpdatePointsList();
            CheckFilters();

            // Icon animations are turned off while the full map is shown and turned back on in the
            // minimap.
            foreach (MapIconPoint p in iconPoints)
            {
                p.SetAnimationState(false);
            }

            // Bounds depend on camera size, so they are recomputed after the size change and the
            // camera is clamped at once rather than at the next LateUpdate.
            RecalculateMapBounds();
            KeepCameraInBounds();
            // Existing list entries refresh their contents each time the map opens.
            foreach (MapItem item in mapItems) {
                item.Refresh();
            }

        }
        else
        {
            if (Player.GetInstance() != null && Player.GetInstance().GetActiveVehicle() != null)
            {
                Player.GetInstance().GetActiveVehicle().ResumeVehicle();
            }
            smallMap.gameObject.SetActive(true);
            normalMap.gameObject.SetActive(false);
            mode = MapCameraMode.SMALL;
            renderTextureCam.GetComponent<Camera>().orthographicSize = normalCameraSize;
            RecalculateMapBounds();

            // Closing stops the pulse on the selected icon; lastItem itself keeps its value.
            if (lastItem != null)
            {
                lastItem.HidePulse();
            }

            if (mainCamera != null) {
                mainCamera.gameObject.SetActive(true);
            }

            foreach (MapIconPoint p in iconPoints)
            {
                p.SetAnimationState(true);
            }
        }

        // Uses the same scaling as CheckTransform. fullCameraSize 155 gives 35/60 ≈ 0.583 and a
        // scale of about 34.6; normalCameraSize 150 gives 31.5.
        float lerper = (renderTextureCam.GetComponent<Camera>().orthographicSize - minCameraSize) / (maxCameraSize - minCameraSize);
        float iconScale = Mathf.Lerp(13, 50, lerper);

        foreach (MapIconPoint p in iconPoints)
        {
            if (p != null)
            {
                Transform mapItemT = p.GetComponent<Transform>();
                if (mapItemT != null)
                {
                    mapItemT.localScale = new Vector3(iconScale, iconScale, iconScale);
                }
            }
        }



        for (int a = 0; a < players.Count; a++) {
            players[a].mark.transform.localScale = new Vector3(iconScale, iconScale, iconScale);
        }
    }

    /// <summary>
    /// Except works as a set difference, so an icon already listed is never appended again. The
    /// list is then re-sorted by priority, and because OrderBy is stable, equal priorities keep
    /// their current order.
    /// </summary>
    public void UpdatePointsList()
    {
        var newPoints = FindObjectsOfType<MapIconPoint>().Except(iconPoints);
        foreach (MapIconPoint p in newPoints)
        {
            iconPoints.Add(p);
        }

        iconPoints = iconPoints.OrderBy(g => g.priority).ToList();
    }

    /// <summary>
    /// Flips the animator's IsVisible flag, which shows or hides the left-hand list.
    /// </summary>
    public void ShowHideBuildingsList() {

        state = showHideAnimator.GetBool("IsVisible");
        showHideAnimator.SetBool("IsVisible", !state);
    }
    /// <summary>
    /// ZoomIn shrinks the orthographic size by 20, narrowing the view; ZoomOut grows it by 20.
    /// </summary>
    public void ZoomIn()
    {
        Zoom(-20);
    }
    public void ZoomOut()
    {
        Zoom(20);
    }

    /// <summary>
    /// Changes the camera size by value and clamps it to the min and max sizes: from 170, ZoomOut
    /// gives 190, which is clamped to 180.
    /// </summary>
    public void Zoom(float value)
    {
        renderTextureCam.GetComponent<Camera>().orthographicSize += value;
        if (renderTextureCam.GetComponent<Camera>().orthographicSize< minCameraSize)
        {
            renderTextureCam.GetComponent<Camera>().orthographicSize = minCameraSize;
        }
        if (renderTextureCam.GetComponent<Camera>().orthographicSize > maxCameraSize)
        {
            renderTextureCam.GetComponent<Camera>().orthographicSize = maxCameraSize;
        }

        // A larger size narrows the bounds, so a camera that was inside them may now be past one.
        // It is nudged back through the rigidbody by the zoom step (20 units inward for ZoomOut),
        // and KeepCameraInBounds in LateUpdate clamps whatever is left. cameraRigidbody here is
        // the one fetched by MoveCamera or KeepCameraInBounds.
        RecalculateMapBounds();
        if (renderTextureCam.transform.position.x < minX)
        {
            cameraRigidbody.MovePosition(cameraRigidbody.position + value * Vector3.right);
        }
        if (renderTextureCam.transform.position.x > maxX)
        {
            cameraRigidbody.MovePosition(cameraRigidbody.position - value * Vector3.right);
        }
        if (renderTextureCam.transform.position.z < minZ)
        {
            cameraRigidbody.MovePosition(cameraRigidbody.position + value * Vector3.forward);
        }
        if (renderTextureCam.transform.position.z > maxZ)
        {
            cameraRigidbody.MovePosition(cameraRigidbody.position - value * Vector3.forward);
        }


        // Icons are rescaled after every zoom: size 120 gives 13 and size 180 gives 50.
        float lerper = (renderTextureCam.GetComponent<Camera>().orthographicSize - minCameraSize) / (maxCameraSize - minCameraSize);
        float iconScale = Mathf.Lerp(13, 50, lerper);

        foreach (MapIconPoint p in iconPoints)
        {
            if (p != null)
            {
                Transform mapItemT = p.GetComponent<Transform>();
                if (mapItemT != null)
                {
                    mapItemT.localScale = new Vector3(iconScale, iconScale, iconScale);
                }
            }
        }

        for (int a = 0; a < players.Count; a++) {
            players[a].mark.transform.localScale = new Vector3(iconScale, iconScale, iconScale);
        }

    }


    /// <summary>
    /// Raycasts up to 1000 units from a screen position through the map camera. If the hit object,
    /// or one of its parents or children, carries a MapIconPoint, it turns on that icon's list
    /// toggle, pulses the icon and scrolls the list to it.
    /// </summary>
    public void SelectItem(Vector2 pos) {
        RaycastHit hit;
        Ray ray = renderTextureCam.ScreenPointToRay(pos);

        if(Physics.Raycast(ray, out hit, 1000)){
            
            MapIconPoint iconPoint = hit.transform.GetComponentInParent<MapIconPoint>();
            // The collider may sit above or below the icon component in the hierarchy, so both
            // directions are searched.
            if (iconPoint == null) {
                iconPoint = hit.transform.GetComponentInChildren<MapIconPoint>();
            }
            if(iconPoint){
                int index = 0;
                // All toggles are cleared first, so only the matching entry ends up on.
                itemsList.GetComponent<ToggleGroup>().SetAllTogglesOff();
                foreach (MapItem iconItem in mapItems)
                {
                    if (iconItem.iconPoint == iconPoint)
                    {
                        if (lastItem != null) {
                            lastItem.HidePulse();
                        }
                        iconItem.GetComponent<Toggle>().isOn = true;
                        lastItem = iconPoint;
                        iconPoint.ShowPulse();

                        // Scroll position comes from the entry's order: index 3 of 10 entries
                        // gives 1 - 3/10 = 0.7, where 1 is the top of the list.
                        scrollRect.normalizedPosition = new Vector2(0, 1 - (index*1.0f) / mapItems.Count);
                        // Clamps the camera's current position to the bounds; the camera is not
                        // moved to the icon.
                        if (renderTextureCam.transform.position.x < minX)
                        {
                            renderTextureCam.transform.position = new Vector3(minX, mapCameraHeight, renderTextureCam.transform.position.z);
                        }
                        if (renderTextureCam.transform.position.x > maxX)
                        {
                            renderTextureCam.transform.position = new Vector3(maxX, mapCameraHeight, renderTextureCam.transform.position.z);
                        }
                        if (renderTextureCam.transform.position.z < minZ)
                        {
                            renderTextureCam.transform.position = new Vector3(renderTextureCam.transform.position.x, mapCameraHeight, minZ);
                        }
                        if (renderTextureCam.transform.position.z > maxZ)
                        {
                            renderTextureCam.transform.position = new Vector3(renderTextureCam.transform.position.x, mapCameraHeight, maxZ);
                        }
                    }
                    // index counts every entry, matched or not, so it equals the entry's position
                    // in mapItems.
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Handles a list entry's toggle change. Any previous pulse is stopped; if the entry is now on
    /// and has an icon, the icon pulses and the camera is centred on it at mapCameraHeight, clamped
    /// to the bounds.
    /// </summary>
    public void ItemStateChanged(MapItem item) {

        if (lastItem != null) {
            lastItem.HidePulse();;
            lastItem = null;
        }

        if (item.GetComponent<Toggle>().isOn && item.iconPoint != null) {
            item.iconPoint.ShowPulse();;
            lastItem = item.iconPoint;
            // Clamping example: an icon at x = 200 with maxX = 126 puts the camera at x = 126.
            renderTextureCam.GetComponent<Transform>().position = new Vector3(item.iconPoint.GetComponent<Transform>().position.x, mapCameraHeight, item.iconPoint.GetComponent<Transform>().position.z);
            if (renderTextureCam.transform.position.x < minX)
            {
                renderTextureCam.transform.position = new Vector3(minX, mapCameraHeight, renderTextureCam.transform.position.z);
            }
            if (renderTextureCam.transform.position.x > maxX)
            {
                renderTextureCam.transform.position = new Vector3(maxX, mapCameraHeight, renderTextureCam.transform.position.z);
            }
            if (renderTextureCam.transform.position.z < minZ)
            {
                renderTextureCam.transform.position = new Vector3(renderTextureCam.transform.position.x, mapCameraHeight, minZ);
            }
            if (renderTextureCam.transform.position.z > maxZ)
            {
                renderTextureCam.transform.position = new Vector3(renderTextureCam.transform.position.x, mapCameraHeight, maxZ);
            }
        }
    }

    /// <summary>
    /// Centres the camera on the followed transform, which CheckTransform must have set; the bounds
    /// are enforced in the next LateUpdate.
    /// </summary>
    public void ShowPlayerPosition()
    {
        renderTextureCam.GetComponent<Transform>().position = new Vector3(playerTransform.position.x, mapCameraHeight, playerTransform.position.z);
    }

    /// <summary>
    /// Fetched lazily from the map camera by MoveCamera or KeepCameraInBounds.
    /// </summary>
    Rigidbody cameraRigidbody;
    /// <summary>
    /// Pushes the map camera with a force opposite to the drag, 50 per unit of delta: delta.x = 0.1
    /// gives a force of -5 on x.
    /// </summary>
    public void MoveCamera(Vector2 delta) {

        Vector3 diff = Vector3.zero;
        if (cameraRigidbody == null)
        {
            cameraRigidbody = renderTextureCam.GetComponent<Rigidbody>();
        }

        // An axis gets force only while the camera is inside that axis's limits or the push points
        // back inside. A camera resting at minX can therefore still be pushed toward positive x,
        // but not further out.
        if (renderTextureCam.transform.position.x > minX || delta.x < 0)
        {
            if (renderTextureCam.transform.position.x < maxX || delta.x > 0)
            {
                diff.x = delta.x * -50;
            }
        }

        // Drag y drives world z, with the same limit rule applied to minZ and maxZ.
        if (renderTextureCam.transform.position.z > minZ || delta.y < 0)
        {
            if (renderTextureCam.transform.position.z < maxZ || delta.y > 0)
            {
                diff.z = delta.y * -50;
            }
        }

        if (cameraRigidbody != null)
        {
            cameraRigidbody.AddForce(diff);
        }
    }

    /// <summary>
    /// The offset moves opposite to the drag and is scaled per axis: pos = (10, 4) with speeds
    /// (0.5, 0.35) subtracts 5 from x and 1.4 from z.
    /// </summary>
    public void SetDragPosition(Vector3 pos)
    {
        DragOffset.x += -pos.x * DragMovementSpeed.x;
        DragOffset.z += -pos.y * DragMovementSpeed.y;
    }

    bool isMousePressed;

    void Update()
    {
        Vector3 pos = renderTextureTransform.position;

        Vector3 target = pos + DragOffset;

        float distance = (target - renderTextureTransform.position).magnitude;
    }

    /// <summary>
    /// Runs after movement, so markers and the map camera use this frame's final positions; nothing
    /// happens until CheckTransform has found something to follow.
    /// </summary>
    void LateUpdate()
    {
        if (playerTransform == null) {
            return;
        }


        // Markers whose network player has been destroyed are removed. a-- stops the loop from
        // skipping the element that shifts into the removed slot.
        for (int a = 0; a < players.Count; a++) {
            if (players[a].netPlayer == null) {
                Destroy(players[a].mark);
                players.RemoveAt(a);
                a--;
                continue;
            }

            // Markers copy the player's x, z and heading, but sit at playerMapHeight and are
            // tilted 90° so they lie flat under the downward camera.
            players[a].mark.transform.position = new Vector3(players[a].netPlayer.transform.position.x, playerMapHeight, players[a].netPlayer.transform.position.z);
            players[a].mark.transform.eulerAngles = new Vector3(90, players[a].netPlayer.transform.eulerAngles.y, 0);


            if (GameController.getInstance().muliplayerGame && !colorSet)
            {
                players[a].mark.GetComponent<MapIconPlayerColor>().SetIconColor(players[a].netPlayer.playerColor);
            }
        }

        // The minimap centres on and turns with the followed transform, and the north indicator
        // rotates by the same heading. The full map stays north-up and keeps its panned position.
        if (mode == MapCameraMode.SMALL)
        {
            renderTextureTransform.position = new Vector3(playerTransform.position.x, mapCameraHeight, playerTransform.position.z);
            renderTextureTransform.eulerAngles = new Vector3(90, playerTransform.eulerAngles.y, 0);

            north.eulerAngles = new Vector3(0, 0, playerTransform.eulerAngles.y);
        }
        else
        {
            renderTextureTransform.eulerAngles = new Vector3(90, 0, 0);
        }


        // Runs every frame in both modes, clamping the camera and stopping its velocity on any
        // axis that has passed a limit.
        KeepCameraInBounds();

    }

    /// <summary>
    /// Shrinks the world bounds by the camera size on x, and on z by the size minus a term that
    /// depends on screen aspect. With size 150 on a 1920×1080 screen the term is 150 × (1 -
    /// 1080/1920) = 65.625, giving x in [-1028, 126] and z in [-1669.625, -380.375].
    /// </summary>
    private void RecalculateMapBounds()
    {
        float cameraRange = renderTextureCam.GetComponent<Camera>().orthographicSize;
        float cameraVerticalRange = cameraRange * (1f - ((float)Screen.height / Screen.width));
        maxX = const_maxX - cameraRange;
        maxZ = const_maxZ - cameraRange + cameraVerticalRange;
        minX = const_minX + cameraRange;
        minZ = const_minZ + cameraRange - cameraVerticalRange;
    }

    private void KeepCameraInBounds()
    {
        if (cameraRigidbody == null)
        {
            cameraRigidbody = renderTextureCam.GetComponent<Rigidbody>();
        }

        if (cameraRigidbody != null)
        {
            Vector3 vel = cameraRigidbody.velocity;
            Vector3 pos = renderTextureCam.transform.position;

            // Each condition reduces to the position test, so any position past a limit is set
            // back to it and that axis's velocity is zeroed, whichever way the camera is moving.
            // The z and x axes are handled independently.
            if ((vel.z > 0 && pos.z > maxZ) || pos.z > maxZ) 
            {
                pos.z = maxZ;
                vel.z = 0;
            }
            else if ((vel.z < 0 && pos.z < minZ) || pos.z < minZ)
            {
                pos.z = minZ;
                vel.z = 0;
            }

            if ((vel.x > 0 && pos.x > maxX) || pos.x > maxX)
            {
                pos.x = maxX;
                vel.x = 0;
            }
            else if ((vel.x < 0 && pos.x < minX) || pos.x < minX)
            {
                pos.x = minX;
                vel.x = 0;
            }

            // The clamped position is written to the transform directly, and the adjusted velocity
            // is written back to the rigidbody.
            renderTextureCam.transform.position = pos;
            cameraRigidbody.velocity = vel;
        }
    }

    /// <summary>
    /// Applies every filter to every icon of its types. Active filters show the icon and its list
    /// entry, building the entry the first time it is needed; inactive filters hide both. An icon
    /// whose type appears in several filters is set by each in turn, so the last such filter in the
    /// array decides.
    /// </summary>
    public void CheckFilters()
    {
        int childCount = itemsList.childCount;
        ToggleGroup tGroup = itemsList.GetComponent<ToggleGroup>();

        foreach(UIMapFilter filter in filters)
        {
            foreach (MapIconPoint.MapIconType filterType in filter.types)
            {
                foreach (MapIconPoint p in iconPoints)
                {
                    if (p == null)
                    {
                        continue;
                    }

                    if (p.type == filterType)
                    {
                        if (filter.isActive)
                        {
                            p.Show();
                            // Entries are built once per icon and kept on p.listItem; later calls
                            // only show or hide them.
                            if (p.listItem == null)
                            {
                                RectTransform newItem = null;

                                // The prefab, the component type and the Build call are all chosen
                                // by icon type; DEALER and FIELD both use the plain MapItem and
                                // differ only in prefab.
                                switch (p.type)
                                {
                                    case MapIconPoint.MapIconType.FARM_BUILDING:
                                        newItem = Instantiate(farmBuildingItem);
                                        break;
                                    case MapIconPoint.MapIconType.GRAIN_DEALER:
                                        newItem = Instantiate(grainDealerItem);

                                        break;
                                    case MapIconPoint.MapIconType.DEALER:
                                        newItem = Instantiate(simpleItem);
                                        break;
                                    case MapIconPoint.MapIconType.VEHICLE:
                                        newItem = Instantiate(vehicleItem);
                                        break;
                                    case MapIconPoint.MapIconType.FIELD:
                                        newItem = Instantiate(fieldItem);
                                        break;
                                }
                                // Parented under the list, then scale and local position are reset
                                // relative to the list.
                                newItem.SetParent(itemsList);
                                newItem.localScale = Vector3.one;
                                newItem.localPosition = Vector3.zero;

                                MapItem item = null;
                                switch (p.type)
                                {
                                    case MapIconPoint.MapIconType.FARM_BUILDING:
                                        item = newItem.GetComponent<MapItemFarmBuilding>();
                                        break;
                                    case MapIconPoint.MapIconType.GRAIN_DEALER:
                                        item = newItem.GetComponent<MapItemGrainDealer>();
                                        break;
                                    case MapIconPoint.MapIconType.DEALER:
                                    case MapIconPoint.MapIconType.FIELD:
                                        item = newItem.GetComponent<MapItem>();
                                        break;
                                    case MapIconPoint.MapIconType.VEHICLE:
                                        item = newItem.GetComponent<MapItemVehicle>();
                                        break;
                                }
                                // Links the entry to its icon and to this map before Build. Adding
                                // it to the list's toggle group means turning one entry on turns
                                // the others off.
                                item.iconPoint = p;
                                item.UIMap = this;
                                switch (p.type)
                                {
                                    case MapIconPoint.MapIconType.FARM_BUILDING:
                                        ((MapItemFarmBuilding)item).Build();
                                        break;
                                    case MapIconPoint.MapIconType.GRAIN_DEALER:
                                        ((MapItemGrainDealer)item).Build();
                                        break;
                                    case MapIconPoint.MapIconType.DEALER:
                                    case MapIconPoint.MapIconType.FIELD:
                                        item.Build();
                                        break;
                                    case MapIconPoint.MapIconType.VEHICLE:
                                        ((MapItemVehicle)item).Build();
                                        break;
                                }
                                mapItems.Add(item);
                                item.toggle.group = tGroup;
                                p.listItem = newItem;
                            }
                            p.listItem.gameObject.SetActive(true);
                        }
                        else
                        {
                            p.Hide();
                            if (p.listItem != null)
                            {
                                p.listItem.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
    }
}
