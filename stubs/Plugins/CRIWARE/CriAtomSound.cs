// Stand-in for the sound part of the CRIWARE ADX2 runtime (CriAtom, CriAtomEx, CriAtomSource,
// CriAtomExPlayback), written from the game's calls. There is no sound device: a cue sheet loads
// from a plain text .acb file (one cue a line: "<cue name> [<length in seconds>]"; a relative path
// is read under Application.streamingAssetsPath, as CRIWARE does), a playback keeps the status the
// game polls, and a category's volume is kept as set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>A loaded cue sheet: the cues found in its .acb file.</summary>
public class CriAtomCueSheet
{
    internal readonly Dictionary<string, float> cues = new Dictionary<string, float>();
}

/// <summary>The library component: ACF setting and cue sheet registry.</summary>
public class CriAtom : MonoBehaviour
{
    public string acfFile = string.Empty;

    static readonly Dictionary<string, CriAtomCueSheet> cueSheets = new Dictionary<string, CriAtomCueSheet>();

    public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, object binder = null)
    {
        var sheet = new CriAtomCueSheet();
        var path = Path.IsPathRooted(acbFile) ? acbFile : Path.Combine(Application.streamingAssetsPath, acbFile);
        if (File.Exists(path))
        {
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                float length = 0f;
                if (parts.Length > 1) float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out length);
                sheet.cues[parts[0]] = length;
            }
        }
        else
        {
            Debug.LogWarning("[CRI] cue sheet file not found: " + path);
        }
        cueSheets[name] = sheet;
        return sheet;
    }

    public static CriAtomCueSheet GetCueSheet(string name)
    {
        CriAtomCueSheet sheet;
        return cueSheets.TryGetValue(name, out sheet) ? sheet : null;
    }

    public static void RemoveCueSheet(string name)
    {
        cueSheets.Remove(name);
    }

    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }
}

public static class CriAtomEx
{
    /// <summary>The ACF file only names the categories, which need nothing here.</summary>
    public static void RegisterAcf(object binder, string acfPath)
    {
    }
}

/// <summary>One started cue. It ends when stopped or when its length has passed, unless it loops.</summary>
internal class CriAtomVoice
{
    public float length;
    public bool loop;
    public float startTime;
    public float pausedAt = -1f;
    public float pausedTotal;
    public bool stopped;

    public bool Ended
    {
        get
        {
            if (stopped) return true;
            if (loop) return false;
            float now = pausedAt >= 0f ? pausedAt : Time.time;
            return now - startTime - pausedTotal >= length;
        }
    }

    public void Pause(bool sw)
    {
        if (sw && pausedAt < 0f) pausedAt = Time.time;
        else if (!sw && pausedAt >= 0f) { pausedTotal += Time.time - pausedAt; pausedAt = -1f; }
    }
}

public struct CriAtomExPlayback
{
    public enum Status { Prep, Playing, Removed }

    internal CriAtomVoice voice;

    public Status status
    {
        get { return (voice == null || voice.Ended) ? Status.Removed : Status.Playing; }
    }

    public void Stop()
    {
        if (voice != null) voice.stopped = true;
    }
}

/// <summary>A player bound to one cue sheet; it plays one cue at a time.</summary>
public class CriAtomSource : MonoBehaviour
{
    public enum Status { Stop, Playing, PlayEnd }

    public string cueSheet = string.Empty;
    public bool loop;
    public float volume = 1f;

    CriAtomVoice current;

    public Status status
    {
        get
        {
            if (current == null) return Status.Stop;
            if (current.stopped) return Status.Stop;
            return current.Ended ? Status.PlayEnd : Status.Playing;
        }
    }

    public CriAtomExPlayback Play(string cueName)
    {
        var sheet = CriAtom.GetCueSheet(cueSheet);
        float length;
        if (sheet == null || !sheet.cues.TryGetValue(cueName, out length))
        {
            current = null;
            return new CriAtomExPlayback();
        }
        current = new CriAtomVoice { length = length, loop = loop, startTime = Time.time };
        return new CriAtomExPlayback { voice = current };
    }

    public void Stop()
    {
        if (current != null) current.stopped = true;
    }

    public void Pause(bool sw)
    {
        if (current != null) current.Pause(sw);
    }

    public bool IsPaused()
    {
        return current != null && current.pausedAt >= 0f;
    }
}
