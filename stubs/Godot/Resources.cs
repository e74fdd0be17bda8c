// Stand-in for the Godot 3 engine's C# API: resource loading, scenes, textures, images and fonts.
// Images are missing art: each loads as a blank placeholder texture.
using System;
using System.Collections.Generic;
using System.IO;

namespace Godot
{
    public static class ResourceLoader
    {
        private static readonly Dictionary<string, Resource> _cache = new Dictionary<string, Resource>();
        private static string _root;

        /// <summary>
        /// The folder that res:// maps to: the game root, which holds Data/.
        /// </summary>
        internal static string Root
        {
            get => _root ??= _findRoot(AppContext.BaseDirectory) ?? _findRoot(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();
            set => _root = value;
        }

        private static string _findRoot(string inStart)
        {
            for (var tmpDir = new DirectoryInfo(inStart); tmpDir != null; tmpDir = tmpDir.Parent)
            {
                if (Directory.Exists(Path.Combine(tmpDir.FullName, "Data")))
                    return tmpDir.FullName;
            }
            return null;
        }

        internal static string GlobalPath(string inPath)
        {
            return inPath.StartsWith("res://") ? Path.Combine(Root, inPath.Substring(6)) : inPath;
        }

        public static Resource Load(string path)
        {
            if (_cache.TryGetValue(path, out var tmpCached))
                return tmpCached;
            // No file is read or checked here: a known extension always gives a new or cached
            // resource, where Godot returns null for a missing file.
            Resource tmpResource;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".tscn":
                    tmpResource = new PackedScene();
                    break;
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".svg":
                case ".webp":
                    tmpResource = new Texture();
                    break;
                case ".ttf":
                case ".otf":
                    tmpResource = new DynamicFontData();
                    break;
                default:
                    return null;
            }
            tmpResource.ResourcePath = path;
            _cache[path] = tmpResource;
            return tmpResource;
        }

        public static T Load<T>(string path) where T : class
        {
            return Load(path) as T;
        }
    }

    public class PackedScene : Resource
    {
        /// <summary>
        /// Builds a scene's node tree from its path; the start sets it, since no scene files exist.
        /// </summary>
        internal static Func<string, Node> Builder;

        public Node Instance()
        {
            return Builder(ResourcePath);
        }
    }

    public class Texture : Resource
    {
        /// <summary>
        /// Every loaded texture reports 64 by 64 here; Godot reports the real image size.
        /// </summary>
        internal int Width = 64;
        internal int Height = 64;

        public virtual int GetWidth() { return Width; }
        public virtual int GetHeight() { return Height; }

        public Vector2 GetSize()
        {
            return new Vector2(GetWidth(), GetHeight());
        }

        /// <summary>
        /// A placeholder's pixels are plain white.
        /// </summary>
        public virtual Image GetData()
        {
            var tmpImage = new Image();
            tmpImage.Create(GetWidth(), GetHeight(), false, Image.Format.Rgba8);
            System.Array.Fill(tmpImage.Pixels, new Color(1, 1, 1));
            return tmpImage;
        }
    }

    public class ImageTexture : Texture
    {
        private Image _image;

        public void CreateFromImage(Image image)
        {
            _image = image;
            Width = image.Width;
            Height = image.Height;
        }

        public override Image GetData()
        {
            return _image;
        }
    }

    public class Image : Resource
    {
        public enum Format
        {
            Rgba8 = 5
        }

        internal int Width;
        internal int Height;
        internal Color[] Pixels = new Color[0];

        public void Create(int width, int height, bool useMipmaps, Format format)
        {
            Width = width;
            Height = height;
            Pixels = new Color[width * height];
        }

        /// <summary>
        /// Lock does nothing here and SetPixel works without it; in Godot 3, SetPixel on an
        /// unlocked image fails with an error.
        /// </summary>
        public void Lock() { }
        public void Unlock() { }

        public void SetPixel(int x, int y, Color color)
        {
            Pixels[y * Width + x] = color;
        }
    }

    public class Font : Resource
    {
    }

    public class DynamicFontData : Resource
    {
    }

    public class DynamicFont : Font
    {
        public DynamicFontData FontData { get; set; }
        public int Size { get; set; } = 16;
        public bool UseFilter { get; set; }
    }
}
