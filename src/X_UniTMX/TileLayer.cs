/*
 * A tile layer of a Tiled map: a grid of placed tiles, read from its <data> element in any of
 * Tiled's encodings: plain XML <tile gid=".."/> elements, CSV, or base64 of little-endian 32-bit
 * gids, raw or compressed with gzip or zlib; an infinite map's <chunk> elements are placed at their
 * offsets. Each gid's three high bits are Tiled's flip flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
    public class TileLayer : Layer
    {
        /// <summary>
        /// Tiled stores flip flags in a gid's three highest bits; Place clears them before the gid
        /// is used to find a tileset.
        /// </summary>
        private const uint FLIPPED_HORIZONTALLY_FLAG = 0x80000000;
        private const uint FLIPPED_VERTICALLY_FLAG = 0x40000000;
        private const uint FLIPPED_DIAGONALLY_FLAG = 0x20000000;

        public TileGrid Tiles;

        /// <summary>
        /// The layer's own width and height attributes are used when present, otherwise the map's
        /// size.
        /// </summary>
        public TileLayer(XmlNode layerNode, Map map)
            : base(PropertyCollection.Attr(layerNode, "name"),
                   ParseInt(PropertyCollection.Attr(layerNode, "width"), map.Width),
                   ParseInt(PropertyCollection.Attr(layerNode, "height"), map.Height))
        {
            string visible = PropertyCollection.Attr(layerNode, "visible");
            // Only "0" hides a layer; a missing or any other value leaves it visible.
            Visible = visible == null || visible != "0";
            string opacity = PropertyCollection.Attr(layerNode, "opacity");
            // Parsed with the invariant culture, so "0.5" reads the same under every system
            // locale.
            if (opacity != null)
                float.TryParse(opacity, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Opacity);

            // The grid always covers the whole map, so [x, y] means the same cell in every layer.
            Tiles = new TileGrid(map.Width, map.Height);

            XmlNode props = layerNode.SelectSingleNode("properties");
            if (props != null)
                Properties = new PropertyCollection(props);

            XmlNode data = layerNode.SelectSingleNode("data");
            // A layer without a data element keeps a grid of nulls.
            if (data == null)
                return;

            string encoding = PropertyCollection.Attr(data, "encoding");
            string compression = PropertyCollection.Attr(data, "compression");
            // Chunked data, as in infinite maps, is placed chunk by chunk at each chunk's x and y,
            // using that chunk's width. The row count follows from the number of gids, so chunk
            // height is not read.
            XmlNodeList chunks = data.SelectNodes("chunk");
            if (chunks != null && chunks.Count > 0)
            {
                foreach (XmlNode chunk in chunks)
                {
                    int cx = ParseInt(PropertyCollection.Attr(chunk, "x"), 0);
                    int cy = ParseInt(PropertyCollection.Attr(chunk, "y"), 0);
                    int cw = ParseInt(PropertyCollection.Attr(chunk, "width"), 0);
                    List<uint> gids = ReadGids(chunk, encoding, compression);
                    Place(map, gids, cx, cy, cw);
                }
            }
            else
            {
                List<uint> gids = ReadGids(data, encoding, compression);
                // Plain data fills rows of the layer's own Width, starting at 0, 0.
                Place(map, gids, 0, 0, Width);
            }
        }

        private void Place(Map map, List<uint> gids, int ox, int oy, int rowWidth)
        {
            // Guards the division and modulo below against a width of 0.
            if (rowWidth <= 0)
                return;
            for (int i = 0; i < gids.Count; i++)
            {
                uint raw = gids[i];
                // A raw value of 0 marks an empty spot.
                if (raw == 0)
                    continue;
                bool fh = (raw & FLIPPED_HORIZONTALLY_FLAG) != 0;
                bool fv = (raw & FLIPPED_VERTICALLY_FLAG) != 0;
                bool fd = (raw & FLIPPED_DIAGONALLY_FLAG) != 0;
                // For example, raw 0x80000005 gives fh true and gid 5. A value that is only flag
                // bits leaves gid 0 and is skipped below.
                int gid = (int)(raw & ~(FLIPPED_HORIZONTALLY_FLAG | FLIPPED_VERTICALLY_FLAG | FLIPPED_DIAGONALLY_FLAG));
                if (gid == 0)
                    continue;
                // Row-major order: with rowWidth 5, i = 7 gives x = ox + 2 and y = oy + 1.
                // Positions off the grid, such as those from a chunk at a negative offset, are
                // dropped by the TileGrid setter.
                int x = ox + i % rowWidth;
                int y = oy + i / rowWidth;
                Tiles[x, y] = new Tile(gid, map.GetTileSetForGid(gid), fh, fv, fd);
            }
        }

        private static List<uint> ReadGids(XmlNode data, string encoding, string compression)
        {
            List<uint> gids = new List<uint>();
            // With no encoding the data is a list of tile elements; one without a gid attribute
            // counts as 0, which keeps later tiles in their places.
            if (string.IsNullOrEmpty(encoding))
            {
                foreach (XmlNode t in data.SelectNodes("tile"))
                {
                    string gid = PropertyCollection.Attr(t, "gid");
                    gids.Add(gid != null ? uint.Parse(gid) : 0u);
                }
            }
            else if (encoding == "csv")
            {
                // Splits on commas and on whitespace, so the line breaks between rows produce no
                // empty entries.
                foreach (string part in data.InnerText.Split(new[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    gids.Add(uint.Parse(part));
            }
            else if (encoding == "base64")
            {
                byte[] bytes = Convert.FromBase64String(data.InnerText.Trim());
                bytes = Decompress(bytes, compression);
                // Four bytes make one little-endian gid: bytes 05 00 00 80 give 0x80000005.
                // Trailing bytes that do not fill a group of four are ignored.
                for (int i = 0; i + 3 < bytes.Length; i += 4)
                    gids.Add((uint)bytes[i] | ((uint)bytes[i + 1] << 8) | ((uint)bytes[i + 2] << 16) | ((uint)bytes[i + 3] << 24));
            }
            else
            {
                Debug.LogError("TileLayer: unknown layer data encoding '" + encoding + "'");
            }
            return gids;
        }

        private static byte[] Decompress(byte[] bytes, string compression)
        {
            if (string.IsNullOrEmpty(compression))
                return bytes;
            using (MemoryStream input = new MemoryStream(bytes))
            using (MemoryStream output = new MemoryStream())
            {
                Stream s;
                // An unknown compression throws, while an unknown encoding in ReadGids is only
                // logged and yields no tiles.
                if (compression == "gzip")
                    s = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress);
                else if (compression == "zlib")
                    s = new System.IO.Compression.ZLibStream(input, System.IO.Compression.CompressionMode.Decompress);
                else
                    throw new InvalidDataException("TileLayer: unsupported layer compression '" + compression + "'");
                using (s)
                    s.CopyTo(output);
                // ToArray is called after the decompression stream is disposed, once all of its
                // data has been copied into output.
                return output.ToArray();
            }
        }

        internal static int ParseInt(string s, int fallback)
        {
            int v;
            // Returns fallback when s is missing or not an integer.
            return s != null && int.TryParse(s, out v) ? v : fallback;
        }
    }
}
