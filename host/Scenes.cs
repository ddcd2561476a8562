/*
 * The scene builders: each makes the root objects that its scene's code looks up or needs, with
 * the project's own components on them. Objects standing for the editor's content (canvases,
 * prefab-filled views) are blank placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Scenes
{
    static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>
    {
        { "StartGameScene", () => { Common(); Root("GameManager", false, typeof(GameManager)); Loader(); } },
        { "MainMenu", Common },
        { "MapScene", () => Map(false) },
        { "GameBoardScene", GameBoard },
        { "GameBoardChallengeScene", GameBoardChallenge },
        { "LevelsListScene", LevelsList },
        { "MapeditorScene", () => Map(true) },
        { "CreditsScene", Common },
        { "TempScene", () => { Common(); Root("Loading", true, typeof(LoadingScene)); } },
        { "SplashScene", Splash },
    };

    public static void Register()
    {
        foreach (string name in UIConsts.SCENE_NAMES)
        {
            Action build;
            SceneManager.AddSceneBuilder(name, Builders.TryGetValue(name, out build) ? build : Common);
        }
    }

    /// <summary>The camera, the event system and the UI canvas that every scene has, and the editor's button wiring.</summary>
    static void Common()
    {
        GameObject camera = Root("Main Camera", false, typeof(Camera));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        Root("EventSystem", false, typeof(EventSystem));
        Root("UICanvas", true, typeof(Canvas));
        Root("ButtonWiring", false, typeof(Prefabs.ButtonWiring));
    }

    /// <summary>
    /// The start scene's loading overlay, kept across scenes: a canvas whose group LoaderSplash
    /// fades, with its spinning image and its input blocker, set before its Awake.
    /// </summary>
    static void Loader()
    {
        GameObject go = Root("LoaderSplash", false, typeof(Canvas), typeof(CanvasGroup));
        go.SetActive(false);
        LoaderSplash splash = go.AddComponent<LoaderSplash>();
        splash.m_CanvasGroup = go.GetComponent<CanvasGroup>();
        foreach (string name in new[] { "Image", "UIBlocker" })
        {
            var image = new GameObject(name);
            image.transform.SetParent(go.transform, false);
            if (name == "Image")
                splash.m_Image = image.AddComponent<UnityEngine.UI.Image>();
            else
                splash.m_UIBlocker = image.AddComponent<UnityEngine.UI.Image>();
        }
        go.SetActive(true);
        UnityEngine.Object.DontDestroyOnLoad(go);
    }

    /// <summary>A root object with the given components, a blank placeholder when asked.</summary>
    public static GameObject Root(string name, bool placeholder, params Type[] components)
    {
        var go = new GameObject(name);
        if (placeholder)
            Engine.MarkPlaceholder(go);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// The match-3 board: the common roots, the camera scaled for the board, and MatchManager with
    /// its MapLoader, the board and background objects, the board shaker and MatchPrefabsCache,
    /// whose prefab list (blank placeholders, kept under an inactive holder) is filled before
    /// Awake. MatchManager loads the level; GameFlow makes the match-3 forms in the UICanvas.
    /// </summary>
    private static void GameBoard()
    {
        Common();
        GameObject camera = GameObject.Find("Main Camera");
        camera.AddComponent<BoardCameraScaler>();

        var names = new List<string> {
            "StartLevelAnim", "LastLevelTileEffect", "ComboBlowH", "ComboBlowV", "FireAnimation", "Ash",
            "Lightning", "Bulava_particle", "CellHighlighter", "WindPowerup", "BaseTile_1", "BaseTile_2",
            "BaseTile_tutor_8_outlinr", "BootsTrail_particle", "FreePowerupArrowNew", "CaveBackground",
            "tile2_destroy_anim", "tile3_destroy_anim", "tile4_destroy_anim", "tile5_destroy_anim",
            "tile6_destroy_anim", "tile7_destroy_anim", "tile8_destroy_anim", "itemsinrock_destroy_anim" };
        for (int chip = 1; chip <= MatchConsts.MaxChipsCount; chip++)
            for (int level = 1; level <= 5; level++)
                names.Add(string.Format("Chip_{0}_{1}", chip, level));
        for (int chip = MatchConsts.MaxChipsCount + 1; chip <= Cell.GEM_CHIP_TYPE + MatchConsts.MaxGemsChipCount; chip++)
            names.Add(string.Format("Chip_{0}", chip));
        for (int lantern = 0; lantern <= 5; lantern++)
            names.Add(string.Format("lantern_{0}_board", lantern));
        GameData data = GameManager.Instance != null ? GameManager.Instance.GameData : null;
        int backgrounds = names.Count;
        if (data != null && data.XMLmapData != null && data.XMLmapData.BacksData != null)
            foreach (var back in data.XMLmapData.BacksData)
                if (!string.IsNullOrEmpty(back.BackId) && !names.Contains(back.BackId))
                    names.Add(back.BackId);

        var holder = new GameObject("MatchPrefabs");
        holder.SetActive(false);
        var prefabs = new List<GameObject>();
        foreach (string name in names)
        {
            var prefab = new GameObject(name);
            prefab.transform.SetParent(holder.transform, false);
            // A background's sprite has the size of the editor's backgrounds, others a cell's.
            bool back = name == "CaveBackground" || names.IndexOf(name) >= backgrounds;
            int w = back ? 2048 : 62, h = back ? 1024 : 62;
            Sprite sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            prefab.AddComponent<SpriteRenderer>().sprite = sprite;
            Engine.MarkPlaceholder(prefab);
            prefabs.Add(prefab);
        }
        if (names.Contains("StartLevelAnim"))
            prefabs[names.IndexOf("StartLevelAnim")].AddComponent<StartLevelAnim>();

        // The match-3 main menu form's prefab holds its docks, alive from the form's start (they
        // answer the board's events), the score dock among them.
        GameObject menu = Resources.Load<GameObject>("Prefabs/UI/match_3_main_menu");
        foreach (Type dock in new[] { typeof(PowerUpsDock), typeof(GoldDock), typeof(ObstacleUnlockingItemsDock),
            typeof(FinishLevelAnim), typeof(ClearedTilesNotification), typeof(ObstacleMoveButton), typeof(CaveMeter) })
            menu.transform.Find(dock.Name).GetComponent(dock);
        WireScoreDock(menu);

        GameObject map = Root("Map", false, typeof(MapLoader));
        GameObject board = Root("Board", false, typeof(MatchBoardShaker));
        GameObject background = Root("BoardBackground", false);

        var manager = new GameObject("MatchManager");
        manager.SetActive(false);
        manager.AddComponent<MatchPrefabsCache>().Prefabs = prefabs.ToArray();
        MatchManager match = manager.AddComponent<MatchManager>();
        match.Map = map.GetComponent<MapLoader>();
        match.BoardGameObject = board;
        match.BoardBackgroundObject = background;
        match.Camera = camera.GetComponent<Camera>();
        manager.SetActive(true);
    }

    /// <summary>
    /// The challenge board is built as the normal one; its level says it is a challenge. GameFlow makes
    /// the challenge menu bar, whose prefab holds the challenge's docks: the score and Amadeus' bubble.
    /// </summary>
    private static void GameBoardChallenge()
    {
        GameBoard();
        GameObject menu = Resources.Load<GameObject>("Prefabs/UI/challenge_main_menu");
        menu.transform.Find("AmadeusChellenge").GetComponent<AmadeusChellenge>();
        WireScoreDock(menu);
    }

    /// <summary>A menu prefab's score dock, which adds the points up; its three star bars have the editor's widths.</summary>
    static void WireScoreDock(GameObject menu)
    {
        ScoreDock score = menu.transform.Find("ScoreDock").GetComponent<ScoreDock>();
        score.StarsWidths = new List<float> { 100f, 100f, 100f };
        score.LinesStarsWidths = new List<float> { 100f, 100f, 100f };
    }

    /// <summary>
    /// The world map (and, with editor set, the map editor): the common roots, a UI camera that the
    /// UICanvas draws with (the gates popup reads it), and MapScript (MapEditorScript) on the main
    /// camera, its fields set before Awake: the map content (point prefabs, bubbles, particles,
    /// the dialogues viewer, the cloud zones, the upgrades, the boat and the caution marker) is
    /// blank placeholders; the points and gates are made under "Points" by the map's strategies.
    /// MapEditorScript's own Start only inits the map, so the editor's map is created here, as
    /// its scene would.
    /// </summary>
    static void Map(bool editor)
    {
        Common();
        GameObject uiCamera = Root("UICamera", false, typeof(Camera));
        GameObject.Find("UICanvas").GetComponent<Canvas>().worldCamera = uiCamera.GetComponent<Camera>();

        // The map menu form's prefab holds its docks (lives and their timer, gold, the horse's meters
        // and avatar, whose buttons show one horse state each); a dock's button calls the dock's
        // method named after it. The horse state window shows a picture per horse.
        Transform menu = Resources.Load<GameObject>("Prefabs/UI/map_main_menu").transform;
        foreach (Type dock in new[] { typeof(HeartDock), typeof(GoldDock), typeof(HorseFoodMeterDock), typeof(HorseStaminaMeterDock) })
            menu.Find(dock.Name).GetComponent(dock);
        menu.Find("HorseAvatarDock").GetComponent<HorseAvatarDock>().Buttons = new List<int> { 0, 1, 2, 3 }.ConvertAll(i => menu.Find("HorseAvatarDock/Button_" + i).gameObject);
        foreach (string button in new[] { "HeartDock/PlusButton", "GoldDock/PlusButton", "HorseFoodMeterDock/Base/PlusButton", "HorseStaminaMeterDock/Base/PlusButton",
            "HorseAvatarDock/Button_0", "HorseAvatarDock/Button_1", "HorseAvatarDock/Button_2", "HorseAvatarDock/Button_3" })
            menu.Find(button).GetComponent<UIButton>();
        // the hearts' hint: while lives are missing, how they refill (a popup made from its prefab
        // beside the dock); with all of them, that they are full (the dock's own popup)
        PopupTriggerHeartDock hint = menu.Find("HeartDock").GetComponent<PopupTriggerHeartDock>();
        hint.PopupPrefabVertical = Resources.Load("Prefabs/UI/map_main_menu/HeartDockPopup");
        hint.PopupVertical = null;
        hint.TextIdVertical = "HeartDockRefillPopup";
        hint.TextId = "HeartDockFullPopup";
        hint.SetPopup(menu.Find("HeartDock/Popup").gameObject);
        SpritesKeeper horses = Resources.Load<GameObject>("Prefabs/UI/horse_state").transform.Find("HorseStateWindowFon").GetComponent<SpritesKeeper>();
        horses.Names = new List<string> { "horse_0", "horse_1", "horse_2" };
        horses.Sprites = horses.Names.ConvertAll(name => Resources.Load<Sprite>("Sprites/Horses/" + name));

        GameObject camera = GameObject.Find("Main Camera");
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.SetActive(false);
        MapScript map = editor ? camera.AddComponent<MapEditorScript>() : camera.AddComponent<MapScript>();
        Func<string, GameObject> prefab = name => Resources.Load<GameObject>("Prefabs/Map/" + name);
        map.ACamera = camera.GetComponent<Camera>();
        map.UICamera = uiCamera.GetComponent<Camera>();
        map.AvailablePoints = new List<GameObject> { prefab("MapPoint"), prefab("MapPointCave"), prefab("MapPointChallenge") };
        foreach (GameObject point in map.AvailablePoints)
        {
            // a point has three stars, normal and grayed
            MapPoint mp = point.GetComponent<MapPoint>();
            foreach (List<GameObject> stars in new[] { mp.StarsNormal, mp.StarsGrayed })
                while (stars.Count > MapConsts.STARS_TO_WIN)
                {
                    UnityEngine.Object.DestroyImmediate(stars[stars.Count - 1]);
                    stars.RemoveAt(stars.Count - 1);
                }
        }
        map.UnlockParticlePrefab = prefab("UnlockParticle");
        map.AddQuestPopupParticlePrefab = prefab("AddQuestPopupParticle");
        map.UnlockClip = Resources.Load<AudioClip>("Sounds/unlock_upgrade");
        map.DialogsViewerPrefab = prefab("DialogsViewer");
        map.QuestPopupPrefab = prefab("QuestPopup");
        map.BlacksmithBubblePrefab = prefab("BlacksmithBubble");
        map.ArtifactsBubblePrefab = prefab("ArtifactsBubble");
        map.SlotMachineBubblePrefab = prefab("SlotMachineBubble");
        map.NewQuestBubblePrefab = prefab("NewQuestBubble");
        map.QuestBubblePrefab = prefab("QuestBubble");
        map.SunburstPrefab = prefab("Sunburst");
        map.SunburstQuestPrefab = prefab("SunburstQuest");
        // a new-quest bubble shows its giver: an icon per character
        MapBubble newQuest = map.NewQuestBubblePrefab.GetComponent<MapBubble>();
        newQuest.IconNames = new List<string>(GameManager.Instance.GameData.CharactersNames);
        newQuest.IconSprites = newQuest.IconNames.ConvertAll(name => Resources.Load<Sprite>("Sprites/Map/Characters/" + name));
        newQuest.IconPositions = newQuest.IconNames.ConvertAll(name => Vector2.zero);

        // The clouds over the zones not reached yet; the code reads up to zone 9.
        GameObject zones = Root("Zones", false);
        map.Zones = new List<GameObject>();
        for (int i = 0; i < 10; i++)
        {
            var zone = new GameObject("zone_" + i);
            Engine.MarkPlaceholder(zone);
            zone.transform.SetParent(zones.transform, false);
            map.Zones.Add(zone);
        }
        map.UpgradesBaseTransform = Root("Upgrades", true).transform;
        map.PointsBaseTransform = Root("Points", false).transform;
        map.BoatUpgrade = Root("Boat", true, typeof(BoatUpgrade));
        map.Caution = Root("Caution", true, typeof(MapCaution));
        map.Caution.transform.position = new Vector3(0f, 0f, -4.6f);
        if (editor)
            ((MapEditorScript)map).ArrowPrefab = prefab("ConnectionArrow");
        camera.SetActive(true);
        if (editor)
            map.CreateMap();
    }

    /// <summary>The debug levels list: the common roots and LevelsListGUI, which makes its level buttons.</summary>
    static void LevelsList()
    {
        Common();
        Root("LevelsList", false, typeof(Canvas), typeof(LevelsListGUI));
    }

    /// <summary>
    /// The splash: the common roots, GlowAPI (which asks the Glow device SDK for its version, then
    /// polls its touches and clients each frame) and a GlowMultiScreenCamera on the main camera,
    /// which finds that GlowAPI. GameFlow makes the splash window in the UICanvas.
    /// </summary>
    static void Splash()
    {
        Common();
        GameObject.Find("Main Camera").AddComponent<GlowMultiScreenCamera>();
        Root("GlowAPI", false, typeof(GlowAPI));
    }
}
