using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene that the Unity editor would hold, built in code: its objects are made under an
/// inactive root, their serialized fields set, then the root is switched on. No art.
/// </summary>
public class Scene
{
    public GameManager game;
    public Player player;
    public Animator canvas, moveTuto;
    public Button tapButton, pauseButton;
    public Text score, best, endTitle, endScore, endBest, menuBest;
    public GameObject pausePanel, tutoToggle, menuBestContainer, endBestContainer;
    public Transform dots;
    public particleAttractorLinear attractor;
    public SpawerPosition spawner;
    private float _fingerX;

    // World sizes at scale 1: the player's body and detection radius, a dot's body.
    const float BodyRadius = 0.15f, DetectionRadius = 0.45f, DotRadius = 0.2f;

    /// <param name="configure">Sets fields before the scene wakes, as the editor would.</param>
    public static Scene Build(Action<Scene> configure = null)
    {
        Engine.Reset();
        Screen.width = 1080;
        Screen.height = 1920;
        var s = new Scene();
        var root = new GameObject("Scene");
        root.SetActive(false);

        var cam = Add<Camera>(root, "Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);

        var canvas = Child(root, "Canvas");
        var hud = canvas.AddComponent<HudManager>();
        s.canvas = canvas.AddComponent<Animator>();
        // The menu clip's event makes the tap button work again.
        s.canvas.AddEvent("menu", "EnableTapButton");
        s.moveTuto = Add<Animator>(canvas, "MoveTuto");
        s.tapButton = Add<Button>(canvas, "TapButton");
        s.pauseButton = Add<Button>(canvas, "PauseButton");
        s.pauseButton.interactable = false;
        s.pausePanel = Child(canvas, "PausePanel");
        s.pausePanel.SetActive(false);
        s.tutoToggle = Child(canvas, "TutoToggle");
        s.menuBestContainer = Child(canvas, "MenuBest");
        s.endBestContainer = Child(canvas, "EndBest");
        s.score = Add<Text>(canvas, "Score");
        s.best = Add<Text>(canvas, "Best");
        s.endTitle = Add<Text>(canvas, "EndTitle");
        s.endScore = Add<Text>(canvas, "EndScore");
        s.endBest = Add<Text>(s.endBestContainer, "EndBestScore");
        s.menuBest = Add<Text>(s.menuBestContainer, "MenuBestScore");
        Set(hud, "_tapButton", s.tapButton, "_scoreText", s.score, "_bestScoreText", s.best,
            "_bestText", Add<Text>(canvas, "BestLabel"), "_scoreEndTitle", s.endTitle, "_scoreEndText", s.endScore,
            "_bestScoreEndText", s.endBest, "_bestScoreContainer", s.endBestContainer,
            "_menuBestScore", s.menuBest, "_menuBestContainer", s.menuBestContainer);

        s.BuildPlayer(root, cam);

        var prefabs = Child(root, "Prefabs");
        prefabs.SetActive(false);
        var dot = DotPrefab(prefabs, "Dot");
        var tuto = DotPrefab(prefabs, "DotTuto");
        Set(tuto.AddComponent<TutoDot>(), "_dot", tuto.GetComponent<Dot>(), "_animator", tuto.GetComponent<Animator>());
        tuto.GetComponent<Animator>().AddEvent("Destroy", "DestroyAnimationEnd");
        var bomb = Child(prefabs, "Bomb");
        bomb.AddComponent<Collider2D>().radius = DotRadius;
        bomb.AddComponent<Bomb>();

        s.dots = Child(root, "Dots").transform;
        s.game = Add<GameManager>(root, "GameManager");
        Set(s.game, "_cam", cam, "player", s.player, "_scrollSpeed", new Vector2(2, 4),
            "_playerScaleDecreaseSpeedCurve", new Vector2(0.1f, 0.3f), "_scaleSpeedCurve", new Vector2(1, 2),
            "_spawner", s.spawner = Spawner(root, "Spawner", -2.2f, -1.1f, 0, 1.1f, 2.2f),
            "_virusSpawner", Spawner(root, "VirusSpawner", -2.5f, -1.25f, 0, 1.25f, 2.5f),
            "_dotMinApperanceCurve", new Vector2(3, 5), "_dotMaxApperanceCurve", new Vector2(3, 8),
            "_virusMinApperanceCurve", new Vector2(1, 2), "_virusMaxApperanceCurve", new Vector2(1, 4),
            "_bombSpawnInterval", new Vector2(6, 10),
            "_bombPowerCurve", new AnimationCurve(new Keyframe(0, 4), new Keyframe(1, 0)),
            "_bombSpeedCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
            "_bombContainer", Child(root, "Bombs").transform, "_bombRadius", 3f,
            "_canvasAnimator", s.canvas, "_moveTutoAnimator", s.moveTuto, "_pauseContainer", s.pausePanel,
            "_pauseButton", s.pauseButton, "_tutoToggle", s.tutoToggle,
            "_dotPrefab", dot, "_bombPrefab", bomb, "_dotTuto", tuto, "_dotContainer", s.dots);

        configure?.Invoke(s);
        root.SetActive(true);
        s.Frame();
        return s;
    }

    void BuildPlayer(GameObject root, Camera cam)
    {
        var go = Child(root, "Player");
        go.transform.position = new Vector3(0, -3.5f, 0);
        player = go.AddComponent<Player>();
        var body = Child(go, "Body");
        Child(body, "BodyCollider", "Player").AddComponent<Collider2D>().radius = BodyRadius;
        Child(body, "Detection", "PlayerDetection").AddComponent<Collider2D>().radius = DetectionRadius;
        var border = Child(body, "Border");
        border.transform.localPosition = new Vector3(BodyRadius, 0, 0);
        var limit = Child(body, "Limit");
        limit.transform.localPosition = new Vector3(DetectionRadius, 0, 0);
        var stroke = Add<MeshRenderer>(go, "Stroke");
        Set(stroke.gameObject.AddComponent<MeshRendererOrder>(), "_mesh", stroke, "_sortingOrder", 2);
        Add<Eye>(go, "Eye");
        var particles = Add<ParticleSystem>(go, "Particles");
        attractor = particles.gameObject.AddComponent<particleAttractorLinear>();
        Set(player, "_animator", go.AddComponent<Animator>(), "_lerpDamp", 10f, "_dotTransform", body.transform,
            "_strokeTransform", stroke.transform, "_cam", cam,
            "_decScaleCurve", new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(1, 1)),
            "_limitBorder", limit.transform, "_dotBorderTransform", border.transform,
            "_particleAttractor", attractor,
            "_deathParticleSystem", Add<ParticleSystem>(go, "DeathParticles"));
    }

