// The one short example that does Unity's part: builds the scenes in code as their files would
// hold them, runs the frames, applies one input line a frame and shows the screen as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each frame applies at most one queued input line, calls Start once for components not yet
/// started, then calls Update and LateUpdate on every scene component by reflection.
/// </summary>
public static class Host
{
    /// Input lines, applied one a frame; null ends play.
    public static readonly ConcurrentQueue<string> lines = new();
    /// <summary>
    /// HashSet.Add returns true only the first time, which is how the frame picks the components
    /// still to start.
    /// </summary>
    static readonly HashSet<Component> started_ = new();
    /// <summary>
    /// Real time since the last frame, with the sleep and the frame's own work included.
    /// </summary>
    static readonly Stopwatch clock_ = Stopwatch.StartNew();
    /// <summary>
    /// Last printed lines. highlighted_ begins as the text for no highlighted cells, so that line
    /// is not printed until a cell lights.
    /// </summary>
    static string highlighted_ = "highlighted: ", view_ = "";

    static Host() => SceneManager.loader = Load;

    public static void Main()
    {
        // ReadLine blocks, so input is read on a background thread; end of input queues null,
        // which stops play.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Enqueue(line);
            lines.Enqueue(null);
        }) { IsBackground = true }.Start();
        Load("MainMenu");
        while (Application.isPlaying) Frame();
    }

    public static void Load(string scene)
    {
        if (scene != "MainMenu" && scene != "MainScene") {
            Console.Error.WriteLine("unknown scene: " + scene);
            return;
        }
        // Old components get OnDestroy before the scene is emptied, so ChuckSubInstance ends its
        // chuck process.
        foreach (Component component in sceneComponents()) call(component, "OnDestroy");
        GameObject.scene.Clear();
        started_.Clear();
        if (scene == "MainMenu") {
            new GameObject("MainMenu").AddComponent<MainMenu>();
            return;
        }
        new GameObject("MouseManager").AddComponent<MouseManager>();
        GameObject board = new GameObject("Board");
        BoardManager board_manager = board.AddComponent<BoardManager>();
        board.AddComponent<ChuckSubInstance>();
        // One highlight material serves both prefabs; the highlighted line finds cells by its
        // name.
        Material highlight = new Material { name = "Highlight" };
        board_manager.cell_prefab = prefab("Cell", highlight);
        board_manager.center_cell_prefab = prefab("CenterCell", highlight);
        // The camera hangs 10 units behind a pivot pitched 45 degrees, so the first camera line
        // reads pitch 45 yaw 0 distance 10.0.
        GameObject pivot = new GameObject("Camera Pivot"), camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraOrbit>();
        camera.transform.SetParent(pivot.transform);
        pivot.transform.rotation = Quaternion.Euler(45, 0, 0);
        camera.transform.localPosition = new Vector3(0, 0, -10);
        new GameObject("HealthBar").AddComponent<HealthBarRotator>();
    }

    /// Kept out of the scene, as a prefab asset is.
    static GameObject prefab(string name, Material highlight)
    {
        GameObject prefab = new GameObject(name);
        // The constructor put it in the scene; once taken out, no frame calls its components and
        // Find misses it.
        GameObject.scene.Remove(prefab);
        prefab.AddComponent<Renderer>().material = new Material { name = name };
        prefab.AddComponent<CellInfo>().hex_highlight_material = highlight;
        return prefab;
    }

    /// One frame, about a sixtieth of a second after the last.
    public static void Frame()
    {
        Thread.Sleep(16);
        Time.deltaTime = (float)clock_.Elapsed.TotalSeconds;
        clock_.Restart();
        // Scroll and drag last one frame, while shift is a toggle that stays until the next shift
        // line.
        Input.mouseScrollDelta = Input.mouseMotion = default;
        Input.middleButtonHeld = false;
        // The line is applied before any component runs, so a scene it loads starts in this same
        // frame.
        if (lines.TryDequeue(out string line)) apply(line);

        // A copy: BoardManager.Start adds a component.
        List<Component> components = sceneComponents();
        // Every new component starts before any Update; components added during these calls miss
        // the copy and start on the next frame.
        foreach (Component component in components.Where(started_.Add)) call(component, "Start");
        foreach (Component component in components) call(component, "Update");
        foreach (Component component in components) call(component, "LateUpdate");

        show("highlighted: " + string.Join(" ", GameObject.scene.Where(o => o.GetComponent<Renderer>()?.material.name == "Highlight").Select(o => o.name)), ref highlighted_);
        Camera main = Camera.main;
        if (main != null) {
            Vector3 angles = main.transform.parent.rotation.eulerAngles;
            show($"camera: pitch {angles.x:0} yaw {angles.y:0} distance {-main.transform.localPosition.z:0.0}", ref view_);
        }
    }

    static List<Component> sceneComponents() => GameObject.scene.SelectMany(o => o.components).ToList();

    static void show(string text, ref string shown)
    {
        if (text != shown) Console.WriteLine(shown = text);
    }

    /// <summary>
    /// Finds a public or private instance method and calls it with no arguments; components that
    /// lack it are skipped.
    /// </summary>
    static void call(Component component, string method) =>
        component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);

    /// `OBJECT METHOD [VALUE]` as a UI event calls it, `scroll X Y`, `drag X Y` (middle button) or `shift`.
    static void apply(string line)
    {
        // An empty line leaves no words and falls through every branch without a message.
        string[] words = line?.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            if (words == null) {
                Application.isPlaying = false;
            }
            else if (words.Length == 1 && words[0] == "shift") {
                Input.leftShiftHeld = !Input.leftShiftHeld;
            }
            else if (words.Length == 3 && words[0] == "scroll") {
                Input.mouseScrollDelta = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
            }
            else if (words.Length == 3 && words[0] == "drag") {
                Input.mouseMotion = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                Input.middleButtonHeld = true;
            }
            else if (words.Length >= 2 && GameObject.Find(words[0])?.components.FirstOrDefault(c => c.GetType().GetMethod(words[1]) != null) is Component target) {
                MethodInfo method = target.GetType().GetMethod(words[1]);
                method.Invoke(target, method.GetParameters().Select((p, i) => Convert.ChangeType(words[2 + i], p.ParameterType)).ToArray());
            }
            else if (words.Length > 0) {
                Console.Error.WriteLine("unknown: " + line);
            }
        }
        catch (Exception e) {
            // Invoke wraps the method's exception; the base exception gives the method's own
            // message, and the frame carries on.
            Console.Error.WriteLine($"{line}: {e.GetBaseException().Message}");
        }
    }
}
