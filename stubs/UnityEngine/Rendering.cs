// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, LineRenderer, TrailRenderer,
// SpriteRenderer, Material, Texture, Texture2D.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>
        /// A plain property that stays null until assigned. Unity's Renderer.material instead
        /// returns an instance of the shared material, copied on first access.
        /// </summary>
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        /// <summary>
        /// Grows the array to fit any index. Unity requires the index to be below positionCount,
        /// which this stub does not have.
        /// </summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= _positions.Length) Array.Resize(ref _positions, index + 1);
            _positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        public void SetTextureScale(string propertyName, Vector2 scale) => _scales[propertyName] = scale;
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = Math.Max(1, width); this.height = Math.Max(1, height); }

        /// <summary>A PNG of the texture's size, every pixel transparent black (RGBA 8-bit).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 4 + 1) * height];   // filter byte 0 + zero pixels per row
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[12 + data.Length];
            BE(buf, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buf, 8, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            BE(buf, 8 + data.Length, ~crc);
            s.Write(buf, 0, buf.Length);
        }
    }
}
