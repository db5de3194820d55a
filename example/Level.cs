// The engine's part for one level: builds the level's scene from the game's real classes, as the
// scene file would hold them. The example runs it; the tests build their scenes with it too.
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level
{
    /// <summary>
    /// The layer every car body is put on. UIControlsHandler gets it as a mask, 1 &lt;&lt; 8 = 256,
    /// so both follow this one constant.
    /// </summary>
    public const int CarLayer = 8;
    /// <summary>
    /// The build list, indexed from 0: Splash 0, Loading 1, MainMenu 2, Level1 3, Level2 4. Install
    /// treats index 3 and up as levels, so the three other scenes must stay ahead of the levels.
    /// </summary>
    public static readonly string[] Scenes = { "Splash", "Loading", "MainMenu", "Level1", "Level2" };

    /// <summary>The level of the active scene, or null in a scene that is not a level.</summary>
    public static Level Current;

    /// <summary>
    /// Handles to the objects the constructor builds, so a caller can drive and inspect the scene
    /// after Load.
    /// </summary>
    public GameManager Manager;
    public GameDialogs Dialogs;
    public GameObject PauseBtn, FailedDialog, SuccessDialog, PausedDialog, CameraRig;
    public GameObject Robot, Hand, Foot, Vehicle, VehicleControls, GenericObj;
    public Animator RobotAnim;
    public UIControlsHandler Buttons;
    public Transformation Transformation;
    public PoliceAISpawner Police;
    public TransformableAISpawner Enemies;
    public PathContainor Civilians;
    public GameObject TrafficCar, Bullet;

    /// <summary>Sets the build list and builds a level whenever a level scene loads.</summary>
    public static void Install()
    {
        // Gives the scene manager the names that build indexes stand for, so a build index
        // resolves to an entry of Scenes.
        SceneManager.buildList = Scenes;
        // Runs on each scene load. A build index of 3 or more builds a fresh Level, and anything
        // else clears Current, so no level outlives its scene. Each call adds another handler, so
        // Install must run only once, or every level would be built twice.
        SceneManager.sceneLoaded += scene => Current = scene.buildIndex >= 3 ? new Level() : null;
    }

    /// <summary>Loads the scene and runs the frame that builds it.</summary>
    public static Level Load(int buildIndex)
    {
        // The load is handled within the stepped frame, so Current is read only after Step. For a
        // build index below 3 the result is null.
        SceneManager.LoadScene(buildIndex);
        Engine.Step();
        return Current;
    }

    public static GameObject Make(string name, GameObject parent = null, Vector3 position = default, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Parent is set before localPosition, so the position is relative to the parent: Grip at
        // (0, 0, 0.4) sits 0.4 ahead of its gun. Active is set last, so an object made with active
        // false is already off before any of its scripts run.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        // Reuses a component of that type already on the object instead of adding a second.
        // Calling Add twice for one type therefore configures the same instance. Setup may be null
        // and otherwise runs either way.
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        setup?.Invoke(component);
        return component;
    }

    static GameObject Prefab(string name)
    {
        // Built like any object, then flagged so the engine keeps it and every child out of the
        // scene. It serves as a template, such as the Bullet each WeaponLauncher instantiates.
        GameObject go = Make(name);
        Engine.MakePrefab(go);
        return go;
    }

    /// <summary>A car body on the car layer: a rigidbody (kinematic when an agent drives it) and a box collider.</summary>
    public static GameObject Car(string name, string tag, Vector3 position, GameObject prefabOf = null, bool driven = false)
    {
        // When prefabOf is given, that object itself is set up and name and position are ignored,
        // as for the Wreck, PoliceCar and EnemyCar templates.
        GameObject car = prefabOf ?? Make(name, null, position);
        car.tag = tag;
        car.layer = CarLayer;
        Add<Rigidbody>(car, b => b.isKinematic = driven);
        // A centre y of 0.75 with a height of 1.5 spans y 0 to 1.5, putting the box's bottom on
        // the car's origin; the box is 2 wide and 4 long.
        Add<BoxCollider>(car, c => { c.center = new Vector3(0, 0.75f, 0); c.size = new Vector3(2, 1.5f, 4); });
        Add<DamageManager>(car);
        return car;
    }

    /// <summary>A gun that fires bullets: the weapon object, its launcher and a left-hand grip.</summary>
    static GameObject Gun(GameObject holder, GameObject bullet, bool active)
    {
        GameObject gun = Make("Gun", holder, new Vector3(0.3f, 1.3f, 0.5f), active);
        // A FireRate of 1 lets each gun fire at most once per second of game time.
        Add<WeaponLauncher>(gun, w => { w.Projectile = bullet; w.FireRate = 1; });
        // The grip must stay the gun's first child, because the police and enemy AIs take the
        // gun's GetChild(0) as their left-hand IK point.
        Make("Grip", gun, new Vector3(0, 0, 0.4f));
        return gun;
    }

    /// <summary>
    /// Private, so only the handler Install registers builds it. The steps run in dependency order,
    /// since later setups read what earlier ones made: Bullet before both guns, the wreck before
    /// the traffic car, and both spawners before Transformation.
    /// </summary>
    Level()
    {
        Bullet = Prefab("Bullet");

        CameraRig = Make("CameraRig");
        FreeLookCam cam = Add<FreeLookCam>(CameraRig);
        GameObject pivot = Make("Pivot", CameraRig, new Vector3(0, 2, 0));
        // The camera sits 6 back and 1 above the pivot, which is 2 above the rig, so it ends up 3
        // above the rig in all.
        GameObject mainCamera = Make("Main Camera", pivot, new Vector3(0, 1, -6));
        mainCamera.tag = "MainCamera";
        Add<Camera>(mainCamera);
        Add<AudioSource>(mainCamera).Play();

        // A 1-thick box centred at y -0.5 has its top at y 0, where everything stands. The
        // character's ground ray, from y 0.1 down to y -0.3, hits it.
        Add<BoxCollider>(Make("Ground", null, new Vector3(0, -0.5f, 0)), c => c.size = new Vector3(400, 1, 400));

        // The player robot with its hand and foot triggers (switched on by its pick and kick clips).
        Robot = Make("Robot");
        Robot.tag = "Player";
        RobotAnim = Add<Animator>(Robot);
        // The animator here has no state machine, so the starting states are set by hand: Grounded
        // on layer 0 and Empty on layer 2.
        RobotAnim.Play("Grounded", 0);
        RobotAnim.Play("Empty", 2);
        Add<Rigidbody>(Robot, b => b.isKinematic = true);
        Add<CapsuleCollider>(Robot, c => c.center = new Vector3(0, 1, 0));
        MyThirdPersonCharacter character = Add<MyThirdPersonCharacter>(Robot);
        MyThirdPersonUserControl input = Add<MyThirdPersonUserControl>(Robot);
        GameObject robotHead = Make("Head", Robot, new Vector3(0, 1.8f, 0));
        Hand = Make("Hand", Robot, new Vector3(0.5f, 1.5f, 1));
        Add<BoxCollider>(Hand, c => { c.isTrigger = true; c.enabled = false; });
        // The hold point, 0.5 ahead of the hand, later handed to HandPickUp as Ref.
        GameObject holdAt = Make("Ref", Hand, new Vector3(0, 0, 0.5f));
        Foot = Make("Foot", Robot, new Vector3(0, 0.5f, 1));
        Add<BoxCollider>(Foot, c => { c.isTrigger = true; c.enabled = false; });
        Add<AudioSource>(Foot);
        Add<KickImact>(Foot);

        // The UI: start and break panels, the timer, dialogs, and the robot's and vehicle's controls.
        GameObject canvas = Make("Canvas");
        // Every UI piece starts hidden and the game's scripts show them, which is why the example
        // waits for PlayButton to become active.
        GameObject playButton = Make("PlayButton", canvas, default, false);
        GameObject cAdd = Make("CAdd", canvas, default, false);
        GameObject rate = Make("Rate", canvas, default, false);
        GameObject gameControls = Make("GameControls", canvas, default, false);
        PauseBtn = Make("PauseBtn", canvas, default, false);
        FailedDialog = Make("FailedDialog", canvas, default, false);
        SuccessDialog = Make("SuccessDialog", canvas, default, false);
        PausedDialog = Make("PausedDialog", canvas, default, false);
        GameObject timer = Make("TimerParent", canvas, default, false);
        Text timerText = Add<Text>(Make("TimerTxt", timer));
        Image timerImage = Add<Image>(Make("TimerImg", timer));
        GameObject mobileControls = Make("RobotControls", canvas, default, false);
        // Each control is a child of RobotControls with a MyButton, so showing or hiding that one
        // object shows or hides all nine.
        GameObject Button(string name) { GameObject b = Make(name, mobileControls); Add<MyButton>(b); return b; }
        // Sits on the Robot and shares the animator, character and input made above.
        Buttons = Add<UIControlsHandler>(Robot, u =>
        {
            u.Anim = RobotAnim; u.Character = character; u.CharacterInput = input;
            u.TransformBtn = Button("TransformBtn"); u.sprintBtn = Button("SprintBtn"); u.KickBtn = Button("KickBtn");
            u.JumpBtn = Button("JumpBtn"); u.MoveJoystick = Button("MoveJoystick"); u.AimJoystick = Button("AimJoystick");
            u.CarPickBtn = Button("CarPickBtn"); u.CarThrowBtn = Button("CarThrowBtn"); u.Gunbtn = Button("GunBtn");
            // This CarLayer is a mask: 1 << 8 = 256 selects layer 8, the layer Car puts every car
            // on.
            u.EnableCarCheck = true; u.CarLayer = 1 << CarLayer; u.offsetForPickup = new Vector3(0, 2, 3);
        });
        // Kept apart from RobotControls, because Transformation gets it as the controls of the
        // vehicle form.
        VehicleControls = Make("VehicleControls", canvas, default, false);

        GameObject managers = Make("GameManager");
        Dialogs = Add<GameDialogs>(managers, d =>
        {
            // mobileControls is the same RobotControls object that Transformation gets as
            // Controls. gameControls is also the manager's Controls, so they all switch one shared
            // set of objects.
            d.mobileControls = mobileControls; d.GameControls = gameControls; d.PauseBtn = PauseBtn;
            d.FailedDialog = FailedDialog; d.SuccessDialog = SuccessDialog; d.PausedDialog = PausedDialog;
        });
        Manager = Add<GameManager>(managers, m =>
        {
            m.PlayButton = playButton; m.CAdd = cAdd; m.Rate = rate; m.TimeDelay = 30;
            m.obj1 = Robot; m.Controls = gameControls;
            m.TimerTxt = timerText; m.TimerImg = timerImage; m.TimerParent = timer;
        });
        Add<AdsManagerMainMenu>(managers);
        Add<RCC_ResetScene>(managers);

        // A parked traffic car in front of the robot, which leaves a wreck when picked up.
        GameObject wreck = Car("Wreck", "TrafficCar", default, Prefab("Wreck"));
        // Placed 3 ahead of the robot at the origin, past the hand, which is 1 ahead.
        TrafficCar = Car("TrafficCar", "TrafficCar", new Vector3(0, 0, 3));
        Add<TSSimpleCar>(TrafficCar, t => t.DeadIts = wreck);

        // Police: a car that drives up and lets out an officer, who shoots once the exit clip is over.
        GameObject officer = Prefab("PoliceMan");
        officer.tag = "PoliceMan";
        Animator officerAnim = Add<Animator>(officer);
        // With the animator here a clip lasts 1 s of game time: at 0.02 s a frame, normalizedTime
        // goes from 0 to 1 in 50 frames.
        officerAnim.Play("GettingOutOfVehicle", 0);
        officerAnim.Play("rifle idle", 1);
        Add<Rigidbody>(officer, b => b.isKinematic = true);
        GameObject officerGun = Gun(officer, Bullet, true);
        // Starts disabled, as do the agent, capsule and DamageManager below. PoliceManKickStart is
        // given each of them.
        PoliceManAI officerAI = Add<PoliceManAI>(officer, p =>
        {
            p.enabled = false; p.ThisAnim = officerAnim; p.TargetDistance = 5;
            p.WeaponLists = new[] { officerGun }; p.GunsLists = new[] { officerGun };
            p.LeftIks = new[] { officerGun.transform.GetChild(0) };
            p.TargetOffset = new Vector3(0, 1, 0);
        });
        Add<PoliceManKickStart>(officer, k =>
        {
            k.Anim = officerAnim; k.PolicManAi = officerAI;
            k.navAgent = Add<NavMeshAgent>(officer, a => { a.enabled = false; a.speed = 3; a.stoppingDistance = 4; });
            k.Cap = Add<CapsuleCollider>(officer, c => { c.enabled = false; c.center = new Vector3(0, 1, 0); });
            k.dam = Add<DamageManager>(officer, d => d.enabled = false);
        });
        // The agent is only added inside the kick-start setup, after officerAI's setup has run, so
        // it is handed to officerAI here.
        officerAI.navAgent = officer.GetComponent<NavMeshAgent>();

        // Driven by an agent, so its rigidbody is kinematic.
        GameObject policeCar = Car("PoliceCar", "PoliceCar", default, Prefab("PoliceCar"), true);
        Add<PoliceCar>(policeCar, p =>
        {
            p.navAgent = Add<NavMeshAgent>(policeCar, a => { a.speed = 10; a.stoppingDistance = 6; });
            p.CarAnim = Add<Animator>(policeCar);
            p.TargetDistance = 8; p.PoliceMan = officer;
            // The officer's exit point, 1.5 to the car's side.
            p.SpawnPoint = Make("Door", policeCar, new Vector3(1.5f, 0, 0)).transform;
        });
        Police = Add<PoliceAISpawner>(Make("PoliceSpawner"), s =>
        {
            s.Target = Robot; s.RobotAIPrefab = new[] { policeCar };
            s.SpawnPoints = new[] { Make("PoliceSpawn", null, new Vector3(0, 0, 40)).transform };
            s.MinDist = 20; s.MaxDist = 60; s.SpawnDelay = 3; s.SpawnCount = 2;
        });

        // Enemy: a car that turns into a gun-carrying robot near the target.
        GameObject enemy = Car("EnemyCar", "EnemyCar", default, Prefab("EnemyCar"), true);
        RobotAI robotAI = Add<RobotAI>(enemy);
        // The enemy holds both forms as children: the car form is on, while the robot form and its
        // gun start off.
        GameObject carForm = Make("CarForm", enemy);
        GameObject robotForm = Make("RobotForm", enemy, default, false);
        GameObject enemyGun = Gun(robotForm, Bullet, false);
        // An empty array, so no per-agent settings are given.
        robotAI.Properties = new NavAgentProperty[0];
        robotAI.navAgent = Add<NavMeshAgent>(enemy, a => { a.speed = 8; a.stoppingDistance = 10; });
        robotAI.TargetDistance = 15;
        robotAI.TransformableBot = carForm;
        robotAI.TransformableBotAnim = Add<Animator>(carForm);
        robotAI.HumanoidAI = robotForm;
        robotAI.HumanoidAIAnim = Add<Animator>(robotForm);
        // Only the robot form's animator gets a starting state: rifle idle on layer 1.
        robotAI.HumanoidAIAnim.Play("rifle idle", 1);
        robotAI.CarDeadEffect = Prefab("CarExplosion");
        Add<TransformableAI>(carForm, t => t.RoboParent = robotAI);
        // Sits on the car form next to TransformableAI and reads the same animator, so the
        // TransformationComplete message it sends at the clip's end reaches that component.
        Add<AnimationEvents>(carForm, e => e.Anim = robotAI.TransformableBotAnim);
        Add<HumanoidAI>(robotForm, h =>
        {
            h.RoboParent = robotAI; h.WeaponLists = new[] { enemyGun }; h.GunsLists = new[] { enemyGun };
            h.LeftIks = new[] { enemyGun.transform.GetChild(0) }; h.TargetOffset = new Vector3(0, 1, 0);
        });
        Enemies = Add<TransformableAISpawner>(Make("RobotSpawner"), s =>
        {
            s.Target = Robot; s.RobotAIPrefab = enemy;
            s.SpawnPoints = new[] { Make("RobotSpawn", null, new Vector3(-30, 0, 10)).transform };
            s.MinDist = 20; s.MaxDist = 60; s.SpawnDelay = 5; s.SpawnSingle = true;
        });

        // The robot's vehicle form and the in-between object that plays the change.
        GenericObj = Make("Generic", null, default, false);
        Animator genericAnim = Add<Animator>(GenericObj);
        // The animator here restarts every layer's clip when re-enabled, so each activation of
        // GenericObj plays Transform from its start.
        genericAnim.Play("Transform", 0);
        GameObject genericHead = Make("GenericHead", GenericObj, new Vector3(0, 1.5f, 0));
        Vehicle = Make("Vehicle", null, default, false);
        // Unlike the robot's, this rigidbody is not kinematic.
        Add<Rigidbody>(Vehicle);
        Add<BoxCollider>(Vehicle, c => c.size = new Vector3(2, 1.5f, 4));
        GameObject vehiclePivot = Make("Pivot", Vehicle, new Vector3(0, 1, 0));
        Transformation = Add<Transformation>(Make("Transformation"), t =>
        {
            t.CameraPivot = pivot.transform; t.RoboCam = cam; t.Robot = Robot;
            t.GenericObj = GenericObj; t.GenericAnim = genericAnim; t.GenericHead = genericHead.transform;
            t.RobotHead = robotHead.transform; t.Controls = mobileControls;
            // One vehicle form, with its controls, the shared camera rig, its object and a camera
            // pivot 1 above it.
            t.TransformedList = new[] { new Transformed { Controls = VehicleControls, Cam = cam, TransformedObj = Vehicle, Pivot = vehiclePivot.transform } };
            t.AISpawnerRobot = Enemies; t.AiSpawnerPolice = Police;
        });
        // The rig starts by following the robot's head, 1.8 above its feet.
        cam.SetTarget(robotHead.transform);

        // Civilians walking a square path; a thrown one walks again from the path's position.
        GameObject path = Make("Path", null, new Vector3(10, 0, 10));
        PathManager pathManager = Add<PathManager>(path, p => p.waypoints = new[]
        {
            Make("Point0", path).transform, Make("Point1", path, new Vector3(10, 0, 0)).transform,
            Make("Point2", path, new Vector3(10, 0, 10)).transform, Make("Point3", path, new Vector3(0, 0, 10)).transform,
        });
        GameObject civilian = Prefab("Civilian");
        civilian.tag = "Civilian";
        Add<Animator>(civilian).SetBool("walk", true);
        Add<Rigidbody>(civilian, b => b.isKinematic = true);
        Add<CapsuleCollider>(civilian, c => c.center = new Vector3(0, 1, 0));
        // No path is set here, and hoMove stays put until one is given. Once moving, it walks 1.5
        // per second.
        Add<hoMove>(civilian, h => h.speed = 1.5f);
        Add<DamageManager>(civilian);
        Civilians = Add<PathContainor>(Make("Civilians"), c => { c.Paths = new[] { pathManager }; c.civilian = new[] { civilian }; });

        // Added last, since it needs the hold point, the robot's animator and the path object,
        // which goes in as Civilianparent.
        Add<HandPickUp>(Hand, h => { h.ParentAnim = RobotAnim; h.Ref = holdAt.transform; h.Civilianparent = path; });
    }
}

/// <summary>
/// The engine's part for the enemy's change clip: when "to robot" is set the clip plays, and its
/// end fires the TransformationComplete animation event.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
    public Animator Anim;
    /// <summary>
    /// Set once the change clip starts and never cleared, so the clip is started only once per
    /// object.
    /// </summary>
    bool playing;

    void Start()
    {
        Debug.Log("Enemy car spawned at " + transform.position);
    }

    void Update()
    {
        // Does nothing on a frame until something sets the "to robot" bool.
        if (!Anim.GetBool("to robot")) return;
        if (!playing)
        {
            playing = true;
            Anim.Play("ToRobot", 0);
            Debug.Log("Enemy car turns into a robot");
        }
        else if (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            gameObject.SendMessage("TransformationComplete");
        }
    }
}
