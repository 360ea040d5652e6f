// The console player: plays the engine's part for the app. It builds in code the objects that the engine
// would load from the scenes, starts the first scene, then reads the viewer's actions from standard input,
// one a line, each line letting one frame pass; the end of input quits the app. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Core;
using GameControllers;
using GameControllers.Camera;
using GameControllers.HallScene;
using GameControllers.HallScene.Posters;
using GameControllers.HallScene.View;
using GameControllers.Scenes;
using SystemEnum;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// Holds no fields of its own: every action works on the objects that the builders below register
/// with EngineHost.
/// </summary>
public static class Player
{
    /// <summary>
    /// The kept objects' scene, not one of SystemEnum.Scenes: the MainSystemBase built there picks
    /// login or hall itself.
    /// </summary>
    private const string FIRST_SCENE = "MainScene";

    public static void Main(string[] args)
    {
        EngineHost.Reset();
        EngineHost.AddScene(FIRST_SCENE, BuildKeptObjects);
        // The login builder is chosen once, from the --vr argument, so every load of LoginScene in
        // this run builds the same variant.
        EngineHost.AddScene(nameof(Scenes.LoginScene), args.Contains("--vr") ? BuildVrLoginScene : BuildLoginScene);
        EngineHost.AddScene(nameof(Scenes.HallScene), BuildHallScene);
        EngineHost.StartScene(FIRST_SCENE);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // Stays 1 when the action is refused, so a refused line still lets one frame pass.
            int frames = 1;
            try
            {
                // At most three words, so a typed text keeps its spaces: "type Form/Field a b"
                // gives the text "a b".
                frames = Act(line.Split(' ', 3));
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is reported and the loop goes on; a line missing
                // its path, or with a number that does not parse, throws another type, which is
                // not caught here.
                Console.WriteLine("Can't: " + e.Message);
            }

            for (int i = 0; i < frames; i++)
            {
                EngineHost.Frame();
            }
        }

