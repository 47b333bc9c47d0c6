// Stand-in for the Unity engine, not Unity's code: time, logging, the application's data folder,
// quitting, screenshots (blank PNGs) and Resources read from the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.DeltaTime; } }
        public static float time { get { return (float)Engine.Now; } }
        public static int frameCount { get { return Engine.FrameCount; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the size of the actual game window or screen.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }

        /// <summary>PERSISTENT_DATA_PATH if set, else "persistent" beside the program; created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(AppContext.BaseDirectory, "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            // Here quitting only sets the flag that the host's input loop checks; Unity closes the
            // running player and ignores the call in the Editor.
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Writes a valid all-black RGB PNG; nothing is rendered here.</summary>
    internal static class Png
    {
        internal static byte[] Blank(int width, int height)
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                    z.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            WriteInt(s, (int)Crc(body));
        }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Resources/&lt;path&gt;.png as a Sprite or .txt as a TextAsset beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (loaded.TryGetValue(key, out Object cached))
                return (T)cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset = null;
            if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
                asset = Sprite.FromPng(File.ReadAllBytes(file + ".png"));
            else if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".txt"))
                asset = new TextAsset { text = File.ReadAllText(file + ".txt") };
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return (T)asset;
        }
    }
}
