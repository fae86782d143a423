/*
 * STAND-IN helper for the AI-service stand-in: draws, reads and varies plain 8-bit RGB PNG images.
 */
using System.IO.Compression;
using System.Text;

namespace Talrinix.AiServiceStandIn;

public static class Png
{
    public static (int Width, int Height) ParseSize(string size)
    {
        var parts = (size ?? "1024x1024").Split('x');
        return parts.Length == 2 && int.TryParse(parts[0], out var w) && int.TryParse(parts[1], out var h) ? (w, h) : (1024, 1024);
    }

    /// <summary>A gradient whose colours come from the prompt's characters.</summary>
    public static byte[] FromPrompt(string prompt, int width, int height)
    {
        var hash = Encoding.UTF8.GetBytes(prompt).Aggregate(17u, (h, c) => h * 31 + c);
        var pixels = new byte[width * height * 3];
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
            {
                var i = (y * width + x) * 3;
                pixels[i] = (byte)((hash & 0xFF) * x / Math.Max(1, width - 1));
                pixels[i + 1] = (byte)((hash >> 8) & 0xFF);
                pixels[i + 2] = (byte)(((hash >> 16) & 0xFF) * y / Math.Max(1, height - 1));
            }
        return Encode(width, height, pixels);
    }

    public static byte[] Vary(byte[] pixels, int variation, string prompt)
    {
        var shift = (variation * 64 + (prompt?.Length ?? 0)) % 256;
        return pixels.Select((p, i) => i % 3 == variation % 3 ? (byte)(255 - p) : (byte)((p + shift) % 256)).ToArray();
    }

    public static (int R, int G, int B) Average(byte[] pixels)
    {
        var n = Math.Max(1, pixels.Length / 3);
        long r = 0, g = 0, b = 0;
        for (var i = 0; i + 2 < pixels.Length; i += 3) { r += pixels[i]; g += pixels[i + 1]; b += pixels[i + 2]; }
        return ((int)(r / n), (int)(g / n), (int)(b / n));
    }

    public static string ColorName(int r, int g, int b) =>
        Math.Max(r, Math.Max(g, b)) < 60 ? "dark" : r >= g && r >= b ? "red" : g >= b ? "green" : "blue";

    public static byte[] Encode(int width, int height, byte[] pixels)
    {
        using var raw = new MemoryStream();
        for (var y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            raw.Write(pixels, y * width * 3, width * 3);
        }
        using var packed = new MemoryStream();
        using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);

        using var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        var header = new byte[13];
        WriteInt(header, 0, width); WriteInt(header, 4, height);
        header[8] = 8; header[9] = 2;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    /// <summary>Reads images written by Encode (RGB, no row filters); anything else gives a 1x1 image.</summary>
    public static (int Width, int Height, byte[] Pixels) Decode(byte[] png)
    {
        // Only the bit depth and colour type bytes are checked here. The interlace byte and the
        // chunk CRCs are not, whereas a standard PNG reader also decodes Adam7-interlaced images
        // and verifies each chunk's CRC.
        if (png.Length < 33 || png[25] != 2 || png[24] != 8) return (1, 1, [128, 128, 128]);
        int width = ReadInt(png, 16), height = ReadInt(png, 20);
        using var data = new MemoryStream();
        for (var pos = 8; pos + 8 <= png.Length;)
        {
            var length = ReadInt(png, pos);
            if (Encoding.ASCII.GetString(png, pos + 4, 4) == "IDAT") data.Write(png, pos + 8, length);
            pos += length + 12;
        }
        data.Position = 0;
        using var z = new ZLibStream(data, CompressionMode.Decompress);
        using var raw = new MemoryStream();
        z.CopyTo(raw);
        var rows = raw.ToArray();
        var pixels = new byte[width * height * 3];
        for (var y = 0; y < height; y++) Array.Copy(rows, y * (width * 3 + 1) + 1, pixels, y * width * 3, width * 3);
        return (width, height, pixels);
    }

    private static void Chunk(Stream s, string type, byte[] data)
    {
        var len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len);
        var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        s.Write(body);
        var crc = new byte[4]; WriteInt(crc, 0, (int)Crc(body)); s.Write(crc);
    }

    private static uint Crc(byte[] bytes)
    {
        var c = 0xFFFFFFFFu;
        foreach (var b in bytes)
        {
            c ^= b;
            for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        }
        return c ^ 0xFFFFFFFFu;
    }

    private static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
    private static int ReadInt(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
}
