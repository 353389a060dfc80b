// Test helper: one play session of the game as the start joins it (GameScene built through the
// engine stand-in's host calls), with its own PlayerPrefs file and the log captured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class TestGame : IDisposable
{
    public const float FrameTime = 1f / 60f;

    static List<KeyValuePair<FieldInfo, object>> _statics;

    public readonly string PrefsFile;
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _console = Console.Out;

    /// <summary>
    ///     Starts the game, as a fresh process would: the game's static fields back to their first
    ///     values (Unity reloads them on play), no objects, no cached assets. Prefs given as
    ///     key/value pairs are saved before the start.
    /// </summary>
    public TestGame(string prefsFile = null, params (string key, object value)[] prefs)
    {
        RestoreStatics();
        EngineHost.Reset();
        Resources.UnloadUnusedAssets();
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "pottery-test-" + Guid.NewGuid().ToString("N") + ".json");
        PlayerPrefs.FilePath = PrefsFile;
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, (string)value);
        }
        Console.SetOut(_log);
        EngineHost.SetScreenSize(1080, 1920);
        EngineHost.LoadScene(() => GameScene.Build());
        Frames(1);
    }

    /// <summary>
    ///     Ends this session and starts the game again on the same PlayerPrefs file.
    /// </summary>
    public TestGame Restart()
    {
        Console.SetOut(_console);
        return new TestGame(PrefsFile);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
    }

    static void RestoreStatics()
    {
        var fields = typeof(GameScene).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        if (_statics == null)
        {
            _statics = fields.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
        }
        foreach (var pair in _statics)
        {
            pair.Key.SetValue(null, pair.Value);
        }
    }

    public string Log => _log.ToString();

    public bool Logged(string text) => Log.Contains(text);

    public int Count(string text)
    {
        int count = 0;
        for (int i = Log.IndexOf(text); i >= 0; i = Log.IndexOf(text, i + text.Length))
        {
            count++;
        }
        return count;
    }

    public void ClearLog() => _log.GetStringBuilder().Clear();

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.RunFrame(FrameTime);
        }
    }

    public void Wait(float seconds) => Frames(Mathf.RoundToInt(seconds / FrameTime));

    public static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    public static string Text(string name) => Find(name).GetComponent<Text>().text;

    public void Click(string name)
    {
        Button button = Find(name).GetComponent<Button>();
        Assert.True(button.interactable, name + " is locked");
        button.onClick.Invoke();
    }

    public static State CurrentState => GameLogic.Instance.CurrentState;

    public static GameplayManager Gameplay => GameplayManager.Instance;

    /// <summary>
    ///     From the menu: play, and wait until the level is set up and running.
    /// </summary>
    public void Play()
    {
        Click("PlayButton");
        Frames(3);
        Assert.IsType<GameStateGameplay>(CurrentState);
    }

    /// <summary>
    ///     Radius of each clay ring (in ring order) and of each target ring.
    /// </summary>
    public static float[] ClayRadii() => Gameplay.ModifyingMeshController.MeshDeform.GetRingVertices().Select(Radius).ToArray();

    public static float[] TargetRadii() =>
        LevelDataManager.Instance.GetLevelDataForIndex(Gameplay.CurrentLevelIndex).TargetModelData.GetRingVertices().Select(Radius).ToArray();

    static float Radius(Vector3 v) => Mathf.Sqrt(v.x * v.x + v.z * v.z);

    /// <summary>
    ///     The screen pixel where a finger must touch for the carving cast to pass at world x, y.
    /// </summary>
    public static Vector2 ScreenPointForWorld(float x, float y)
    {
        Camera camera = Camera.main;
        float py = camera.WorldToScreenPoint(new Vector3(0f, y, 0f)).y;
        float low = 0f, high = Screen.width;
        for (int i = 0; i < 40; i++)
        {
            float mid = (low + high) * 0.5f;
            float worldX = camera.ScreenPointToRay(Gameplay.GetFingerVectorScreenSpace(new Vector2(mid, py))).origin.x;
            if (worldX < x) low = mid; else high = mid;
        }
        return new Vector2((low + high) * 0.5f, py);
    }

    /// <summary>
    ///     The screen point where a held finger carves the clay down to `inside` times the target
    ///     radius at world height y: the clay gives way up to the deform reach from the finger.
    /// </summary>
    public static Vector2 CarvePoint(float inside, float y)
    {
        MeshController controller = Gameplay.ModifyingMeshController;
        float reach = controller.DeformRadiusDetection * controller.MeshDeform.RadiusFactor;
        return ScreenPointForWorld(TargetRadiusAt(y) * inside + reach, y);
    }

    /// <summary>
    ///     Target radius at world height y, between the target rings.
    /// </summary>
    public static float TargetRadiusAt(float y)
    {
        float s = Gameplay.CurrentActiveScale;
        var rings = LevelDataManager.Instance.GetLevelDataForIndex(Gameplay.CurrentLevelIndex).TargetModelData.GetRingVertices()
            .Select(v => new Vector2(v.y * s, Radius(v))).OrderBy(v => v.x).ToArray();
        int i = 1;
        while (i < rings.Length - 1 && rings[i].x < y)
        {
            i++;
        }
        return Mathf.Lerp(rings[i - 1].y, rings[i].y, Mathf.InverseLerp(rings[i - 1].x, rings[i].x, y));
    }

    /// <summary>
    ///     Carves as a player does: holds a finger on the right side of the clay (the tutorial
    ///     ignores the left) where it carves just inside the target line and sweeps it up and down the pot, staying
    ///     a moment at each end to carve the edge rings, for at most `passes` sweeps or until the
    ///     level ends, then lifts it.
    /// </summary>
    public void Carve(int passes = 40, float inside = 0.96f)
    {
        float top = GameScene.PotHeight * Gameplay.CurrentActiveScale;
        int lives = Gameplay.CurrentLives;
        bool pressed = false;
        for (int pass = 0; pass < passes && CurrentState is GameStateGameplay; pass++)
        {
            for (int step = 0; step <= 80 && CurrentState is GameStateGameplay; step++)
            {
                float t = step / 80f;
                float y = Mathf.Clamp(top * (pass % 2 == 0 ? t : 1f - t), 0.01f, top - 0.01f);
                Vector2 point = CarvePoint(inside, y);
                if (!pressed || lives != Gameplay.CurrentLives)
                {
                    EngineHost.Release();
                    Frames(1);
                    EngineHost.Press(point);
                    pressed = true;
                    lives = Gameplay.CurrentLives;
                }
                EngineHost.Move(point);
                Frames(step == 0 || step == 80 ? 20 : 1);
            }
        }
        EngineHost.Release();
        Wait(1f);
    }
}
