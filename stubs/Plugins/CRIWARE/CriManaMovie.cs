// Stand-in for the movie part of the CRIWARE runtime (Sofdec, CriMana), written from the game's calls. Nothing is
// decoded or drawn: a movie file is a plain text file "<width> <height> <length in seconds>" (a relative moviePath is
// read under Application.streamingAssetsPath, as CRIWARE does). Play starts it; its player reports Playing until its
// length has passed, then PlayEnd, and Error when the file cannot be read.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace CriMana
{
    public class MovieInfo
    {
        public uint width;
        public uint height;
    }

    public class Player
    {
        public enum Status { Stop, Playing, PlayEnd, Error }

        float length;
        float startTime;
        bool started;

        public MovieInfo movieInfo { get; private set; }

        public Status status
        {
            get
            {
                if (!started) return Status.Stop;
                if (movieInfo == null) return Status.Error;
                return Time.time - startTime < length ? Status.Playing : Status.PlayEnd;
            }
        }

        internal void Start(string moviePath)
        {
            started = true;
            startTime = Time.time;
            movieInfo = null;
            var path = Path.IsPathRooted(moviePath) ? moviePath : Path.Combine(Application.streamingAssetsPath, moviePath);
            var parts = File.Exists(path) ? File.ReadAllText(path).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            uint width, height;
            if (parts.Length < 3 || !uint.TryParse(parts[0], out width) || !uint.TryParse(parts[1], out height)
                || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out length))
            {
                Debug.LogWarning("[CRI] movie file not readable: " + path);
                return;
            }
            movieInfo = new MovieInfo { width = width, height = height };
        }
    }
}

/// <summary>Plays a movie onto a uGUI graphic.</summary>
public class CriManaMovieControllerForUI : MonoBehaviour
{
    public string moviePath = string.Empty;
    public Graphic target;

    readonly CriMana.Player moviePlayer = new CriMana.Player();

    public CriMana.Player player { get { return moviePlayer; } }

    public void Play()
    {
        moviePlayer.Start(moviePath);
    }
}
