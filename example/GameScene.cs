/*
 * Builds the whole game scene in code and hands it back with both roots still inactive, so the
 * caller decides when every component wakes. Build makes the Root and Prefabs roots, and
 * BuildScene fills them in order: managers, camera, level objects, UI screens, player, cargo item
 * templates, trucks and cargo groups. Truck and CargoGroup read the Root and Prefabs fields, so
 * they can only run after Build has set both. The small Make, Hidden, Label and Bar helpers parent
 * each new object and place it by local position. The public fields keep the objects that the host
 * drives or inspects afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as Unity would load it from the scene file: everything is made
/// under an inactive root, its fields set, then switched on with Root.SetActive(true). Prefabs sit
/// under a root that stays inactive. Art and sounds are blank placeholders.
/// </summary>
public class GameScene
{
    public GameObject Root;
    public GameObject Prefabs;
    public GameObject PlayButton;
    public ScreenOptionHighlightHandler MenuHandler;
    public GameObject Building;
    public GameObject Road;
    public AICarHandler AICar;

    public static GameScene Build()
    {
        // Root and Prefabs are made inactive before anything goes under them, so no child
        // component runs Awake while its fields are still unset.
        GameScene Scene = new GameScene();
        Scene.Root = new GameObject("Scene");
        Scene.Root.SetActive(false);
        Scene.Prefabs = new GameObject("Prefabs");
        Scene.Prefabs.SetActive(false);
        Scene.BuildScene();
        return Scene;
    }

    /// <summary>
    /// SetParent with false keeps the new object's local transform as it is, and the next line then
    /// places it relative to the parent. A position that is left out becomes Vector3.zero, the
    /// parent's origin.
    /// </summary>
    private static GameObject Make(string Name, Transform Parent, Vector3 LocalPosition = default(Vector3))
    {
        GameObject Made = new GameObject(Name);
        Made.transform.SetParent(Parent, false);
        Made.transform.localPosition = LocalPosition;
        return Made;
    }

    /// <summary>
    /// Returns the added component rather than the object; callers reach the object through its
    /// gameObject.
    /// </summary>
    private static T Make<T>(string Name, Transform Parent, Vector3 LocalPosition = default(Vector3)) where T : Component
    {
        return Make(Name, Parent, LocalPosition).AddComponent<T>();
    }

    /// <summary>
    /// The object is switched off itself, so activating Root later leaves it off. Its components
    /// wake only when some manager activates it, such as a screen opened by ScreenManager or the
    /// player shown by SetVehicleMode.
    /// </summary>
    private static GameObject Hidden(string Name, Transform Parent)
    {
        GameObject Made = Make(Name, Parent);
        Made.SetActive(false);
        return Made;
    }

    private static UILabel Label(string Name, Transform Parent)
    {
        return Make<UILabel>(Name, Parent);
    }

    // A bar: an inner widget anchored to a background widget that is its parent.
    private static T Bar<T>(string Name, Transform Parent) where T : UIWidget
    {
        // The background is 200 wide and is returned as the inner widget's parent transform.
        // Callers keep only the inner widget.
        UIWidget Background = Make<UIWidget>(Name + "Background", Parent);
        Background.width = 200;
        return Make<T>(Name, Background.transform);
    }

    private void BuildScene()
    {
        Transform R = Root.transform;

        // Managers come first: the screens that switch on last read them as they wake. The job
        // manager loads the saved totals before the vehicle manager grants trucks from them.
        GameManager Game = Make<GameManager>("GameManager", R);
        Make<InputManager>("InputManager", R);
        Make<SaveDataManager>("SaveDataManager", R);
        SoundManager Sound = Make<SoundManager>("SoundManager", R);
        // One clip is added per SoundList value, in enum order. Each is 44100 mono samples at
        // 44100 Hz, so it is one second of silence.
        foreach (SoundManager.SoundList Entry in System.Enum.GetValues(typeof(SoundManager.SoundList)))
        {
            Sound.Clips.Add(AudioClip.Create(Entry.ToString(), 44100, 1, 44100, false));
        }
        Make<FuelManager>("FuelManager", R);
        Make<TrafficLaneManager>("TrafficLaneManager", R);
        MessagePopupManager Popup = Make<MessagePopupManager>("MessagePopupManager", R);
        IngameMessageManager Messages = Make<IngameMessageManager>("IngameMessageManager", R);
        IngameLabelManager Labels = Make<IngameLabelManager>("IngameLabelManager", R);
        Make<RopeHandler>("RopeHandler", R);
        SensitivityBarHandler Sensitivity = Make<SensitivityBarHandler>("SensitivityBarHandler", R);
        CargoMissionManager Missions = Make<CargoMissionManager>("CargoMissionManager", R);
        VehicleManager Vehicles = Make<VehicleManager>("VehicleManager", R);
        CameraManager Cameras = Make<CameraManager>("CameraManager", R);
        ScreenManager Screens = Make<ScreenManager>("ScreenManager", R);

        Camera MainCamera = Make<Camera>("Main Camera", R, new Vector3(0f, 5f, -10f));
        // The MainCamera tag is the one Camera.main looks up.
        MainCamera.gameObject.tag = "MainCamera";
        MainCamera.gameObject.AddComponent<WaterDetectionHandler>();
        Cameras.MainCamera = MainCamera;
        Cameras.SkyboxTransform = Make("Skybox", R).transform;

        Building = Make("Building", R, new Vector3(30f, 0f, 30f));
        Building.layer = LayerMask.NameToLayer("Buildings");
        Road = Make("Road", R);
        Road.layer = LayerMask.NameToLayer("Road");
        AICar = Make<AICarHandler>("AICar", R, new Vector3(20f, 0f, 60f));
        AICar.gameObject.AddComponent<Rigidbody>();
        AICar.gameObject.layer = LayerMask.NameToLayer("AIVehicles");
        // EnterGame spawns the truck at this transform's position and rotation. Here that is the
        // origin.
        Game.LevelStart = Make("LevelStart", R).transform;

        // UI
        Transform UI = Make("UI", R).transform;
        // Each of these containers stays hidden until its manager turns it on. A label placed
        // under one is hidden with it, so the host prints it only while its container is shown.
        Cameras.UnderwaterUIOverlay = Hidden("UnderwaterOverlay", UI);
        Popup.Container = Hidden("PopupContainer", UI);
        Messages.MessageContainer = Hidden("MessageContainer", UI);
        Messages.MessageLabel = Label("MessageLabel", Messages.MessageContainer.transform);

        // ScreenManager opens MainMenu in its Awake, and that switches this hidden object on once
        // Root is activated.
        GameObject Menu = Hidden("MainMenuScreen", UI);
        MenuHandler = Menu.AddComponent<ScreenOptionHighlightHandler>();
        MenuHandler.ScreenType = ScreenManager.ScreenType.MainMenu;
        UISprite Play = Make<UISprite>("PlayButton", Menu.transform);
        PlayButton = Play.gameObject;
        Make<Camera>("MenuCamera", Menu.transform, new Vector3(0f, 8f, -20f)).gameObject.AddComponent<GRCamRotate>();
        // OnClick on this object sends "EnterGame" to the GameManager's object. Touch, controller
        // select and the host's SendMessage all end in that one call.
        ButtonEvent PlayEvent = PlayButton.AddComponent<ButtonEvent>();
        PlayEvent.Target = Game.gameObject;
        PlayEvent.FunctionName = "EnterGame";
        UISprite SensitivityButton = Make<UISprite>("TurnSensitivityButton", Menu.transform);
        // The bar sits under the sensitivity button. ForceChangeProgressBar moves its right anchor
        // to the current sensitivity share.
        Sensitivity.ProgressBar = Bar<UIWidget>("SensitivityBar", SensitivityButton.transform);
        UITexture Ad = Make<UITexture>("AdButton", Menu.transform);
        Ad.mainTexture = new Texture2D(64, 64);
        // Each entry fills a different pair of fields: a sprite with its event, a sprite marked as
        // the sensitivity option, or the ad texture with its handler.
        MenuHandler.Buttons.Add(new ScreenButtons { ButtonSprite = Play, ButtonEvent = PlayEvent });
        MenuHandler.Buttons.Add(new ScreenButtons { ButtonSprite = SensitivityButton, IsTurnSensitivity = true });
        MenuHandler.Buttons.Add(new ScreenButtons { IASTexture = Ad, IASHandler = Ad.gameObject.AddComponent<IASHandler>() });

        Transform Hud = Hidden("IngameScreen", UI).transform;
        // ScreenManager indexes this list by ScreenType, so the menu must be added first
        // (MainMenu, 0) and the HUD second (Ingame, 1).
        Screens.Screens.Add(Menu);
        Screens.Screens.Add(Hud.gameObject);
        Vehicles.IngameSpeedometerLabel = Label("SpeedLabel", Hud);
        Vehicles.IngameSpeedometerInnerBar = Bar<UIWidget>("SpeedBar", Hud);
        Vehicles.IngameTotalDriveDistanceLabel = Label("DriveDistanceLabel", Hud);
        Vehicles.IngameHoseLengthLabel = Label("HoseLengthLabel", Hud);
        Vehicles.IngameHoseLengthInnerBar = Bar<UIWidget>("HoseLengthBar", Hud);
        Vehicles.SpecialActionButton = Make<UISprite>("SpecialActionButton", Hud);
        Vehicles.RepairTrailerButton = Hidden("RepairTrailerButton", Hud);
        Vehicles.UnlinkTrailerButton = Hidden("UnlinkTrailerButton", Hud);
        Vehicles.AngryComment = Hidden("AngryComment", Hud);
        Game.IngameBikeSelectFlash = Hidden("BikeSelectFlash", Hud);
        // IngameLabelManager indexes Labels by LabelType. Siren is 0 and this is entry 0, so
        // UpdateLabel(Siren, …) writes this label.
        Labels.Labels.Add(Label("SirenLabel", Hud));

        // Each mission container starts hidden, and its label, bar or icon inside shows only while
        // CargoMissionManager has the container on.
        Missions.MissionTimeContainer = Hidden("MissionTime", Hud);
        Missions.MissionTimeRemainingLabel = Label("TimeRemainingLabel", Missions.MissionTimeContainer.transform);
        Missions.MissionTimeRemainingInner = Bar<UISprite>("TimeRemainingBar", Missions.MissionTimeContainer.transform);
        Missions.MissionArrowContainer = Hidden("MissionArrow", Hud);
        Missions.MissionArrowTransform = Make("Arrow", Missions.MissionArrowContainer.transform).transform;
        Missions.MissionDistanceLabel = Label("DistanceLabel", Missions.MissionArrowContainer.transform);
        Missions.MissionBriefContainer = Hidden("MissionBrief", Hud);
        Missions.MissionBriefLabel = Label("BriefLabel", Missions.MissionBriefContainer.transform);
        Missions.MissionBriefIcon = Make<UISprite>("BriefIcon", Missions.MissionBriefContainer.transform);
        Missions.MissionPromptContainer = Hidden("MissionPrompt", Hud);
        Missions.MissionPromptLabel = Label("PromptLabel", Missions.MissionPromptContainer.transform);
        Missions.MissionPromptIcon = Make<UISprite>("PromptIcon", Missions.MissionPromptContainer.transform);
        // Makes five touch tutorials and five controller tutorials, named with indices 0 to 4, in
        // matching list positions.
        for (int I = 0; I < 5; I++)
        {
            Missions.TutorialsTouch.Add(Hidden("TutorialTouch" + I, Hud));
            Missions.TutorialsController.Add(Hidden("TutorialController" + I, Hud));
        }

        // The player on foot and the hose's water.
        GameObject PlayerObject = Hidden("Player", R);
        // The player starts hidden. EnterGame calls SetVehicleMode(true), which keeps it hidden,
        // and stepping out later shows it 2 units to the truck's left.
        PlayerHandler Player = PlayerObject.AddComponent<PlayerHandler>();
        Player.ViewCamera = Make("ViewCamera", PlayerObject.transform, new Vector3(0f, 1.7f, 0f)).transform;
        Player.HoseParticles = Make<ParticleSystem>("Hose", PlayerObject.transform, new Vector3(0.3f, 1.2f, 0.5f));
        WaterParticleCollisionHandler Water = Player.HoseParticles.gameObject.AddComponent<WaterParticleCollisionHandler>();
        Water.MainParticleSystem = Player.HoseParticles;
        // The splash, puddle and steam systems sit under Root, not under the player, so they stay
        // where they are placed while the player moves.
        Water.BuildingSplash = Make<ParticleSystem>("Splash", R);
        Water.GroundPuddle = Make<ParticleSystem>("Puddle", R);
        Water.SteamParticles = Make<ParticleSystem>("Steam", R);
        Game.Player = Player;

        // Crate and Barrel are templates under the inactive Prefabs root. A spawner that
        // instantiates one under an active trailer gets an active copy, because each template is
        // itself active. In Items, index 0 is Crate and 1 is Barrel, the index SpawnItems takes.
        GameObject Crate = Make("Crate", Prefabs.transform);
        Crate.layer = LayerMask.NameToLayer("CargoItems");
        GameObject Barrel = Make("Barrel", Prefabs.transform);
        Barrel.layer = LayerMask.NameToLayer("CargoItems");
        List<GameObject> Items = new List<GameObject> { Crate, Barrel };

        // Trucks: the second one is locked until its miles and jobs are met, and has no siren.
        Vehicles.Vehicles.Add(Truck(0, "Box Truck", true, 0, 0f, Items));
        // The Id is also the truck's index in the Vehicles list. Id 0 alone gets HasSiren and the
        // siren audio sources.
        Vehicles.Vehicles.Add(Truck(1, "Heavy Hauler", false, 3, 25f, Items));

        // Cargo groups: pick-up, drop-off and the cargo fire.
        Vector3[] PickUps = { new Vector3(0f, 0f, 150f), new Vector3(-300f, 0f, 400f), new Vector3(500f, 0f, -200f) };
        Vector3[] DropOffs = { new Vector3(400f, 0f, 900f), new Vector3(-1200f, 0f, 1500f), new Vector3(800f, 0f, 600f) };
        for (int I = 0; I < PickUps.Length; I++)
        {
            Missions.FireGroups.Add(CargoGroup(I, PickUps[I], DropOffs[I], Items));
        }
    }

    private VehicleData Truck(int Id, string Name, bool IsUnlocked, int Jobs, float Miles, List<GameObject> Items)
    {
        // Truck and trailer are separate hidden objects under Root, each with its own Rigidbody,
        // so each moves on its own. Handler.TrailerContainer is their only link.
        GameObject Container = Hidden("Truck" + Id, Root.transform);
        Container.AddComponent<Rigidbody>();
        VehicleHandler Handler = Container.AddComponent<VehicleHandler>();
        Container.AddComponent<VehicleTireEffects>();
        VehicleAudio Audio = Container.AddComponent<VehicleAudio>();
        if (Id == 0)
        {
            Audio.StingerSiren = Make<AudioSource>("Stinger", Container.transform);
            Audio.WailSiren = Make<AudioSource>("Wail", Container.transform);
            Audio.YelpSiren = Make<AudioSource>("Yelp", Container.transform);
        }
        Hidden("SirenLights", Container.transform).AddComponent<SirenHandler>();

        // Both camera points are children of the truck, so they move with it.
        GameObject PlayerCamera = Make("PlayerCamera", Container.transform);
        Make("1stPerson", PlayerCamera.transform, new Vector3(-0.4f, 2.2f, 1.5f));
        Make<CameraFollow>("3rdPerson", PlayerCamera.transform, new Vector3(0f, 3f, -8f));

        GameObject Trailer = Hidden("Trailer" + Id, Root.transform);
        Trailer.AddComponent<Rigidbody>();
        TrailerController Control = Trailer.AddComponent<TrailerController>();
        Control.ItemSpawnerGroups.Add(Spawners(Trailer.transform, Items));
        Handler.TrailerContainer = Trailer;

        // The link point sits 2 units behind the truck at height 1, while a placeholder's link is
        // 3 units ahead of that placeholder.
        return new VehicleData
        {
            BikeName = Name,
            IsUnlocked = IsUnlocked,
            JobsNeededToUse = Jobs,
            MilageNeededToUse = Miles,
            HasSiren = Id == 0,
            Container = Container,
            PlayerCamera = PlayerCamera,
            linkTransform = Make("Link", Container.transform, new Vector3(0f, 1f, -2f)).transform
        };
    }

    /// <summary>
    /// Makes two slots on the parent, at z 0 and z -1.5, both at height 1.5, and each can spawn any
    /// of the items. AddRange copies the list's entries, so later changes to Items do not reach the
    /// spawners. The trailer and every placeholder get the same layout.
    /// </summary>
    private static ItemSpawnerGroups Spawners(Transform Parent, List<GameObject> Items)
    {
        ItemSpawnerGroups Group = new ItemSpawnerGroups();
        for (int I = 0; I < 2; I++)
        {
            RandomItemSpawner Spawner = Make<RandomItemSpawner>("Slot" + I, Parent, new Vector3(0f, 1.5f, -1.5f * I));
            Spawner.PossibleSpawns.AddRange(Items);
            Group.ItemSpawners.Add(Spawner);
        }
        return Group;
    }

    private CargoGroupHandler CargoGroup(int Id, Vector3 PickUp, Vector3 DropOff, List<GameObject> Items)
    {
        CargoGroupHandler Group = Make<CargoGroupHandler>("CargoGroup" + Id, Root.transform, PickUp);
        // The drop-off is a child of Root rather than of the group. With Root at the origin, its
        // local position is the given world point.
        Group.targetLocation = Make("DropOff" + Id, Root.transform, DropOff);

        // The fire sits 6 units along x from the pick-up, as a child of the group.
        CargoHandler Fire = Make<CargoHandler>("CargoFire", Group.transform, new Vector3(6f, 0f, 0f));
        Fire.gameObject.layer = LayerMask.NameToLayer("Fire");
        Fire.FireVisual = Make("Flames", Fire.transform).transform;
        Group.Cargo.Add(Fire);

        // The placeholder trailer waiting at the pick-up, one for each truck; the truck parks at
        // its link, in front of it, close enough that the pick-up reaches wherever attaching is
        // offered (within 4 m of the link, 7.5 m of the placeholder).
        GameObject Placeholders = Make("PlaceholderTrailers" + Id, Prefabs.transform);
        placeholderPrefabs Prefab = Placeholders.AddComponent<placeholderPrefabs>();
        // The array holds two entries, one per truck built in BuildScene, and T indexes both.
        Prefab.placeholderTrailers = new placeholderTruck[2];
        for (int T = 0; T < 2; T++)
        {
            GameObject Placeholder = Make("Placeholder" + T, Placeholders.transform);
            placeholderTruck Entry = new placeholderTruck();
            Entry.placeHolderObject = Placeholder;
            Entry.link = Make("Link", Placeholder.transform, new Vector3(0f, 1f, 3f)).transform;
            Entry.ItemSpawnerGroups.Add(Spawners(Placeholder.transform, Items));
            Prefab.placeholderTrailers[T] = Entry;
        }
        Group.placeholderTrailersPrefab = Placeholders;
        // The beacon is a template under Prefabs, so it never shows or runs where it stands.
        Group.destinationBeacon = Make("Beacon", Prefabs.transform);
        return Group;
    }
}
