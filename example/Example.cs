// The engine's part that Unity's editor and player would do: the scenes, the frames and the input,
// from lines typed on standard input. See README.md for the lines.
using System;
using System.Linq;
using ByteDance.Union;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Example
{
    /// <summary>
    /// Each string is a row and each character a cell, as Level reads them: a space stays empty,
    /// '#' gets a tile and a wall, '.' only a tile, a lowercase letter a tile and a block, and an
    /// uppercase letter a tile, a block and the group that blocks of its letter join. maps[i]
    /// becomes build index i + 1.
    /// </summary>
    static readonly string[][] maps =
    {
        new[] { "#####", "#aA.", "#####" },
        new[] { "#####", "#aA.", "#bB.", "#####" },
        new[] { "#####", "#aA.#", "#####" },
    };

    static void Main()
    {
        string server = Environment.GetEnvironmentVariable("AD_SERVER") ?? "http://127.0.0.1:8080";
        AdManager.bgurl = server + new Uri(AdManager.bgurl).PathAndQuery;
        AdManager.timeurl = server + new Uri(AdManager.timeurl).PathAndQuery;
        Start();
        string line;
        while ((line = Console.ReadLine()) != null) Line(line);
    }

    /// <summary>Opens the loader scene and runs two frames: the loader opens the saved level, which starts.</summary>
    public static void Start()
    {
        Engine.Reset();
        Engine.scenes[0] = () =>
        {
            new GameObject("AdManager").AddComponent<AdManager>();
            new GameObject("levelloder").AddComponent<levelloder>();
        };
        for (int i = 1; i <= maps.Length; i++)
        {
            // The map is copied into a local because the lambda runs later. Capturing the loop
            // variable i would read its final value, 4 with three maps, and maps[3] is out of
            // range.
            string[] map = maps[i - 1];
            Engine.scenes[i] = () => Level(map);
        }
        int loads = Engine.loads;
        Engine.Open(0);
        // Frame 1 sends Start to the loader and the ad manager, and a scene they ask for opens at
        // the end of that frame. Frame 2 then sends Start to that scene's objects.
        Engine.Frame();
        Engine.Frame();
        Show(loads);
    }

    /// <summary>One typed line: a frame or more, and one more when a level opened, so that it starts.</summary>
    public static void Line(string line)
    {
        // A blank line gives no words, so FirstOrDefault yields null and the default case prints
        // the help without running a frame.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1, loads = Engine.loads;
        switch (word.FirstOrDefault())
        {
            case "press":
                // These are absolute screen pixels, which Camera maps at 50 per world unit from
                // the centre (400, 300). So press 400 300 aims straight under the camera.
                Engine.mouseDown = true;
                Engine.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0);
                break;
            case "move":
                // The deltas last one frame, since Engine.Frame zeroes them at its end. The button
                // stays held until release.
                Engine.mouseDown = true;
                Engine.mouseX = float.Parse(word[1]);
                Engine.mouseY = float.Parse(word[2]);
                break;
            case "release":
                Engine.mouseDown = false;
                break;
            case "key":
                Engine.key = Enum.Parse<KeyCode>(word[1]);
                break;
            case "wait":
                frames = int.Parse(word[1]);
                break;
            case "call":
                string[] name = word[1].Split('.');
                // This takes the first active MonoBehaviour whose class name matches exactly.
                // GetMethod with no binding flags finds only public methods, and Invoke passes no
                // arguments. A frame still runs afterwards.
                var target = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == name[0]);
                object result = target.GetType().GetMethod(name[1]).Invoke(target, null);
                if (result != null) Console.WriteLine(result);
                break;
            case "ad" when word[1] == "close":
                NativeAdManager.Instance().Close();
                break;
            case "ad" when word[1] == "dislike":
                NativeAdManager.Instance().Dislike();
                break;
            default:
                Console.WriteLine("lines: press X Y, move DX DY, release, key K, wait N, call TYPE.METHOD, ad close, ad dislike");
                return;
        }
        for (int i = 0; i < frames; i++) Engine.Frame();
        // A scene opened at the end of a frame has had no Start yet, so one more frame starts it
        // before Show reports.
        if (loads != Engine.loads) Engine.Frame();
        Show(loads);
    }

    /// <summary>One line of what the screen shows; when a level opened, where each group is.</summary>
    static void Show(int loads)
    {
        var groups = Object.FindObjectsOfType<movement>();
        var c = Object.FindObjectsOfType<counter>().FirstOrDefault();
        var panels = c == null ? new GameObject[0] : new[] { c.lvlcom, c.lvlfai, c.pop }.Where(p => p.activeSelf);
        Console.WriteLine("scene=" + SceneManager.GetActiveScene().buildIndex
            + " caption=" + string.Concat(Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text))
            + " groups=" + string.Join(",", groups.Select(g => g.name + ":" + g.count.text))
            + " panels=" + string.Join(",", panels.Select(p => p.name)));
        if (loads == Engine.loads) return;
        foreach (var g in groups)
        {
            // In the first map the camera sits at (2, 10, -1) and group A at (2, 0, -1), so A
            // prints at 400,300, a point that can be typed back as a press.
            var at = Camera.main.WorldToScreenPoint(g.transform.position);
            Console.WriteLine(g.name + " at " + at.x + "," + at.y);
        }
    }

    /// <summary>A level: cell size 1, columns along +x, rows along -z.</summary>
    static void Level(string[] map)
    {
        var score = new GameObject("counter").AddComponent<counter>();
        score.howmany = map.Sum(row => row.Count(char.IsUpper));
        score.lvlcom = new GameObject("lvlcom");
        score.lvlfai = new GameObject("lvlfai");
        score.pop = new GameObject("pop");
        var camera = new GameObject("Main Camera");
        // This centres the camera over the grid: x is the middle of columns 0 to longest row - 1,
        // and z is the middle of rows 0 to -(rows - 1). The second map, 5 wide and 4 high, gives
        // (2, 10, -1.5).
        camera.transform.position = new Vector3((map.Max(row => row.Length) - 1) / 2f, 10, (1 - map.Length) / 2f);
        camera.AddComponent<Camera>();
        camera.AddComponent<ray>();
        camera.AddComponent<takeScreenShot>();
        var sound = new GameObject("SoundManager");
        sound.AddComponent<SoundManager>();
        sound.AddComponent<AudioSource>();
        var level = new GameObject("level");
        level.AddComponent<TextMeshProUGUI>();
        level.AddComponent<levelnumber>();
        var buttons = new GameObject("ui");
        buttons.AddComponent<ui>();
        var ads = buttons.AddComponent<unityads>();
        ads.adids = "1234567";
        ads.test = true;
        // The floor box sits 13 below the camera, at y = -3 with its top at -2.5, under the tiles,
        // whose tops are at -0.5. Physics.Step drops a body onto the highest collider beneath it,
        // so the floor box catches a block that has no tile below.
        Box("floor", camera.transform.position + new Vector3(0, -13, 0), "floor").GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        // Groups get a pass of their own so that the next pass can Find each one. In "#aA." block
        // a comes before A, so a single pass would find no parent for it.
        for (int r = 0; r < map.Length; r++)
        {
            for (int x = 0; x < map[r].Length; x++)
            {
                if (!char.IsUpper(map[r][x])) continue;
                var group = new GameObject(map[r][x].ToString());
                group.transform.position = new Vector3(x, 0, -r);
                var move = group.AddComponent<movement>();
                move.checkdis = 0.6f;
                move.count = new GameObject(group.name + " count").AddComponent<Text>();
            }
        }
        for (int r = 0; r < map.Length; r++)
        {
            for (int x = 0; x < map[r].Length; x++)
            {
                char cell = map[r][x];
                var at = new Vector3(x, 0, -r);
                if (cell == ' ') continue;
                Box("tile", at + Vector3.down, "Untagged");
                if (cell == '#') Box("wall", at, "wall");
                if (!char.IsLetter(cell)) continue;
                var block = Box(char.ToLower(cell).ToString(), at, "boxes");
                // Physics.Step checks this body each fixed step. At y = 0 over a tile top of -0.5
                // it is exactly half its height up, within the 0.001 margin, so it does not move.
                block.AddComponent<Rigidbody>();
                block.AddComponent<unchild>();
                block.transform.parent = GameObject.Find(char.ToUpper(cell).ToString()).transform;
            }
        }
    }

    static GameObject Box(string name, Vector3 at, string tag)
    {
        var box = new GameObject(name) { tag = tag };
        box.transform.position = at;
        box.AddComponent<BoxCollider>();
        return box;
    }
}
