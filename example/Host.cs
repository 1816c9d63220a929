// The engine's stand-in host. Unity would load the game's scene and drive its scripts; here this
// class builds the scene in code, as the scene file would, runs the frame step at 60 frames a
// second, and turns lines of standard input into what a player does and what physics reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each command ends by running frames except show, the help text and a drag on a hidden picker;
/// the scene holds all state, and the host keeps only the handles its commands need.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds per frame; wait turns seconds into frames with it, so wait 0.5 gives Math.Round(0.5
    /// / (1/60)) = 30 frames and wait 0.01 gives Round(0.6) = 1.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    /// <summary>
    /// Printed for a blank line, an unknown command, or a known command whose arguments fail its
    /// guard in Run, such as tap with one number or hit 3.
    /// </summary>
    const string Help = "commands: tap X Y | click store|leaderboard|audio|achievements|close|buy|accept|cancel | drag DX | land | hit 1|2 | back | wait S | show";

    /// <summary>
    /// Buttons under the names click accepts, filled by AddButton: the four menu buttons, close,
    /// buy, accept and cancel. Run checks for the name here first, so an unknown name falls through
    /// to the help text.
    /// </summary>
    readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    readonly Ball ball;
    /// <summary>
    /// The object that land reports the ball as touching.
    /// </summary>
    readonly GameObject floor;
    readonly CustomScrollRect picker;
    /// <summary>
    /// The menu buttons in the order achievements, audio, store, leaderboard; UIManager's fields
    /// are filled from this array by index, and Describe reports positions only for its members.
    /// </summary>
    readonly Button[] menu;

    public static void Main()
    {
        var host = new Host();
        bool quit = false;
        // Quitting only sets a flag, so the command being run finishes and the loop stops before
        // reading the next line; end of input also ends the loop.
        Application.quitting += () => quit = true;
        // One frame runs before the first command, so the scene has been through a step before any
        // input arrives.
        host.Step(1);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
    }

    public Host()
    {
        // Output equals time from 0 to 1; every curve field set below gets this same instance.
        var linear = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // Prefabs are assets, not part of the scene: under an inactive holder they never run, and
        // their clones are made at the root, active.
        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var canvas = Make("Canvas");

        var camera = Make("Main Camera", null, 0, 0, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 5;

        var managers = Make("Managers");
        var applicationManager = managers.AddComponent<ApplicationManager>();
        var uiManager = managers.AddComponent<UIManager>();
        var ballManager = managers.AddComponent<BallManager>();
        var scoreManager = managers.AddComponent<ScoreManager>();
        var fireworkManager = managers.AddComponent<FireworkManager>();
        var textManager = managers.AddComponent<TextManager>();
        var purchaser = managers.AddComponent<Purchaser>();
        Set(applicationManager, ("uiManager", uiManager), ("ballManager", ballManager));

        var music = Sound("Music");
        var ballSound = Sound("BallSound");
        var vuvuzelaSound = Sound("VuvuzelaSound");
        var fireworkSound = Sound("FireworkSound");
        // Only the music starts here; the other sounds are only handed on to the managers below.
        music.Play();

        // The play field, in world units: the camera shows 10 units from bottom to top.
        var ballObject = Make("Ball", null, 0, -3);
        // A scale of 2 doubles the default 0.5 radius of the ball's circle colliders, so
        // OverlapPoint hits within 1 unit of (0, -3); the floor's 1-unit-high box at -5.5 has its
        // top at -5.
        ballObject.transform.localScale = new Vector3(2, 2, 1);
        var realBall = ballObject.AddComponent<SpriteRenderer>();
        // A second body at the same place and scale, given to Ball as ballColliderTransform and
        // ballRigidbody2D and to ScoreManager as ballCollider; its collider is separate from the
        // one on the Ball object.
        var ballCollider = Make("BallCollider", null, 0, -3);
        ballCollider.transform.localScale = new Vector3(2, 2, 1);
        ballCollider.AddComponent<CircleCollider2D>();
        floor = Make("Floor", null, 0, -5.5f);
        floor.AddComponent<BoxCollider2D>().size = new Vector2(20, 1);
        // Canvas children are placed in screen pixels: this text sits at the horizontal centre,
        // 85% of the way up.
        var scoreText = Make("Score", canvas.transform, Screen.width / 2f, Screen.height * 0.85f).AddComponent<TextMeshProUGUI>();
        scoreText.text = "0";
        scoreText.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
        // Listeners run in the order added, so on a ball-down ApplicationManager is called before
        // ScoreManager, and on a drop TextManager is called last.
        var onBallDown = new UnityEvent();
        onBallDown.AddListener(applicationManager.HandleBallDown);
        onBallDown.AddListener(scoreManager.HandleBallDown);
        var onBallDrop = new UnityEvent();
        onBallDrop.AddListener(applicationManager.HandleBallDrop);
        onBallDrop.AddListener(scoreManager.HandleBallDrop);
        onBallDrop.AddListener(textManager.HandleBallDrop);
        var onTextHit = new Ball.Collision2DEvent();
        onTextHit.AddListener(textManager.HandleTextHit);
        // Private fields are filled by name, so each string here must match Ball's field exactly,
        // spelling included, or Set throws. The walls are bare transforms at the origin with no
        // colliders.
        ball = Add<Ball>(ballObject, ("_collider2D", ballObject.AddComponent<CircleCollider2D>()), ("_rigidbody2D", ballObject.AddComponent<Rigidbody2D>()),
            ("verticalForceScalar", 500f), ("horizontalForceScalar", 300f), ("verticalAnchor", new Vector3(0, 1, 0)), ("horizontalAnchor", new Vector3(1, 0, 0)),
            ("scoreText", scoreText), ("onBallDown", onBallDown), ("onBallDrop", onBallDrop), ("onTextHit", onTextHit),
            ("ballColliderTransform", ballCollider.transform), ("ballRigidbody2D", ballCollider.AddComponent<Rigidbody2D>()), ("offset", 0.2f),
            ("leftWallCollider", Make("LeftWall").transform), ("rightWallCollier", Make("RightWall").transform));

        var firework = Make("Firework", prefabs.transform);
        firework.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Firework");
        // Three launch points on the bottom edge of the view, at x -2, 0 and 2, y -5.
        Set(fireworkManager, ("fireworkPrefab", firework), ("fireworkAudio", fireworkSound), ("explosion", Make("Explosion").AddComponent<ParticleSystem>()),
            ("left", Make("LeftLaunch", null, -2, -5).transform), ("center", Make("CenterLaunch", null, 0, -5).transform), ("right", Make("RightLaunch", null, 2, -5).transform),
            ("curve", linear));
        // Set straight on the public field after the others, so it holds false from before the
        // first frame.
        fireworkManager.isCenterActive = false;
        // A particle system playing from the start, with its own sound object handed to the
        // fireworks component.
        var fireworksLoop = Make("FireworksLoop").AddComponent<ParticleSystem>();
        fireworksLoop.Play();
        Set(fireworksLoop.gameObject.AddComponent<fireworks>(), ("m_system", fireworksLoop), ("fireworkss", Sound("FireworksLoopSound")));

        // Vuvuzelas at x -2.65 and 2.65 on the centre line; ScoreManager also gets both ball
        // transforms and three of the four sounds, all but the firework sound.
        Set(scoreManager, ("scoreText", scoreText), ("curve", linear), ("leftVuvu", Make("LeftVuvuzela", null, -2.65f).transform),
            ("rightVuvu", Make("RightVuvuzela", null, 2.65f).transform), ("vuvuScaleCurve", linear), ("fireworkManager", fireworkManager),
            ("ball", ballObject.transform), ("ballCollider", ballCollider.transform), ("curve2", linear),
            ("audioSource", music), ("ballEffect", ballSound), ("vuvuzelas", vuvuzelaSound));

        // The title: two banners, each hanging from its anchor, and a first group made from it.
        var titleGroup = Make("TitleGroup", prefabs.transform);
        // Each banner's anchor is 4 units above it; banners sit at x -1.4 and 1.4, TAP on the left
        // and UP on the right.
        var banners = new[] { Banner(titleGroup, "Banner1", -1.4f, "TAP"), Banner(titleGroup, "Banner2", 1.4f, "UP") };
        // Each Title points at the other banner of the same group through title1.
        banners[0].title1 = banners[1].gameObject;
        banners[1].title1 = banners[0].gameObject;
        // The clone carries the name TitleGroup(Clone) that hit looks for; it is raised to y 0.65,
        // and TextManager receives both this live clone and the inactive original.
        var firstGroup = UnityEngine.Object.Instantiate(titleGroup);
        firstGroup.transform.position = new Vector3(0, 0.65f, 0);
        Set(textManager, ("currentTitleGroup", firstGroup), ("prefab", titleGroup), ("curve", linear), ("onFloorScalar", 300f));

        // The UI, in screen pixels: the menu, the close button and three panels.
        menu = new[] { "achievements", "audio", "store", "leaderboard" }.Select((name, i) =>
            AddButton(name, Make(name + "Button", canvas.transform, Screen.width * (i % 2 == 0 ? 0.25f : 0.75f), Screen.height * (i < 2 ? 0.575f : 0.425f)))).ToArray();
        // The close button starts disabled and its object inactive, so click close prints that it
        // is disabled or hidden until both change.
        var closeGroup = Make("Close", canvas.transform, Screen.width * 0.9f, Screen.height * 0.95f).AddComponent<CanvasGroup>();
        AddButton("close", closeGroup.gameObject).enabled = false;
        closeGroup.gameObject.SetActive(false);
        // Panels start inactive, which also hides every button and text under them from click,
        // drag and show.
        var store = Panel("Store", canvas);
        var background = Panel("LeaderboardBackground", canvas);
        var leaderboard = Panel("Leaderboard", canvas);
        // Ten rows from 80% of the screen height down in steps of 6%: row 0 at 0.8, row 9 at 0.26.
        var rows = Enumerable.Range(0, 10).Select(i => Make("Row" + i, leaderboard.transform, Screen.width / 2f, Screen.height * (0.8f - i * 0.06f)).AddComponent<LeaderboardSlotData>()).ToArray();
        foreach (var row in rows)
        {
            (row.ball, row.username, row.rank, row.score) = Row(row.gameObject);
        }
        // The player's own row sits below the ten, at 15% of the height.
        var playerRow = new UIManager.LeaderboardTextGroup();
        (playerRow.ball, playerRow.username, playerRow.rank, playerRow.score) = Row(Make("PlayerRow", leaderboard.transform, Screen.width / 2f, Screen.height * 0.15f));

        // The ball picker: five balls, Screen.width x 0.4 apart, in content two screens wide that
        // scrolls in a viewport one screen wide, with ball 2 in the middle at position 0.5.
        var viewport = MakeRect("Picker", store.transform, 0, Screen.height / 2f, Screen.width);
        picker = viewport.gameObject.AddComponent<CustomScrollRect>();
        picker.viewport = viewport;
        picker.content = MakeRect("Content", viewport, -Screen.width / 2f, 0, Screen.width * 2);
        // Shared by every picker ball's ScrollBallSize: 0.4 at time 0, rising to 1 at time 1.
        var sizeCurve = new AnimationCurve(new Keyframe(0, 0.4f), new Keyframe(1, 1));
        // Ball i sits at content x = width x (0.2 + 0.4 i): 0.2, 0.6, 1.0, 1.4 and 1.8 screen
        // widths.
        var ballImages = Enumerable.Range(0, 5).Select(i => Make("PickerBall" + i, picker.content, Screen.width * (0.2f + 0.4f * i)).AddComponent<Image>()).ToArray();
        foreach (var image in ballImages)
        {
            Add<ScrollBallSize>(image.gameObject, ("curve", sizeCurve));
        }
        var buy = AddButton("buy", Make("Buy", store.transform, Screen.width / 2f, Screen.height * 0.3f));
        var keyText = Make("Keys", store.transform, Screen.width * 0.8f, Screen.height * 0.9f).AddComponent<TextMeshProUGUI>();
        var priceText = Make("Price", store.transform, Screen.width / 2f, Screen.height * 0.25f);
        priceText.AddComponent<TextMeshProUGUI>().text = "0.99";
        var confirmation = Panel("Confirmation", store.gameObject);
        var accept = AddButton("accept", Make("Accept", confirmation.transform, Screen.width * 0.3f, Screen.height * 0.4f));
        var cancel = AddButton("cancel", Make("Cancel", confirmation.transform, Screen.width * 0.7f, Screen.height * 0.4f));
        // Buy, accept and cancel start disabled, so clicking them prints the disabled message
        // until something enables them.
        buy.enabled = accept.enabled = cancel.enabled = false;
        Set(purchaser, ("text", keyText));
        // countryCodes.txt must sit beside the built program: File.ReadAllText throws if it is
        // missing, and the host then never starts.
        Set(ballManager, ("ballImages", ballImages), ("countryCodes", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "countryCodes.txt")))),
            ("countryCodeText", Make("CountryCode", store.transform, Screen.width / 2f, Screen.height * 0.4f).AddComponent<TextMeshProUGUI>()),
            ("customScrollRect", picker), ("content", picker.content), ("speed", 1f), ("priceText", priceText), ("buyImage", buy.GetComponent<Image>()),
            ("lockSprite", Resources.Load<Sprite>("Lock")), ("unlockSprite", Resources.Load<Sprite>("Unlock")), ("buyButton", buy),
            ("purchaseballImage", Make("PurchaseBall", confirmation.transform, Screen.width / 2f, Screen.height * 0.55f).AddComponent<Image>()),
            ("accept", accept), ("cancel", cancel), ("confirmationUI", confirmation), ("curve", linear), ("realBall", realBall), ("keyText", keyText), ("purchaser", purchaser));

        // menu[1] is the audio button, so its Image is also what UIManager gets as
        // muteAudioButton.
        Set(uiManager, ("achievementsButton", menu[0].transform), ("audioButton", menu[1].transform), ("storeButton", menu[2].transform), ("leaderboardButton", menu[3].transform),
            ("curve", linear), ("buttons", menu), ("close", buttons["close"]), ("ballCurve", linear), ("ball", ball), ("closeButtonCanvasGroup", closeGroup),
            ("leaderboardGroup", leaderboard), ("leaderboardBackground", background), ("leaderboardText", rows), ("playerText", playerRow), ("ballManager", ballManager),
            ("defaultBall", Resources.Load<Sprite>("DefaultBall")), ("buyButton", buy), ("acceptButton", accept), ("cancelButton", cancel),
            ("backgroundAudio", music), ("balldownAudio", ballSound), ("vuvuzelaAudio", vuvuzelaSound), ("fireworkAudio", fireworkSound), ("muteAudioButton", menu[1].GetComponent<Image>()));

        // Listeners run in the order added: store calls MoveUIOut and then activates the store
        // group; close calls CloseCurrentCanvasGroup and then MoveUIIn.
        buttons["store"].onClick.AddListener(uiManager.MoveUIOut);
        buttons["store"].onClick.AddListener(() => uiManager.SetCanvasGroupActive(store));
        buttons["leaderboard"].onClick.AddListener(uiManager.HandleLeaderboardClick);
        buttons["audio"].onClick.AddListener(uiManager.MuteAudio);
        buttons["close"].onClick.AddListener(uiManager.CloseCurrentCanvasGroup);
        buttons["close"].onClick.AddListener(uiManager.MoveUIIn);
        buy.onClick.AddListener(ballManager.SelectBall);
        accept.onClick.AddListener(ballManager.PurchaseBall);
        cancel.onClick.AddListener(ballManager.CloseConfirmationPanel);
    }

    public GameObject Find(string name) { return Engine.Scene.First(go => go.name == name); }

    /// <summary>
    /// A zero or negative count runs no frames, as a negative wait does.
    /// </summary>
    public void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    public void Run(string line)
    {
        // A blank line leaves no words, so FirstOrDefault gives null and the switch prints the
        // help text.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the command becomes a number, or NaN when it does not parse, so guards
        // can reject stray text; invariant culture keeps 0.5 valid whatever the system locale.
        var numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        // True only for exactly one parsable argument: wait 2 passes, while wait two and wait 1 2
        // do not.
        bool oneNumber = numbers.Length == 1 && !float.IsNaN(numbers[0]);
        switch (words.FirstOrDefault())
        {
            // Both numbers must parse; X and Y go to Input.Touch as given, then one frame runs.
            case "tap" when numbers.Length == 2 && !numbers.Any(float.IsNaN):
                Input.Touch(new Vector3(numbers[0], numbers[1], 0));
                Step(1);
                break;
            case "click" when words.Length == 2 && buttons.ContainsKey(words[1]):
                var button = buttons[words[1]];
                // activeInHierarchy is false when any parent is inactive, so buy stays hidden
                // while the store panel is closed even when the button is enabled.
                if (button.enabled && button.gameObject.activeInHierarchy)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    Console.WriteLine(words[1] + " is disabled or hidden: nothing happens");
                }
                // A frame runs either way, so a refused click still advances time by 1/60 s.
                Step(1);
                break;
            case "drag" when oneNumber:
                Drag(numbers[0]);
                break;
            case "land" when words.Length == 1:
                Touch(floor);
                break;
            // Only 1 and 2 pass; hit 1.5 or hit 3 prints the help text.
            case "hit" when oneNumber && (numbers[0] == 1 || numbers[0] == 2):
                // Takes the last title group clone that Engine.Scene lists and the Title at index
                // n - 1 among its children; with no clone present, Last throws.
                Touch(Engine.Scene.Last(go => go.name == "TitleGroup(Clone)").GetComponentsInChildren<Title>()[(int)numbers[0] - 1].gameObject);
                break;
            case "back" when words.Length == 1:
                Input.Press(KeyCode.Escape);
                Step(1);
                break;
            case "wait" when oneNumber:
                Step((int)Math.Round(numbers[0] / FrameTime));
                break;
            case "show" when words.Length == 1:
                Show();
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    /// <summary>
    /// The pointer moves by dx over ten frames, stays still for half a second, then lets go. Unity
    /// sends OnDrag only while the pointer moves.
    /// </summary>
    void Drag(float dx)
    {
        // Hidden means the store panel or another parent is inactive; nothing is sent and no frame
        // runs.
        if (!picker.gameObject.activeInHierarchy)
        {
            Console.WriteLine("the ball picker is hidden: nothing happens");
            return;
        }
        // The pointer starts at the screen's horizontal centre and the picker's height; only its x
        // changes.
        var pointer = new PointerEventData { position = new Vector2(Screen.width / 2f, picker.transform.position.y) };
        picker.OnBeginDrag(pointer);
        // 40 frames in all: 10 moving frames, then 30 still ones. For drag 200, each moving frame
        // adds 20 pixels and sends OnDrag, so the pointer ends 200 to the right.
        for (int i = 0; i < 40; i++)
        {
            if (i < 10)
            {
                pointer.position += new Vector2(dx / 10, 0);
                picker.OnDrag(pointer);
            }
            Step(1);
        }
        // OnEndDrag comes after the still frames, so the picker reports IsDragging through all 40
        // of them; one more frame follows the release.
        picker.OnEndDrag(pointer);
        Step(1);
    }

    void Touch(GameObject other)
    {
        // SendMessage calls OnCollisionEnter2D on each component of the ball's object that has it,
        // passing the other object and a single contact at the ball's own position; the other
        // object gets no message.
        ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other, contacts = new[] { new ContactPoint2D { point = ball.transform.position } } });
        Step(1);
    }

    void Show()
    {
        // Objects follow Engine.Scene order, skipping inactive ones and any whose components
        // Describe says nothing about.
        foreach (var go in Engine.Scene.Where(go => go.activeInHierarchy))
        {
            var line = string.Concat(go.GetComponents<Component>().Select(Describe));
            if (line != "")
            {
                Console.WriteLine(go.name + ":" + line);
            }
        }
    }

    string Describe(Component component)
    {
        switch (component)
        {
            // TMP_Text covers both the TextMeshProUGUI and the TextMeshPro labels.
            case TMP_Text text: return " text \"" + text.text + "\"" + Tint(text.color);
            case Text text: return " text \"" + text.text + "\"";
            // A missing sprite prints as an empty name, since ?. yields null and concatenation
            // treats null as empty.
            case Image image: return " image " + image.sprite?.name + Tint(image.color);
            case SpriteRenderer renderer: return " sprite " + renderer.sprite?.name;
            // Alpha prints with up to two decimals: 1 as 1, 0.5 as 0.5, 0.333 as 0.33.
            case CanvasGroup group: return " alpha " + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
            case AudioSource sound: return " mute " + sound.mute + " plays " + sound.playCount;
            case Title title: return " health " + title.health + " layer " + title.gameObject.layer;
            case Ball _: return " position " + ball.transform.position + " scale " + ball.transform.localScale + " velocity " + ball.GetComponent<Rigidbody2D>().velocity;
            // Only the four menu buttons report a position; close, buy, accept and cancel fall to
            // the default and add nothing.
            case Button button when menu.Contains(button): return " at " + button.transform.position;
            default: return "";
        }
    }

    /// <summary>
    /// White is left out, so only tinted text and images show a colour; the comparison is exact, so
    /// an alpha of 0.999 still prints.
    /// </summary>
    static string Tint(Color color) { return color.Equals(Color.white) ? "" : " colour " + color; }

    /// <summary>
    /// The position is local: world units for root objects, screen pixels for canvas children as
    /// this host lays them out, and offsets from the parent elsewhere.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Only the width is set; the height stays 0.
    /// </summary>
    static RectTransform MakeRect(string name, Transform parent, float x, float y, float width)
    {
        var go = new GameObject(name);
        var rect = go.AddComponent<RectTransform>();
        rect.SetParent(parent);
        rect.localPosition = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(width, 0);
        return rect;
    }

    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    /// <summary>
    /// Sets serialized fields, private ones by reflection, as the engine's loader does.
    /// </summary>
    static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            // GetField with these flags finds public fields, inherited or not, but private ones
            // only when the target's own class declares them; an unknown name gives null, so
            // SetValue throws NullReferenceException, and a value of the wrong type throws
            // ArgumentException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }

    static AudioSource Sound(string name)
    {
        // Each sound gets its own root object and a clip named after it, so show lists it under
        // that name.
        var sound = Make(name).AddComponent<AudioSource>();
        sound.clip = new AudioClip { name = name };
        return sound;
    }

    Button AddButton(string name, GameObject go)
    {
        go.AddComponent<Image>();
        // Registers under name, replacing any earlier entry with the same name; the Image added
        // first is what BallManager and UIManager later receive through GetComponent<Image>.
        return buttons[name] = go.AddComponent<Button>();
    }

    static CanvasGroup Panel(string name, GameObject parent)
    {
        var group = Make(name, parent.transform).AddComponent<CanvasGroup>();
        group.gameObject.SetActive(false);
        return group;
    }

    static (Image, Text, Text, Text) Row(GameObject row)
    {
        // Offsets from the row's centre, left to right: rank -480, ball -400, name -200, score
        // 400; the tuple order is ball, name, rank, score, as the callers unpack it.
        return (Make(row.name + "Ball", row.transform, -400).AddComponent<Image>(), Make(row.name + "Name", row.transform, -200).AddComponent<Text>(),
            Make(row.name + "Rank", row.transform, -480).AddComponent<Text>(), Make(row.name + "Score", row.transform, 400).AddComponent<Text>());
    }

    static Title Banner(GameObject group, string name, float x, string text)
    {
        // The anchor is an empty object 4 units above the banner, both local to the group.
        Make(name + "Anchor", group.transform, x, 4);
        var banner = Make(name, group.transform, x);
        banner.tag = "Title";
        // Rotation is frozen so the banner stays upright; the spring joint below is added with no
        // settings.
        banner.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        var box = banner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(2.6f, 1);
        box.offset = new Vector2(0, 0.2f);
        banner.AddComponent<SpringJoint2D>();
        banner.AddComponent<MeshRenderer>();
        var label = banner.AddComponent<TextMeshPro>();
        label.text = text;
        return Add<Title>(banner, ("health", 3f), ("text", label), ("blinkDuration", 0.2f));
    }
}
