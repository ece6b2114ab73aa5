// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Assets are found by name: textures (.png), fonts (.spritefont), effects
// (.fx) and songs (.wav) are read; meshes (.x) and sound effects (.wav) only have to be there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        /// <summary>No asset needs a service, so the provider is not kept.</summary>
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory) { RootDirectory = rootDirectory; }

        /// <summary>A relative root is taken from AppContext.BaseDirectory.</summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// Loads "<paramref name="assetName"/>.*" (backslashes are folders, case is ignored) once;
        /// later calls with the same name return the same object.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            if (loaded.TryGetValue(assetName, out object cached)) return (T)cached;
            // Looks for the raw source file under Root by name. It takes the extension preferred
            // for T, or else the first match in ordinal order. XNA's ContentManager reads compiled
            // .xnb files instead.
            string file = Find(assetName, typeof(T));
            if (file == null)
                throw new ContentLoadException($"File not found: asset \"{assetName}\" under \"{Root}\".");
            object asset;
            try { asset = Read(file, typeof(T)); }
            catch (Exception e) when (!(e is ContentLoadException))
            {
                throw new ContentLoadException($"Cannot load asset \"{assetName}\" from \"{file}\": {e.Message}", e);
            }
            loaded[assetName] = asset;
            return (T)asset;
        }

        /// <summary>Disposes every loaded asset and forgets them.</summary>
        public virtual void Unload()
        {
            foreach (IDisposable asset in loaded.Values.OfType<IDisposable>()) asset.Dispose();
            loaded.Clear();
        }

        private string Root { get { return Path.Combine(AppContext.BaseDirectory, RootDirectory ?? ""); } }

        private string Find(string assetName, Type type)
        {
            string[] parts = assetName.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            string dir = Root;
            foreach (string part in parts.Take(parts.Length - 1))
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => Same(Path.GetFileName(d), part));
                if (dir == null) return null;
            }
            if (parts.Length == 0 || !Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir).Where(f => Same(Path.GetFileNameWithoutExtension(f), parts[^1]))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string preferred = type == typeof(Texture2D) ? ".png" : type == typeof(SpriteFont) ? ".spritefont"
                : type == typeof(Effect) ? ".fx" : ".wav";
            return files.FirstOrDefault(f => Same(Path.GetExtension(f), preferred)) ?? files.FirstOrDefault();
        }

        private static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        private object Read(string file, Type type)
        {
            if (type == typeof(Texture2D)) return ReadPng(file);
            // Every model asset gives the same fixed one-mesh model and the file's contents are
            // never read, whereas XNA builds the model from the meshes stored in the asset.
            if (type == typeof(Model)) return new Model();
            if (type == typeof(SpriteFont)) return ReadFont(file);
            if (type == typeof(Effect)) return ReadEffect(file);
            // The sound file only has to exist; no audio data is read, unlike XNA, whose
            // SoundEffect holds the loaded samples.
            if (type == typeof(SoundEffect)) return new SoundEffect();
            if (type == typeof(Song)) return new Song(ReadWavDuration(file));
            throw new ContentLoadException($"Cannot load \"{file}\" as {type.Name}.");
        }

        /// <summary>Width and height come from the IHDR chunk (bytes 16..23, big-endian).</summary>
        private Texture2D ReadPng(string file)
        {
            byte[] head = new byte[24];
            using (FileStream stream = File.OpenRead(file))
                if (stream.Read(head, 0, 24) < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G')
                    throw new ContentLoadException($"\"{file}\" is not a PNG file.");
            int width = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
            int height = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
            // The texture holds only width and height, with no graphics device and no pixels,
            // while an XNA texture holds the image data on the device.
            return new Texture2D(null, width, height, 1, TextureUsage.None, SurfaceFormat.Color);
        }

        /// <summary>An XNA FontDescription: only Size is read.</summary>
        private static SpriteFont ReadFont(string file)
        {
            XElement size = XDocument.Load(file).Descendants("Size").FirstOrDefault()
                ?? throw new ContentLoadException($"\"{file}\" has no <Size>.");
            // The font knows only its size, whereas an XNA SpriteFont carries the glyphs and
            // metrics built from the description.
            return new SpriteFont(float.Parse(size.Value.Trim(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Parameters are the top-level uniform declarations (not static, struct or sampler);
        /// techniques and their passes are counted.
        /// </summary>
        private Effect ReadEffect(string file)
        {
            // The effect source is scanned as text rather than compiled as XNA does. Comments and
            // preprocessor lines are blanked first so they cannot add declarations or braces.
            string src = Regex.Replace(File.ReadAllText(file), @"//[^\n]*|/\*.*?\*/|^[ \t]*#[^\n]*", " ",
                RegexOptions.Singleline | RegexOptions.Multiline);
            var parameters = new List<EffectParameter>();
            var techniques = new List<EffectTechnique>();
            var statement = new StringBuilder();
            int depth = 0, angle = 0, body = 0;
            for (int i = 0; i < src.Length; i++)
            {
                char c = src[i];
                if (c == '{' && angle == 0) { if (depth++ == 0) body = i + 1; }
                else if (c == '}' && angle == 0)
                {
                    if (--depth > 0) continue;
                    string head = statement.ToString().Trim();
                    if (head.StartsWith("technique"))
                    {
                        var passes = Regex.Matches(src.Substring(body, i - body), @"\bpass\s+\w+")
                            .Select(m => new EffectPass()).ToList();
                        techniques.Add(new EffectTechnique(passes));
                        statement.Clear();
                    }
                    else if (head.Contains('(')) statement.Clear();
                }
                else if (depth > 0) continue;
                else if (c == '<') angle++;
                else if (c == '>') angle--;
                else if (angle > 0) continue;
                else if (c == ';') { AddParameters(statement.ToString(), parameters); statement.Clear(); }
                else statement.Append(c);
            }
            if (techniques.Count == 0) techniques.Add(new EffectTechnique(new[] { new EffectPass() }));
            return new Effect(parameters, techniques);
        }

        private static readonly string[] Modifiers = { "uniform", "extern", "shared", "const", "volatile", "row_major", "column_major" };

        private static void AddParameters(string declaration, List<EffectParameter> parameters)
        {
            string text = Regex.Replace(declaration.Split('=')[0], @"\[[^\]]*\]", " ");
            string[] declarators = text.Split(',');
            string[] words = declarators[0].Split(':')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => !Modifiers.Contains(w)).ToArray();
            if (words.Length < 2 || words.Contains("static") || words.Contains("struct") || words.Contains("typedef")
                || words[0].StartsWith("sampler", StringComparison.OrdinalIgnoreCase))
                return;
            parameters.Add(new EffectParameter(words[^1]));
            foreach (string more in declarators.Skip(1))
            {
                string name = more.Split(':')[0].Trim();
                if (name.Length > 0) parameters.Add(new EffectParameter(name));
            }
        }

        /// <summary>Data chunk size divided by the byte rate; zero when the file is not a readable WAV.</summary>
        private static TimeSpan ReadWavDuration(string file)
        {
            byte[] d = File.ReadAllBytes(file);
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE")
                return TimeSpan.Zero;
            int byteRate = 0;
            for (int p = 12; p + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, p, 4);
                int size = BitConverter.ToInt32(d, p + 4);
                if (size < 0) break;
                if (id == "fmt " && p + 20 <= d.Length) byteRate = BitConverter.ToInt32(d, p + 16);
                if (id == "data" && byteRate > 0) return TimeSpan.FromSeconds((double)(uint)size / byteRate);
                p += 8 + size + (size & 1);
            }
            return TimeSpan.Zero;
        }
    }
}
