// Stand-in for Utage (a novel/scenario engine), written from the game's calls: the engine object and its page,
// backlog and message window parts with the events the game listens to, the send-message command, the pulse effect
// data, the asset file types the game's bundle loader plugs into, the string grid rows of the scenario sheets and the
// helpers the game calls. The helpers do their plain work (cell parsing, child prefabs, sprites, sort order).
// The engine plays one label of a plain scenario file, `<label>.txt` among the downloaded ADV files in
// persistentDataPath: one row a line, tab-separated `Command<TAB>Arg1<TAB>Arg2<TAB>Text` as a scenario sheet holds
// them (`#` starts a comment). An empty command is a text page (Arg1 the speaker, Text the text); `SendMessage` sends
// Arg1 (the name) and Arg2 to the send-message target (OnDoCommand, then OnWait each frame while it waits); `Pulse`
// plays a pulse on the object named Arg1 for Arg2 seconds. The label ends at the file's end. A tap on the engine's
// object ends the page shown; the page's speaker and text are in the engine's name and message texts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Utage
{
    /// <summary>The scenario engine: its current page, backlog and message windows; plays a label's rows.</summary>
    public class AdvEngine : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        AdvPage page;
        readonly AdvBacklogManager backlogManager = new AdvBacklogManager();
        readonly AdvMessageWindowManager messageWindowManager = new AdvMessageWindowManager();

        /// <summary>The object the SendMessage command calls (OnDoCommand, OnWait).</summary>
        public GameObject sendMessageTarget;

        /// <summary>The message window: the speaker's name and the page's text.</summary>
        public Text nameText;
        public UguiNovelText messageText;

        bool isEndScenario = true;
        bool input;

        public AdvPage Page { get { return page ?? (page = new AdvPage(this)); } }
        public AdvBacklogManager BacklogManager { get { return backlogManager; } }
        public AdvMessageWindowManager MessageWindowManager { get { return messageWindowManager; } }

        /// <summary>False from a jump until the label's last row is done.</summary>
        public bool IsEndScenario { get { return isEndScenario; } }

        /// <summary>Plays the label from its first row.</summary>
        public void JumpScenario(string label)
        {
            isEndScenario = false;
            StartCoroutine(CoPlay(label));
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            input = true;
        }

        IEnumerator CoPlay(string label)
        {
            var path = Path.Combine(Application.persistentDataPath, label + ".txt");
            if (!File.Exists(path))
            {
                Debug.LogError("[Utage] no scenario " + label);
                isEndScenario = true;
                yield break;
            }
            messageWindowManager.CurrentWindow = new AdvMessageWindow { Name = "MessageWindow" };
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                var cells = line.Split('\t');
                var command = cells[0];
                var arg1 = cells.Length > 1 ? cells[1] : "";
                var arg2 = cells.Length > 2 ? cells[2] : "";
                var text = cells.Length > 3 ? cells[3] : "";
                switch (command)
                {
                    case "":
                        Page.CurrentData = new AdvScenarioPageData { IsEmptyText = text.Length == 0 };
                        backlogManager.IgnoreLog = false;
                        backlogManager.OnAddPage.Invoke(backlogManager);
                        if (!backlogManager.IgnoreLog)
                        {
                            backlogManager.LastLog = new AdvBacklog { Text = text, MainCharacterNameText = arg1 };
                        }
                        nameText.text = arg1;
                        messageText.text = text;
                        Page.OnChangeText.Invoke(Page);
                        input = false;
                        while (!input)
                        {
                            yield return null;
                        }
                        Page.OnEndPage.Invoke(Page);
                        break;
                    case "SendMessage":
                        var message = new AdvCommandSendMessage { Name = arg1, Arg2 = arg2 };
                        sendMessageTarget.SendMessage("OnDoCommand", message);
                        do
                        {
                            yield return null;
                            sendMessageTarget.SendMessage("OnWait", message);
                        } while (message.IsWait);
                        break;
                    case "Pulse":
                        var done = false;
                        var time = float.Parse(arg2, CultureInfo.InvariantCulture);
                        var pulse = GameObject.Find(arg1).AddComponent<AdvPulsePlayer>();
                        pulse.Init(new AdvEffectDataPulse { initScale = Vector3.one, endScale = new Vector3(1.2f, 1.2f, 1), initColor = Color.white, endColor = new Color(1, 1, 1, 0), timeSpan = time / 2, playTime = time, isWait = true }, _ => done = true);
                        pulse.Play();
                        while (!done)
                        {
                            yield return null;
                        }
                        break;
                    default:
                        Debug.LogWarning("[Utage] unknown command " + command);
                        break;
                }
            }
            isEndScenario = true;
        }
    }

    /// <summary>The page being shown, with the events of its text.</summary>
    public class AdvPage
    {
        public readonly UnityEvent<AdvPage> OnEndPage = new UnityEvent<AdvPage>();
        public readonly UnityEvent<AdvPage> OnChangeText = new UnityEvent<AdvPage>();

        public AdvPage(AdvEngine engine)
        {
            Engine = engine;
        }

        public AdvEngine Engine { get; private set; }
        public AdvScenarioPageData CurrentData { get; set; }
    }

    public class AdvScenarioPageData
    {
        public bool IsEmptyText { get; set; }
    }

    /// <summary>One logged page.</summary>
    public class AdvBacklog
    {
        public string Text { get; set; }
        public string MainCharacterNameText { get; set; }
    }

    public class AdvBacklogManager
    {
        public readonly UnityEvent<AdvBacklogManager> OnAddPage = new UnityEvent<AdvBacklogManager>();

        /// <summary>Set by a listener of OnAddPage to keep the page out of the log.</summary>
        public bool IgnoreLog { get; set; }
        public AdvBacklog LastLog { get; set; }
    }

    public class AdvMessageWindow
    {
        public string Name { get; set; }
    }

    public class AdvMessageWindowManager
    {
        public AdvMessageWindow CurrentWindow { get; set; }
    }

    /// <summary>The script's SendMessage command, passed to the receiver's OnDoCommand and OnWait.</summary>
    public class AdvCommandSendMessage
    {
        public string Name { get; set; }
        public string Arg2 { get; set; }
        public bool IsWait { get; set; }
    }

    /// <summary>The message window's text.</summary>
    public class UguiNovelText : Text
    {
    }

    public class AdvEffectDataPulse
    {
        public Vector3 initScale;
        public Vector3 endScale;
        public Color initColor;
        public Color endColor;
        public float timeSpan;
        public float playTime;
        public bool isWait;
    }

    /// <summary>A 2D object's sorting layer and order.</summary>
    public class Node2D : MonoBehaviour
    {
        public string LocalSortingLayer { get; private set; }
        public int LocalOrderInLayer { get; private set; }

        public void SetLocalSort(string sortingLayer, int orderInLayer)
        {
            LocalSortingLayer = sortingLayer;
            LocalOrderInLayer = orderInLayer;
        }
    }

    /// <summary>Keeps the asset file an object shows.</summary>
    public class AssetFileReference : MonoBehaviour
    {
        public AssetFile File { get; private set; }

        public void Init(AssetFile file)
        {
            File = file;
        }
    }

    public interface AssetFile
    {
    }

    public enum AssetFileType
    {
        Texture,
    }

    public class AssetFileSetting
    {
        public AssetFileType FileType;
    }

    public class AssetFileManagerSettings
    {
        /// <summary>The setting of each file extension (".png", ...).</summary>
        public readonly Dictionary<string, AssetFileSetting> FileSettings = new Dictionary<string, AssetFileSetting>(StringComparer.OrdinalIgnoreCase);

        public AssetFileSetting FindSettingFromPath(string path)
        {
            AssetFileSetting setting;
            return FileSettings.TryGetValue(Path.GetExtension(path), out setting) ? setting : null;
        }
    }

    /// <summary>An asset a scenario names, loaded by its subclass.</summary>
    public abstract class AssetFileBase : AssetFile
    {
        // The subclass reads what it needs from the arguments itself.
        protected AssetFileBase(string path, AssetFileSetting setting, StringGridRow rowData)
        {
        }

        public Texture2D Texture { get; protected set; }
        public bool IsLoadEndOriginal { get; protected set; }
        public Dictionary<string, AssetFile> SubFiles { get; protected set; }

        public abstract IEnumerator CoLoadAsync(float timeOutDownload);
        public abstract Sprite GetSprite(GraphicInfo graphic, float pixelsToUnits);
        public abstract void Unload();
    }

    /// <summary>An asset kept in a scene or prefab.</summary>
    public class StaticAsset
    {
    }

    public class GraphicInfo
    {
        public Vector2 Pivot = new Vector2(0.5f, 0.5f);
    }

    /// <summary>Where the game plugs in its own asset loading.</summary>
    public class CustomLoadManager
    {
        public delegate void FindAsset(string filePath, AssetFileManagerSettings settings, StringGridRow rowData, ref AssetFile asset);

        public event FindAsset OnFindAsset;
    }

    public static class AssetFileManager
    {
        static readonly CustomLoadManager customLoadManager = new CustomLoadManager();

        public static CustomLoadManager GetCustomLoadManager()
        {
            return customLoadManager;
        }
    }

    /// <summary>A scenario sheet: its name, its column names and its rows.</summary>
    public class StringGrid
    {
        public string SheetName;
        public readonly List<string> ColumnNames = new List<string>();
        public readonly List<StringGridRow> Rows = new List<StringGridRow>();
    }

    public class StringGridRow
    {
        public StringGrid Grid;
        public int RowIndex;
        public string[] Strings = new string[0];
    }

    public enum AdvColumnName
    {
        CharacterName,
        Pattern,
        Type,
        Label,
        FileName,
    }

    public static class AdvParser
    {
        /// <summary>The row's cell in the named column as T; the default when the column or the cell is missing or empty.</summary>
        public static T ParseCellOptional<T>(StringGridRow row, AdvColumnName name, T defaultValue)
        {
            var index = row.Grid.ColumnNames.IndexOf(name.ToString());
            if (index < 0 || index >= row.Strings.Length || string.IsNullOrEmpty(row.Strings[index]))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(row.Strings[index], typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class UtageToolKit
    {
        /// <summary>Puts a copy of the prefab under the parent.</summary>
        public static GameObject AddChildPrefab(Transform parent, GameObject prefab)
        {
            var go = UnityEngine.Object.Instantiate(prefab);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static Sprite CreateSprite(Texture2D tex, float pixelsToUnits)
        {
            return CreateSprite(tex, pixelsToUnits, new Vector2(0.5f, 0.5f));
        }

        /// <summary>A sprite of the whole texture; nothing is drawn here, so the units per pixel are not kept.</summary>
        public static Sprite CreateSprite(Texture2D tex, float pixelsToUnits, Vector2 pivot)
        {
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot);
        }
    }
}
