// The short example that does Unity's part for the game: it sets the paths and the host map, finds the game server
// stand-in running on REVOLVE_SERVER_PORT (or starts it in the background), builds each scene the game loads
// (Scenes.cs), steps frames at the device's pace, prints the scene, window and dialog changes beside the game's log,
// and takes the player's input from stdin:
//   tap <object path>          a tap on the object (e.g. MainTransition/TitleTopWindow/TapArea)
//   press / release <path>     a finger put on the object and lifted from it (a long tap: press, wait, release); on a 3D
//                              object of the battle field the camera's ray hits it (taps on cards and slots)
//   type <object path> <text>  text typed into the input field at the path
//   wait <frames>              lets frames pass before the next command
//   until <path> <frames>      lets frames pass until the object at the path is active, at most the frames (the other
//                              player's move in an online battle comes when it comes)
//   tree                       prints the objects on screen
//   scene <name>               loads a scene by name, as the debug scenes do
//   option <name> <value>      sets a debug option (SROptions), e.g. option PlayerAI true
//   quit
// The run ends at quit, or when the input ends and the last wait is over.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

static class Program
{
    static string lastScene = "", lastWindows = "", lastDialogs = "", lastTurn = "";
    static string until;

    static int Main(string[] args)
    {
        // Server mode: the game server stand-in that StartServer runs in the background.
        if (args.Length > 0 && args[0] == "--server") { GameServer.Server.Main(new string[0]); return 0; }

        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("REVOLVE_SERVER_PORT"), out port)) port = 5080;
        // The node server (socket.io) of Config's node address: the socket.io server stand-in, on REVOLVE_NODE_PORT.
        var nodePort = Environment.GetEnvironmentVariable("REVOLVE_NODE_PORT") ?? "3000";
        if (Environment.GetEnvironmentVariable("REVOLVE_HOST_MAP") == null)
            Environment.SetEnvironmentVariable("REVOLVE_HOST_MAP", "init.example=http://127.0.0.1:" + port + ",dev-node.example=http://127.0.0.1:" + nodePort);
        if (Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH") == null)
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", FindUp("src/StreamingAssets"));

        if (Listening(port)) Console.WriteLine("[host] game server stand-in found on port " + port);
        else StartServer(port);
        Console.WriteLine("[host] persistent data: " + Application.persistentDataPath);

        Engine.BuildScenes = Enum.GetNames(typeof(Revolve.Utility.SceneNameEnum));
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadScene(Engine.BuildScenes[0]);

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        long frames = 0;
        int waiting = 0;
        while (true)
        {
            string command;
            if (waiting == 0 && commands.TryTake(out command))
            {
                if (!Run(command.Trim(), ref waiting)) break;
                continue;
            }
            if (waiting == 0 && commands.IsCompleted) break;

            Engine.Step();
            frames++;
            if (waiting > 0) waiting--;
            var awaited = until == null ? null : Engine.Find(until);
            if (until != null && (waiting == 0 || awaited != null && awaited.activeInHierarchy)) { waiting = 0; until = null; }
            Report();
            // Frames keep the device's pace, so replies from the server come after as many frames as on a phone.
            var ahead = TimeSpan.FromSeconds(frames * Engine.FrameTime) - clock.Elapsed;
            if (ahead > TimeSpan.Zero) Thread.Sleep(ahead);
        }

        Engine.Quit();
        return 0;
    }

    static bool Run(string command, ref int waiting)
    {
        if (command.Length == 0 || command.StartsWith("#")) return true;
        Console.WriteLine("> " + command);
        var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "tap": if (parts.Length > 1) Engine.Tap(command.Substring(4).Trim()); break;
            case "press": if (parts.Length > 1) Engine.Press(command.Substring(6).Trim()); break;
            case "release": if (parts.Length > 1) Engine.Release(command.Substring(8).Trim()); break;
            case "type": if (parts.Length > 2) Engine.Type(parts[1], parts[2]); else if (parts.Length > 1) Engine.Type(parts[1], ""); break;
            case "wait": int.TryParse(parts.Length > 1 ? parts[1] : "1", out waiting); break;
            case "until": if (parts.Length > 2 && int.TryParse(parts[2], out waiting)) until = parts[1]; break;
            case "tree": Console.Write(Engine.Hierarchy()); break;
            // A scene loaded by name, as the debug scenes load one (e.g. Battle without out-game data: the test battle).
            case "scene": if (parts.Length > 1) UnityEngine.SceneManagement.SceneManager.LoadScene(parts[1]); break;
            // A debug option set as the debugger's options panel sets it (e.g. PlayerAI true: the battle plays the player's side).
            case "option":
                var option = parts.Length > 2 ? typeof(SROptions).GetProperty(parts[1]) : null;
                if (option != null) option.SetValue(SROptions.Current, Convert.ChangeType(parts[2], option.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "quit": return false;
            default: Console.WriteLine("[host] commands: tap <path>, press <path>, release <path>, type <path> <text>, wait <frames>, until <path> <frames>, tree, scene <name>, option <name> <value>, quit"); break;
        }
        Report();
        return true;
    }

    // Prints what changed on screen: the scene, each transition system's open window, the open dialogs with their text.
    static void Report()
    {
        var scene = SceneManager.GetActiveScene().name;
        if (scene != lastScene) { lastScene = scene; OnSceneLoaded(scene); }

        var windows = string.Join(", ", UnityEngine.Object.FindObjectsOfType<TransitionSystem>()
            .Where(t => t.getCurrentWindow() != null).Select(t => t.name + "/" + t.getCurrentWindow().name));
        if (windows != lastWindows) { lastWindows = windows; if (windows.Length > 0) Console.WriteLine("[window] " + windows); }

        // In a battle: each turn with its player and both lives, and the result.
        var manager = scene == "Battle" ? Core.Utility.Singleton<Core.Data.Manager>.Instance : null;
        var turn = manager == null || manager.GetValue("Game/TurnCount") == null || manager.GetValue("PlayerTwo/Life") == null ? "" : string.Format("turn {0}: {1} (life {2} / {3}){4}",
            manager.GetValue("Game/TurnCount").ValueToString(), manager.GetValue("Game/TurnPlayer").ValueToString(),
            manager.GetValue("PlayerOne/Life").ValueToString(), manager.GetValue("PlayerTwo/Life").ValueToString(),
            GameEngine.Instance == null || GameEngine.Instance.GameResult == GameEngine.GameResultEnum.None ? "" : ", " + GameEngine.Instance.GameResult);
        if (turn != lastTurn) { lastTurn = turn; if (turn.Length > 0) Console.WriteLine("[battle] " + turn); }

        var dialogs = string.Join(", ", new[] { TransitionSystem.GetDialogObject(false), TransitionSystem.GetDialogObject(true) }
            .Where(d => d != null).Select(d => PathOf(d.transform) + Message(d)));
        if (dialogs != lastDialogs) { lastDialogs = dialogs; if (dialogs.Length > 0) Console.WriteLine("[dialog] " + dialogs); }
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    static string Message(GameObject dialog)
    {
        var message = dialog.transform.Find("Message");
        var text = message == null ? null : message.GetComponent<UnityEngine.UI.Text>();
        return text == null || text.text.Length == 0 ? "" : " \"" + text.text.Replace("\n", " ") + "\"";
    }

    static void OnSceneLoaded(string scene)
    {
        Console.WriteLine("[scene] " + scene);
        if (scene != "Mypage") return;
        var data = OutGameDataContainer.Instance;
        if (data != null && data.UserModel != null)
            Console.WriteLine("[user] " + data.UserModel.ModelData.Name + ", player id " + data.UserModel.ModelData.PlayerId
                + ", cards " + data.UserCardList.Count + " kinds / " + data.UserCardList.Sum(c => c.ModelData.Num));
    }

    // The game's StreamingAssets folder (src/StreamingAssets), found upwards from the current or program folder.
    static string FindUp(string path)
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, path))) return Path.Combine(dir.FullName, path);
        return null;
    }

    // Starts the game server stand-in as a process of its own, in the background: like a real server it outlives this
    // run and keeps its accounts, so a later run logs in with the stored account.
    static void StartServer(int port)
    {
        var log = Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "server.log");
        var start = new ProcessStartInfo("/bin/sh") { RedirectStandardOutput = true };
        foreach (var a in new[] { "-c", "dotnet \"$0\" --server </dev/null >\"$1\" 2>&1 & echo $!", typeof(Program).Assembly.Location, log })
            start.ArgumentList.Add(a);
        var shell = Process.Start(start);
        var pid = shell.StandardOutput.ReadLine();
        shell.WaitForExit();
        for (int i = 0; i < 200 && !Listening(port); i++) Thread.Sleep(100);
        Console.WriteLine("[host] game server stand-in started in the background on port " + port + " (pid " + pid + ", log " + log + ")");
    }

    static bool Listening(int port)
    {
        try { using (var client = new TcpClient()) { client.Connect("127.0.0.1", port); return true; } }
        catch (SocketException) { return false; }
    }
}