        EngineHost.Quit();
    }

    /// <summary>
    /// Does what the line says; returns how many frames pass.
    /// </summary>
    private static int Act(string[] words)
    {
        // An empty line gives the single word "" and so the unknown-action refusal.
        switch (words[0])
        {
            case "type":
                // Without a third word the field is cleared.
                Find<InputField>(words[1]).text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "click":
                Click(words[1]);
                break;
            case "toggle":
                var toggle = Find<Toggle>(words[1]);
                toggle.isOn = !toggle.isOn;
                break;
            case "gaze":
                var module = UnityEngine.Object.FindObjectOfType<GazeInputModule>();
                if (module == null || !module.enabled)
                {
                    throw new InvalidOperationException("gaze is off");
                }

                // Without a path the target is cleared, so on its next Update the module sends
                // pointer exit to what the gaze rested on. Find<Transform> accepts any object
                // found at the path.
                module.Target = words.Length > 1 ? Find<Transform>(words[1]).gameObject : null;
                break;
            case "press":
            case "release":
                // The trigger keeps this state across frames until the opposite line.
                EngineHost.TriggerHeld = words[0] == "press";
                break;
            case "wait":
                // Seconds become whole frames, rounded to the nearest and at least one, so a wait
                // shorter than half a frame still passes one frame; the invariant culture makes
                // "0.5" parse whatever the machine's locale.
                return Math.Max(1, (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / EngineHost.FRAME_TIME));
            case "show":
                Console.WriteLine("VR mode " + (XRSettings.enabled ? "on" : "off"));
                // Inactive roots are skipped, and Show skips inactive children, so nothing under
                // an inactive object is listed.
                foreach (var root in EngineHost.Roots.Where(r => r.activeSelf))
                {
                    Show(root.transform, root.name);
                }
                break;
            default:
                throw new InvalidOperationException("unknown action " + words[0]);
        }

        return 1;
    }

    private static T Find<T>(string path) where T : Component
    {
        var found = GameObject.Find(path);
        // A missing object and an object without a T give the same refusal.
        var component = found == null ? null : found.GetComponent<T>();
        if (component == null)
        {
            throw new InvalidOperationException("no active " + typeof(T).Name + " at " + path);
        }

        return component;
    }

    /// <summary>
    /// Only a button that can be tapped reacts: interactable, and no CanvasGroup above it closed.
    /// </summary>
    private static void Click(string path)
    {
        var button = Find<Button>(path);
        // Walks from the button's own object up to its root: a closed CanvasGroup on any of them,
        // the button's own included, refuses the tap, as does a button that is not interactable. A
        // group with interactable set but blocksRaycasts cleared counts as closed.
        for (var t = button.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (!button.interactable || group != null && !(group.interactable && group.blocksRaycasts))
            {
                throw new InvalidOperationException(path + " can't be tapped");
            }
        }

        // Calls the listeners directly; no pointer event or transition runs.
        button.onClick.Invoke();
    }

    private static void Show(Transform transform, string path)
    {
        var components = transform.gameObject.GetComponents<Component>();
        // Every component but the Transform is named, a disabled Behaviour with "(off)" after it.
        var names = components.Where(c => !(c is Transform)).Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : ""));
        // The state suffixes run over every component, the Transform included, which is how a
        // moved object's position appears.
        Console.WriteLine(path + " [" + string.Join(", ", names) + "]" + string.Concat(components.Select(State)));
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                // The path grows by one name a level, the same form that Find and GameObject.Find
                // take.
                Show(child, path + "/" + child.name);
            }
        }
    }

    private static string State(Component component)
    {
        // The first matching case wins, and a component with no case adds nothing.
        switch (component)
        {
            case Text text:
                return " text=\"" + text.text + "\"";
            case InputField field:
                return " input=\"" + field.text + "\"";
            case Toggle toggle:
                return " isOn=" + toggle.isOn;
            case CanvasGroup group:
                return " alpha=" + Number(group.alpha) + " interactable=" + group.interactable;
            case Canvas canvas:
                return " renderMode=" + canvas.renderMode;
            case Animator animator:
                return string.Concat(animator._bools.Select(b => " " + b.Key + "=" + b.Value));
            case Renderer renderer:
                var material = renderer.sharedMaterial;
                return " texture=" + (material.mainTexture == null ? "none" : material.mainTexture.name)
                    + string.Concat(material._floats.Select(f => " " + f.Key + "=" + Number(f.Value)));
            // A Transform at the origin prints nothing, so only moved objects show a position.
            case Transform transform when !transform.position.Equals(Vector3.zero):
                return " position=" + transform.position;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// At most two decimals, trailing zeros dropped, with a '.' separator: 1 gives "1", 0.5 gives
    /// "0.5", 0.333 gives "0.33".
    /// </summary>
    private static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    #region [Scenes]

    /// <summary>
    /// The first scene: what is kept across scenes.
    /// </summary>
    private static void BuildKeptObjects()
    {
        Add<MainSystemBase>(Make("MainSystem"));
        var fade = Add<ControllerFadeEffect>(Make("FadeEffect")).gameObject;
        fade.GetComponent<MeshRenderer>().sharedMaterial = new Material("Fade");
        // Child reuses a "_logo" that Wire already made for a field of that name instead of adding
        // a second one.
        var logo = Child(fade, "_logo");
        logo.AddComponent<MeshRenderer>().sharedMaterial = new Material("Logo") { mainTexture = Placeholder("logo") };
        logo.SetActive(false);
        var loading = Make("LoadingProcess");
        for (int i = 1; i <= 8; i++)
        {
            // Eight animated children, named 1 to 8, are in place before the loading controller is
            // added and wired.
            Make(i.ToString(), loading, typeof(Animator));
        }
        Add<ControllerLoadingProcess>(loading);
        Add<ControllerCamera>(Make("Camera", null, typeof(UnityEngine.Camera)));
        var gaze = Add<ControllerGaze>(Make("Gaze"));
        // Wire fills only non-public serialized fields, so the reticle's public _loadingImage is
        // set here, on a child of the reticle object that Wire made for ControllerGaze's _reticle.
        gaze.GetNortezaReticle._loadingImage = Child(gaze.GetNortezaReticle.gameObject, "_loadingImage").AddComponent<Image>();
        Add<ControllerVRSwitch>(Make("VRSwitch"));
        Add<ControllerMenu>(Make("Menu"));
    }

    private static void BuildLoginScene() => Add<ControllerLoginScene>(Make("LoginScene"));

    private static void BuildVrLoginScene()
    {
        // The canvas is set before Wire runs, so Wire finds loginCanvas filled and leaves it;
        // CanvasChild gives it a RectTransform, a Canvas and a CanvasGroup.
        var scene = Add<ControllerVrLoginScene>(Make("LoginScene"), s => Set(s, "loginCanvas", CanvasChild(s.gameObject, "_login").GetComponent<Canvas>()));
        var eventSystem = Child(scene.gameObject, "vrLoginSceneEventSystem");
        eventSystem.AddComponent<GazeInputModule>();
        // The event system, with its gaze module, starts inactive.
        eventSystem.SetActive(false);
    }

    private static void BuildHallScene()
    {
        var scene = Make("HallScene");
        Add<ControllerHallScene>(scene);
        var hall = Make("Hall", scene);
        var posters = Make("Posters", hall);
        for (int i = 1; i <= 28; i++)
        {
            // Surface gives each poster its own material, without a texture.
            Add<ViewPoster>(Surface(i.ToString(), posters, null));
        }
        Add<ControllerPosters>(posters);
        Add<ControllerTv>(Surface("Tv", hall, Placeholder("tv")));
        // Wire fills only GameObject, Texture and Component fields, so the _tvs list has to be
        // given here; its two screens are children of the hall, not of Ads.
        Add<ControllerAds>(Make("Ads", hall), ads => Set(ads, "_tvs", new List<GameObject> { Surface("Screen1", hall, null), Surface("Screen2", hall, null) }));
        var room = Make("Room", hall);
        foreach (var material in Resources.LoadAll<Material>("BirghtnessMaterials"))
        {
            // One renderer per material found under that resources folder, named after the
            // material.
            Make(material.name, room, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = material;
        }
        var brightness = Add<ControllerBirghtness>(Make("Brightness", scene));
        // Two gaze buttons in the hall switch the brightness controller down and up.
        Add<ViewTrigerButton>(Make("LightsDown", hall)).AddListener(brightness.SetBrightnessLow);
        Add<ViewTrigerButton>(Make("LightsUp", hall)).AddListener(brightness.SetBrightnessHight);
        var sphere = Surface("Sphere", scene, null);
        // The sphere sits 100 units below the hall.
        sphere.transform.position = new Vector3(0, -100, 0);
        // _hall is set before wiring, so Wire leaves that field alone and it holds the real hall.
        Add<ControllerSphericalVideo>(sphere, s => Set(s, "_hall", hall));
        Add<ControllerVideoPlayer>(Make("VideoPlayer", scene, typeof(UniversalMediaPlayer)));
        Add<ControllerReflectionProbe>(Make("ReflectionProbe", scene, typeof(ReflectionProbe)));
        Add<MovementController>(Make("Movement", scene));
    }

    #endregion

    #region [Building]

    private static GameObject Make(string name, GameObject parent = null, params Type[] components)
    {
        var gameObject = new GameObject(name, components);
        // A null parent leaves the object at the root.
        gameObject.transform.parent = parent == null ? null : parent.transform;
        return gameObject;
    }

    /// <summary>
    /// The parent's child of that name, made with those components if there is none yet.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        // Looks the child up by its full path from the root, so a name reused under another parent
        // is not mistaken for it.
        var child = GameObject.Find(Path(parent.transform) + "/" + name);
        return child == null ? Make(name, parent, components) : child;
    }

    /// <summary>
    /// Posters under Hall under HallScene gives "HallScene/Hall/Posters".
    /// </summary>
    private static string Path(Transform transform) => transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;

    /// <summary>
    /// The three canvas components are added only when the child is new; an existing child is
    /// returned as it is.
    /// </summary>
    private static GameObject CanvasChild(GameObject parent, string name) => Child(parent, name, typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));

    /// <summary>
    /// A screen: a renderer with a material of its own.
    /// </summary>
    private static GameObject Surface(string name, GameObject parent, Texture texture)
    {
        var screen = Make(name, parent, typeof(MeshRenderer));
        screen.GetComponent<MeshRenderer>().sharedMaterial = new Material(name) { mainTexture = texture };
        return screen;
    }

    /// <summary>
    /// Named so that show prints which texture a material holds.
    /// </summary>
    private static Texture2D Placeholder(string name) => new Texture2D(1, 1) { name = name };

    /// <summary>
    /// Adds the component and fills what the scene file would: each serialized reference left empty
    /// gets a child named after its field, holding that component, and each texture a placeholder.
    /// </summary>
    private static T Add<T>(GameObject gameObject, Action<T> before = null) where T : Component
    {
        var component = gameObject.AddComponent<T>();
        // before runs ahead of Wire, so whatever it sets is no longer null and Wire skips it.
        before?.Invoke(component);
        Wire(component);
        return component;
    }

    private static void Wire(Component component)
    {
        // A canvas's error text is shown and hidden through its own object.
        if (component is ControllerCanvasWithError)
        {
            // Set ahead of the field loop, so the loop finds _errorGameObject filled and leaves
            // it.
            Set(component, "_errorGameObject", Child(component.gameObject, "_error"));
        }

        // Walks from the concrete type up to, not including, MonoBehaviour; DeclaredOnly lists
        // each private field once, at the type that declares it. The component must descend from
        // MonoBehaviour for the walk to end there.
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only serialized fields that are still null get filled, which keeps the values
                // set by before or by Set.
                if (!field.IsDefined(typeof(SerializeField)) || field.GetValue(component) != null)
                {
                    continue;
                }

                if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(component, Child(component.gameObject, field.Name));
                }
                else if (typeof(Texture).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(component, Placeholder(field.Name));
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    // A field whose type is a canvas-group controller gets a child carrying the
                    // canvas components.
                    var child = typeof(ControllerCanvasGroupBase).IsAssignableFrom(field.FieldType)
                        ? CanvasChild(component.gameObject, field.Name)
                        : Child(component.gameObject, field.Name);
                    // A component already on the child is reused; a new one is wired in turn, so
                    // for ControllerGaze's _reticle the child "_reticle" gets a NortezaReticle,
                    // whose own fields are then filled the same way.
                    var value = child.GetComponent(field.FieldType);
                    if (value == null)
                    {
                        value = child.AddComponent(field.FieldType);
                        Wire(value);
                    }

                    field.SetValue(component, value);
                }
            }
        }
    }

    private static void Set(object target, string name, object value)
    {
        FieldInfo field = null;
        // Searches the type first, then its bases; the name must be a non-public instance field of
        // one of them.
        for (var type = target.GetType(); field == null; type = type.BaseType)
        {
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        }

        field.SetValue(target, value);
    }

    #endregion
}
