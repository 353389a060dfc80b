// The host's part of the start: Unity would load the game scene and feed it the player's touches.
// This program builds the scene with GameScene, runs the engine stand-in's player loop, and turns
// commands read from standard input, one a line, into time, touches, clicks and editor actions.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each RunFrame call advances the engine by this step, and "wait" turns seconds into a whole
    /// number of such frames. For example, "wait 0.5" gives 0.5 / (1/60) = 30 frames.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// Every number in a command is parsed with this culture and every number printed is formatted
    /// with it. So "0.5" always means one half, whatever the machine's locale.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main()
    {
        // Both the default for new threads and the current thread are set, so game code that
        // formats or parses numbers uses dot decimals too.
        CultureInfo.DefaultThreadCurrentCulture = Invariant;
        CultureInfo.CurrentCulture = Invariant;
        // The POTTERY_PREFS environment variable chooses the PlayerPrefs file. Without it,
        // playerprefs.json in the working directory is used, made absolute.
        PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("POTTERY_PREFS") ?? Path.GetFullPath("playerprefs.json");
        // A portrait 1080 by 1920 screen: the pixel coordinates of "press" and "move", and the
        // pixels that Show prints, are in this space.
        EngineHost.SetScreenSize(1080, 1920);
        EngineHost.LoadScene(() => GameScene.Build());
        // One frame is stepped before any command is read, so the first command meets a scene that
        // has already run once.
        EngineHost.RunFrame(FrameTime);

        string line;
        // The loop ends when standard input ends, that is, when ReadLine returns null.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // A blank line, or a line starting with #, is a comment in the command script and is
            // skipped.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // A failing command does not stop the run. A missing word (index out of range), a
            // number that does not parse or a name that is not found is printed, and the next line
            // is read.
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("Command failed: " + e.Message);
            }
        }
    }

    /// <summary>
    /// The first word picks the command and the later words are its arguments. Each command reads
    /// its arguments straight from the words array.
    /// </summary>
    static void Execute(string line)
    {
        // RemoveEmptyEntries lets words be separated by several spaces. The trimmed line is never
        // empty here, so words[0] always exists.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // These are the words from the third on, joined by single spaces, for "menu", whose item
        // text may contain spaces. For example, "menu Clay Reset Mesh" gives the name Clay and the
        // item "Reset Mesh".
        string rest = words.Length > 2 ? string.Join(" ", words.Skip(2)) : "";
        switch (words[0])
        {
            case "wait":
                // The time is rounded to whole frames. "wait 0.1" runs 6 frames, while "wait
                // 0.001" rounds to 0 and, like a negative time, runs none.
                int frames = Mathf.RoundToInt(float.Parse(words[1], Invariant) / FrameTime);
                for (int i = 0; i < frames; i++)
                {
                    EngineHost.RunFrame(FrameTime);
                }
                break;
            case "press":
                // "press X Y" and "move X Y" take screen pixels. "release" takes no arguments.
                EngineHost.Press(ParsePoint(words));
                break;
            case "move":
                EngineHost.Move(ParsePoint(words));
                break;
            case "release":
                EngineHost.Release();
                break;
            case "click":
                // Only an object that is shown can be clicked (see Find). A hidden one throws, and
                // Main prints the error.
                Button button = Find(words[1]).GetComponent<Button>();
                // A locked button is reported and its onClick is not invoked.
                if (!button.interactable)
                {
                    Console.WriteLine(words[1] + " is not interactable");
                    return;
                }
                // The button is selected in the EventSystem first, so that the listeners of
                // onClick see it as the current selection, as after a real click.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button.gameObject);
                button.onClick.Invoke();
                break;
            case "slider":
                // "slider NAME VALUE" sets the slider's value directly, with the value parsed in
                // the invariant culture. An example is "slider VolumeSlider 0.3".
                Find(words[1]).GetComponent<Slider>().value = float.Parse(words[2], Invariant);
                break;
            case "key":
                // The key name is matched without regard to case, so "key escape" gives
                // KeyCode.Escape.
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "menu":
                RunContextMenu(words[1], rest);
                break;
            case "set":
                // Everything after the third word is the value, so "set IntInputField
                // InputField.text 1 2" sets the text "1 2".
                SetField(words[1], words[2], string.Join(" ", words.Skip(3)));
                break;
            case "show":
                Show();
                break;
            default:
                // An unknown command is only reported; the loop goes on.
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    static Vector2 ParsePoint(string[] words)
    {
        return new Vector2(float.Parse(words[1], Invariant), float.Parse(words[2], Invariant));
    }

    /// <summary>
    ///     A GameObject the player can reach: active, and not under a disabled Canvas.
    /// </summary>
    static GameObject Find(string name)
    {
        // FindObjectsOfType finds only active objects, and IsShown then drops those under a
        // disabled Canvas. If several shown objects share the name, the first one in the returned
        // array wins.
        GameObject go = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && IsShown(g));
        if (go == null)
        {
            throw new Exception("no visible GameObject named " + name);
        }
        return go;
    }

    /// <summary>
    /// Walks from the object up to its root. A disabled Canvas anywhere on that path, the object's
    /// own included, hides it. For example, NoAdsBuyButton stays hidden until clicking NoAdsButton
    /// enables the NoAdsScreen canvas.
    /// </summary>
    static bool IsShown(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return false;
            }
        }
        return go.activeInHierarchy;
    }

    /// <summary>
    ///     Every GameObject of the scene, inactive ones too, the active ones first, as the editor's
    ///     hierarchy holds them.
    /// </summary>
    static GameObject[] AllObjects()
    {
        var all = new System.Collections.Generic.List<GameObject>();
        // A pre-order walk: each parent is listed before its children, and children come in
        // sibling order, inactive ones included.
        void Add(Transform t)
        {
            all.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
            {
                Add(t.GetChild(i));
            }
        }
        // The walk starts from each parentless Transform that FindObjectsOfType returns.
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Add(root);
        }
        // OrderBy is stable. Active objects come first, and each group keeps the depth-first
        // order, so Targets prefers an active object over an inactive one of the same name.
        return all.OrderBy(g => !g.activeInHierarchy).ToArray();
    }

    /// <summary>
    ///     The components of the named GameObject (inactive too), or else the Resources asset at
    ///     that path, as the editor's inspector reaches them.
    /// </summary>
    static object[] Targets(string name)
    {
        GameObject go = AllObjects().FirstOrDefault(g => g.name == name);
        // With no such GameObject, the array holds just the result of Resources.Load, which may be
        // null. The callers skip null entries.
        return go != null ? go.GetComponents<Component>() : new object[] { Resources.Load(name) };
    }

    /// <summary>
    ///     Runs a [ContextMenu] item of a component on the named GameObject, or of the Resources
    ///     asset at that path, as the editor does.
    /// </summary>
    static void RunContextMenu(string name, string item)
    {
        // Skipping nulls lets a missing asset end at the "No context menu item" message instead of
        // throwing.
        foreach (object target in Targets(name).Where(t => t != null))
        {
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ContextMenu menu = method.GetCustomAttribute<ContextMenu>();
                // The attribute's menuItem text must match the rest of the command exactly, case
                // included.
                if (menu != null && menu.menuItem == item)
                {
                    method.Invoke(target, null);
                    // Only the first matching method, on the first target that has it, runs.
                    return;
                }
            }
        }
        Console.WriteLine("No context menu item \"" + item + "\" on " + name);
    }

    /// <summary>
    ///     Sets an inspector field (or a property such as InputField.text) of a component or a
    ///     Resources asset: "set NAME Component.Field VALUE".
    /// </summary>
    static void SetField(string name, string componentAndField, string value)
    {
        // parts[0] is the short type name of a component and parts[1] is a field or property name.
        // For example, "set ColorInputField InputField.text FF0000" splits into "InputField" and
        // "text". Any further dots are ignored.
        string[] parts = componentAndField.Split('.');
        // First throws when no target has a type of that name; Main reports it.
        object component = Targets(name).First(c => c != null && c.GetType().Name == parts[0]);
        if (component is InputField input)
        {
            // The input field is selected before its text changes, as if the player had focused it
            // before typing.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(input.gameObject);
        }
        // An instance field of any access is looked up first. A property is looked up only when no
        // field matches, and GetProperty with no flags finds only public ones.
        FieldInfo field = component.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        PropertyInfo property = field == null ? component.GetType().GetProperty(parts[1]) : null;
        // With neither a field nor a property, property is null, so this line throws and Main
        // reports it.
        Type type = field != null ? field.FieldType : property.PropertyType;
        // Enum values are matched by name without regard to case. Other values go through
        // Convert.ChangeType with the invariant culture, so "0.5" becomes the float 0.5 and "true"
        // becomes the bool true.
        object parsed = type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, Invariant);
        if (field != null)
        {
            field.SetValue(component, parsed);
        }
        else
        {
            property.SetValue(component, parsed);
        }
    }

    /// <summary>
    ///     Prints the screen: the game state, every UI element shown, the obstacles, the level's
    ///     normal and bonus objects, the colours of the background and the pots, and the clay and
    ///     target pot outlines as ring radii from the bottom up.
    /// </summary>
    static void Show()
    {
        State state = GameLogic.Instance.CurrentState;
        // When the state runs its own state machine, the name of the sub-state is appended, for
        // example "GameStateGameplay / GameplaySubStateWaitingForInput".
        string sub = state is StateAsStateMachine machine ? " / " + machine.MySubStateMachine.CurrentState.GetType().Name : "";
        Console.WriteLine("State: " + state.GetType().Name + sub);
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (!IsShown(t.gameObject))
            {
                continue;
            }
            string description = Describe(t.gameObject);
            // A shown object is printed only when Describe finds a UI component on it.
            if (description != null)
            {
                Console.WriteLine("  " + t.gameObject.name + ": " + description);
            }
        }
        // Only colliders on the obstacle layer that already hold a mesh are listed; a collider
        // with no sharedMesh is skipped.
        foreach (MeshCollider obstacle in UnityEngine.Object.FindObjectsOfType<MeshCollider>().Where(c => c.gameObject.layer == GameScene.ObstacleLayer && c.sharedMesh != null))
        {
            Vector3[] vertices = obstacle.sharedMesh.vertices;
            // The centre is the mean of the mesh vertices in world space. For the 0.3 box, whose
            // eight corners sit symmetrically about the origin, this is the box's world position.
            Vector3 centre = vertices.Aggregate(Vector3.zero, (sum, v) => sum + obstacle.transform.TransformPoint(v)) * (1f / vertices.Length);
            Vector3 pixel = Camera.main.WorldToScreenPoint(centre);
            // The horizontal distance from the pot's axis decides the side. Under 0.5 counts as
            // around the pot; otherwise negative z, towards the camera at z = -10, counts as in
            // front. A spike at z = -1.15 on the axis line is 1.15 away and so is in front.
            string side = Mathf.Sqrt(centre.x * centre.x + centre.z * centre.z) < 0.5f ? "around the pot" : centre.z < 0f ? "in front of the pot" : "behind the pot";
            // Unity's "(Clone)" suffix is removed, and the pixel position is rounded to whole
            // pixels.
            Console.WriteLine("Obstacle: " + obstacle.name.Replace("(Clone)", "") + " at pixel " + pixel.x.ToString("0", Invariant) + " " + pixel.y.ToString("0", Invariant) + ", " + side);
        }
        GameplayManager gameplay = GameplayManager.Instance;
        // Normal objects are listed before bonus ones. On or off is the object's own active flag,
        // not whether its parents are active.
        Console.WriteLine("Level objects: " + string.Join(", ", gameplay.NormalLevelObjects.Concat(gameplay.BonusLevelObjects).Select(g => g.name + (g.activeSelf ? " on" : " off"))));
        ColorRuntimeManager colors = ColorRuntimeManager.Instance;
        // Colours are printed as six-digit RGB hex, with alpha left out.
        Console.WriteLine("Colours: camera background #" + ColorUtility.ToHtmlStringRGB(Camera.main.backgroundColor) + "; clay " + Colour(colors.PotteryMaterial)
            + "; target " + Colour(colors.PotteryReferenceMaterial) + ", front " + Colour(colors.FrontPotReferenceMaterial)
            + "; target cylinder " + Colour(colors.BlinkingTargetCylinderMaterial) + "; wheel " + Colour(colors.PotteryWheelMaterial));
        // Outlines are printed only once the clay's MeshDeform has initialised.
        if (gameplay.ModifyingMeshController.MeshDeform.DidInit)
        {
            Console.WriteLine("Clay:   " + Outline(gameplay.ModifyingMeshController.MeshDeform.GetRingVertices()));
            // The target outline comes from the level data at the gameplay manager's current level
            // index.
            Console.WriteLine("Target: " + Outline(LevelDataManager.Instance.GetLevelDataForIndex(gameplay.CurrentLevelIndex).TargetModelData.GetRingVertices()));
        }
    }

    /// <summary>
    /// The first component found wins, in the order Text, TextMeshProUGUI, Slider, InputField,
    /// Button, Image. A button that also carries an Image is therefore described as a button. Null
    /// means the object is left out of the listing.
    /// </summary>
    static string Describe(GameObject go)
    {
        Text text = go.GetComponent<Text>();
        if (text != null)
        {
            return "\"" + text.text + "\"";
        }
        TMPro.TextMeshProUGUI tmp = go.GetComponent<TMPro.TextMeshProUGUI>();
        if (tmp != null)
        {
            // The font asset name is printed, or "none" when no font is set.
            return "\"" + tmp.text + "\" (font " + (tmp.font != null ? tmp.font.name : "none") + ")";
        }
        Slider slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            return "slider " + slider.value.ToString("0.00", Invariant);
        }
        InputField input = go.GetComponent<InputField>();
        if (input != null)
        {
            return "input \"" + input.text + "\"";
        }
        Button button = go.GetComponent<Button>();
        if (button != null)
        {
            return button.interactable ? "button" : "button (locked)";
        }
        Image image = go.GetComponent<Image>();
        if (image != null)
        {
            // The sprite name is appended only when a sprite is set.
            return "image #" + ColorUtility.ToHtmlStringRGB(image.color) + (image.sprite != null ? " " + image.sprite.name : "");
        }
        return null;
    }

    // A material's colour, and the bottom and top of the gradient texture the palette multiplies it by.
    static string Colour(Material material)
    {
        string colour = "#" + ColorUtility.ToHtmlStringRGB(material.color);
        // Without a Texture2D in _ColorMultiplyTexture, only the plain colour is printed.
        if (!(material.GetTexture("_ColorMultiplyTexture") is Texture2D multiply))
        {
            return colour;
        }
        Color[] pixels = multiply.GetPixels();
        // GetPixels lists rows from the bottom-left upward, so the first pixel lies on the bottom
        // row and the last on the top row.
        return colour + " times #" + ColorUtility.ToHtmlStringRGB(pixels[0]) + " (bottom) to #" + ColorUtility.ToHtmlStringRGB(pixels[pixels.Length - 1]) + " (top)";
    }

    /// <summary>
    /// Turns each vertex into its horizontal distance from the y axis, lowest vertex first. For
    /// example, (0.6, 1, -0.8) gives 1.00. On the placeholder pot every radius is 1.00.
    /// </summary>
    static string Outline(Vector3[] ringVertices)
    {
        StringBuilder sb = new StringBuilder();
        // OrderBy is stable, so vertices at the same height keep their input order.
        foreach (Vector3 v in ringVertices.OrderBy(v => v.y))
        {
            sb.Append(Mathf.Sqrt(v.x * v.x + v.z * v.z).ToString("0.00", Invariant)).Append(' ');
        }
        // The space after the last radius is trimmed.
        return sb.ToString().TrimEnd();
    }
}
