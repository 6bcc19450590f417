// Stand-in for Utage (a novel/scenario engine), written from the game's calls: the engine object and its page,
// backlog and message window parts with the events the game listens to, the send-message command, the pulse effect
// data, the asset file types the game's bundle loader plugs into, the string grid rows of the scenario sheets and the
// helpers the game calls. No scenario is run; the helpers do their plain work (cell parsing, child prefabs, sprites,
// sort order) and the rest only holds what is set.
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
    /// <summary>The scenario engine: its current page, backlog and message windows.</summary>
    public class AdvEngine : MonoBehaviour
    {
        AdvPage page;
        readonly AdvBacklogManager backlogManager = new AdvBacklogManager();
        readonly AdvMessageWindowManager messageWindowManager = new AdvMessageWindowManager();

        public AdvPage Page { get { return page ?? (page = new AdvPage(this)); } }
        public AdvBacklogManager BacklogManager { get { return backlogManager; } }
        public AdvMessageWindowManager MessageWindowManager { get { return messageWindowManager; } }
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
