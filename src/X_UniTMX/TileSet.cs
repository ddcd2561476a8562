/*
 * A tileset of a Tiled map: its first global id, name, tile size, tile count, columns, image file
 * and the custom properties of its tiles by local id. It is read from the map's <tileset> element,
 * or from the external .tsx file that element names.
 */
using System.Collections.Generic;
using System.Xml;

namespace X_UniTMX
{
    public class TileSet
    {
        public int FirstGid;
        public string Name;
        public int TileWidth;
        public int TileHeight;
        public int TileCount;
        public int Columns;
        public string Image;
        public PropertyCollection Properties;

        private Dictionary<int, PropertyCollection> _tileProperties = new Dictionary<int, PropertyCollection>();

        /// <param name="firstGid">first global id, from the map's &lt;tileset&gt; element</param>
        /// <param name="tilesetNode">the &lt;tileset&gt; element holding the tiles (the map's own, or
        /// the root of an external file)</param>
        public TileSet(int firstGid, XmlNode tilesetNode)
        {
            FirstGid = firstGid;
            Name = PropertyCollection.Attr(tilesetNode, "name") ?? string.Empty;
            TileWidth = TileLayer.ParseInt(PropertyCollection.Attr(tilesetNode, "tilewidth"), 0);
            TileHeight = TileLayer.ParseInt(PropertyCollection.Attr(tilesetNode, "tileheight"), 0);
            TileCount = TileLayer.ParseInt(PropertyCollection.Attr(tilesetNode, "tilecount"), 0);
            Columns = TileLayer.ParseInt(PropertyCollection.Attr(tilesetNode, "columns"), 0);

            XmlNode image = tilesetNode.SelectSingleNode("image");
            if (image != null)
                Image = PropertyCollection.Attr(image, "source");

            XmlNode props = tilesetNode.SelectSingleNode("properties");
            if (props != null)
                Properties = new PropertyCollection(props);

            foreach (XmlNode tile in tilesetNode.SelectNodes("tile"))
            {
                int id = TileLayer.ParseInt(PropertyCollection.Attr(tile, "id"), -1);
                XmlNode tileProps = tile.SelectSingleNode("properties");
                if (id >= 0 && tileProps != null)
                    _tileProperties[id] = new PropertyCollection(tileProps);
                if (id >= TileCount)
                    TileCount = id + 1;
            }
        }

        /// <summary>
        /// Properties of the tile with this local id, or null when it has none.
        /// </summary>
        public PropertyCollection GetTileProperties(int id)
        {
            PropertyCollection p;
            return _tileProperties.TryGetValue(id, out p) ? p : null;
        }
    }
}