    static GameObject DotPrefab(GameObject holder, string name)
    {
        var go = Child(holder, name);
        var dot = go.AddComponent<Dot>();
        var body = Child(go, "Body");
        body.AddComponent<Collider2D>().radius = DotRadius;
        var border = Child(body, "Border");
        border.transform.localPosition = new Vector3(DotRadius, 0, 0);
        var virus = Child(go, "Virus");
        virus.AddComponent<Collider2D>().radius = DotRadius;
        Set(Add<InnerDotScale>(go, "Inner"), "_refSize", body.transform);
        Set(Add<Eye>(go, "Eye"), "_followPlayer", true);
        Set(dot, "_animator", go.AddComponent<Animator>(), "_dot", body.transform, "_borderTfm", border.transform,
            "_virus", virus.transform, "_giverParticule", Add<ParticleSystem>(go, "GiverParticles"),
            "_bombParticule", Add<ParticleSystem>(go, "BombParticles"));
        return go;
    }

    static SpawerPosition Spawner(GameObject root, string name, params float[] xs)
    {
        var spawner = Add<SpawerPosition>(root, name);
        Set(spawner, "_spots", xs.Select(x =>
        {
            var spot = Child(spawner.gameObject, "Spot").transform;
            spot.localPosition = new Vector3(x, 0, 0);
            return spot;
        }).ToArray());
        return spawner;
    }

    static GameObject Child(GameObject parent, string name, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>Sets serialized fields by name, as the editor does: Set(target, "_a", 1, "_b", 2).</summary>
    public static void Set(object target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            var type = target.GetType();
            FieldInfo field = null;
            for (; field == null; type = type.BaseType)
                field = type.GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, namesAndValues[i + 1]);
        }
    }

    public void Tap() => Press(tapButton, game.OnFirstTap);
    public void Pause() => Press(pauseButton, game.Pause);
    public void Tutorial() => Press(null, game.OnClickTutorial);
    public void Quit() => Press(null, game.Quit);
    public void Touch(float x) => Finger(x, TouchPhase.Began);
    public void Move(float x) => Finger(x, TouchPhase.Moved);
    public void Release() => Finger(_fingerX, TouchPhase.Ended);

    public void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds * Application.targetFrameRate); i > 0; i--)
            Frame();
    }

    // A press takes effect in the frame it is made in.
    void Press(Button button, Action onClick)
    {
        if (button == null || button.interactable)
            onClick();
        Frame();
    }

    void Finger(float x, TouchPhase phase)
    {
        _fingerX = x;
        Input.touches = new[] { new UnityEngine.Touch { position = new Vector2(x, 0), phase = phase } };
        Frame();
        Input.touches = phase == TouchPhase.Ended ? new UnityEngine.Touch[0]
            : new[] { new UnityEngine.Touch { position = new Vector2(x, 0), phase = TouchPhase.Stationary } };
    }

    void Frame() => Engine.Frame(1f / Application.targetFrameRate);

    public string Describe()
    {
        var panels = new[] { "menu", "hud", "end" }.Where(canvas.GetBool).Concat(pausePanel.activeSelf ? new[] { "pause" } : new string[0]);
        var p = player.transform.position;
        return FormattableString.Invariant($"[{string.Join(" ", panels)}] hud {score.text} best {Shown(best)}")
            + FormattableString.Invariant($" | end {endTitle.text} {endScore.text} best {Shown(endBest)} | menu best {Shown(menuBest)}")
            + FormattableString.Invariant($" | player x {p.x:0.00} scale {player.scale:0.00} {(player.alive ? "alive" : "dead")}")
            + $" | dots {dots.Cast<Transform>().Count(t => t.GetComponent<Dot>().Alive)}"
            + (game.lastBombSpawned != null ? FormattableString.Invariant($" | bomb {game.lastBombSpawned.position.x:0.0},{game.lastBombSpawned.position.y:0.0}") : "");
    }

    static string Shown(Text text) => text.gameObject.activeInHierarchy ? text.text : "-";
}
