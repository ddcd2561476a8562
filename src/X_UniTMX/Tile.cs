/*
 * One placed tile of a tile layer: its global id (flip bits removed), its id inside its tileset,
 * the tileset, whether Tiled flipped it, and the custom properties of that tileset tile.
 */
namespace X_UniTMX
{
    public class Tile
    {
        public int Gid;
        public int Id;
        public TileSet TileSet;
        public bool FlippedHorizontally;
        public bool FlippedVertically;
        public bool FlippedDiagonally;
        public PropertyCollection Properties;

        public Tile(int gid, TileSet tileSet, bool flippedH, bool flippedV, bool flippedD)
        {
            Gid = gid;
            TileSet = tileSet;
            Id = tileSet != null ? gid - tileSet.FirstGid : gid;
            FlippedHorizontally = flippedH;
            FlippedVertically = flippedV;
            FlippedDiagonally = flippedD;
            Properties = tileSet != null ? tileSet.GetTileProperties(Id) : null;
        }

        public bool HasProperty(string name)
        {
            return Properties != null && Properties.Contains(name);
        }

        public string GetPropertyAsString(string name)
        {
            return Properties != null ? Properties.GetPropertyAsString(name) : string.Empty;
        }

        public int GetPropertyAsInt(string name)
        {
            return Properties != null ? Properties.GetPropertyAsInt(name) : 0;
        }

        public bool GetPropertyAsBool(string name)
        {
            return Properties != null && Properties.GetPropertyAsBool(name);
        }
    }
}
