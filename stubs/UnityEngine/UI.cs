// Stand-in for the Unity engine's UI: CanvasGroup, Canvas, textures and sprites, UnityEvent, and the
// UnityEngine.UI graphics (Image, RawImage, Text, Button). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public partial class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Canvas : Behaviour { }

    public partial class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { ARGB32, RGBA32 }

    public partial class Texture2D : Texture
    {
        internal Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored, and every texture keeps one Color per
        /// pixel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Art is missing: a loaded picture is blank, at the size its PNG header gives.
        internal static Texture2D FromPng(byte[] data) =>
            new Texture2D(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);

        // The renderer draws nothing, so the screen read is blank (black).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                    pixels[(y + destY) * width + x + destX] = Color.black;
        }

        /// <summary>
        /// An empty body, where Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    foreach (var f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.Clamp(f * 255, 0, 255));
                }
            }
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new System.IO.MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height));
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var z = new System.IO.MemoryStream();
            using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            s.Write(BigEndian(data.Length));
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xffffffff;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian((int)~crc));
        }
    }

    public class Sprite : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// Always returns true, where Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play() => isPlaying = true;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // Art is missing, so every sprite is a blank one of that name.
        public Sprite GetSprite(string name) => new Sprite { name = name };
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        // Listeners wired in a scene or prefab: a component's method by name, copied with the object.
        internal List<(Component target, string method, object[] args)> persistent = new List<(Component, string, object[])>();
        public void AddPersistentListener(Component target, string method, params object[] args) => persistent.Add((target, method, args));
        public void Invoke()
        {
            foreach (var p in persistent.ToArray()) Engine.Call(p.target, p.method, p.args);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only a non-interactable CanvasGroup on this object or above stops the click. Unity's
            // Button also checks its own interactable flag and that it is active and enabled.
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.interactable) return;
            onClick.Invoke();
        }
    }
}
