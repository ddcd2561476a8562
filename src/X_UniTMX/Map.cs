/*
 * A level map read from Tiled's TMX text: size, tile size, orientation, render order, custom
 * properties, tilesets (inline or external .tsx under the maps folder of Resources) and tile layers
 * (group layers are opened, object layers skipped). Built with a parent object, it also turns every
 * spot of the grid into a board Cell under MapObject, from the layers the match board uses:
 * - "Main N" / "New N": the cells of play area N. Tile property cell_type: normal (default), level
 *   (goal tile), dirt / grass / sand (ground tiles), border, empty, obstacle. chip: a fixed chip
 *   type (without it the cell gets a random chip when the board starts). ice, chain: levels.
 * - "HiddenArea": cells of the hidden area (-2), read like Main.
 * - "Blockers": cell_type crate, ground (dirt) or topground (dirt over grass); ice and chain too.
 * - "Items": tiles with isRune make an item-in-rock cell.
 * Other layers (Resource veins, TreasureChests, ...) are read by the board strategies. The callback
 * runs once the map is complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace X_UniTMX
{
    public class Map
    {
        /// <summary>
        /// These names are compared with a layer's NameWithoutIndex, so "Main", "Main 1" and
        /// "Main_2" all match LAYER_MAIN; the trailing number then becomes the cell's AreaIndex.
        /// </summary>
        public const string LAYER_MAIN = "Main";
        public const string LAYER_NEW = "New";
        public const string LAYER_HIDDEN_AREA = "HiddenArea";
        public const string LAYER_BLOCKERS = "Blockers";
        public const string LAYER_ITEMS = "Items";

        public string Name;
        /// <summary>
        /// Folder under Resources that external tilesets are loaded from; the data-only constructor
        /// sets "Levels".
        /// </summary>
        public string MapsPath;
        public int Width;
        public int Height;
        public int TileWidth;
        public int TileHeight;
        public RenderOrder MapRenderOrder = RenderOrder.Right_Down;
        public PropertyCollection Properties = new PropertyCollection();
        public List<TileSet> TileSets = new List<TileSet>();
        public List<Layer> Layers = new List<Layer>();

        /// <summary>
        /// Parent of the cell objects; null for a map read only for its data.
        /// </summary>
        public GameObject MapObject;
        public Material DefaultMaterial;
        public Material ShiningMaterial;
        public int SortingOrder;

        /// <summary>
        /// Indexed [x, y] like TileLayer.Tiles, so a tile and its cell share coordinates. It stays
        /// null for a data-only map, and a slot becomes null once TryUninitCell removes that cell.
        /// </summary>
        private Cell[,] _cells;
        /// <summary>
        /// Set before Parse and BuildCells run, and read only when BuildCells names the cell
        /// objects.
        /// </summary>
        private bool _makeUnique;

        /// <summary>
        /// Reads the map and builds its cells under a new object named after the map, child of
        /// parent. With makeUnique each cell object's name carries its position ("Cell_3_5").
        /// </summary>
        public Map(string mapName, string mapText, string mapsPath, GameObject parent, Material defaultMaterial, Material shiningMaterial, int sortingOrder, bool makeUnique, Action<Map> onMapFinishedLoading)
        {
            Name = mapName;
            MapsPath = mapsPath;
            DefaultMaterial = defaultMaterial;
            ShiningMaterial = shiningMaterial;
            SortingOrder = sortingOrder;
            _makeUnique = makeUnique;
            // Parse has to finish first because BuildCells sizes the grid from Width and Height
            // and reads Layers. Malformed text throws here, before any GameObject is created.
            Parse(mapText);

            // The map object is created even when parent is null; it then stays at the scene root.
            MapObject = new GameObject(mapName);
            if (parent != null)
                MapObject.transform.SetParent(parent.transform, false);
            // SetParent is called with worldPositionStays false, and the position is then reset,
            // so the map origin sits exactly on the parent.
            MapObject.transform.localPosition = Vector3.zero;
            BuildCells();

            // The callback runs synchronously before the constructor returns, after every cell and
            // its objects exist.
            if (onMapFinishedLoading != null)
                onMapFinishedLoading(this);
        }

        /// <summary>
        /// Reads the map's data only (layers, tiles, properties), without cells or objects.
        /// </summary>
        public Map(string mapName, string mapText, bool makeUnique, Action<Map> onMapFinishedLoading)
        {
            Name = mapName;
            MapsPath = "Levels";
            _makeUnique = makeUnique;
            Parse(mapText);
            // No cells are built here, so GetCell always returns null for a map made this way.
            if (onMapFinishedLoading != null)
                onMapFinishedLoading(this);
        }

        //---------------------------------------------------------------------
        public bool HasProperty(string name)
        {
            // Properties starts as an empty collection and is only replaced when a properties
            // element exists, so these lookups never meet null.
            return Properties.Contains(name);
        }

        public string GetPropertyAsString(string name)
        {
            return Properties.GetPropertyAsString(name);
        }

        public int GetPropertyAsInt(string name)
        {
            return Properties.GetPropertyAsInt(name);
        }

        public TileSet GetTileSetForGid(int gid)
        {
            // Picks the tileset with the highest FirstGid that is not above gid, whatever the list
            // order. Example: tilesets at firstgid 1 and 65 with gid 70 give the 65 set, so Tile
            // computes local id 5. A gid below every FirstGid gives null.
            TileSet best = null;
            foreach (TileSet ts in TileSets)
            {
                if (ts.FirstGid <= gid && (best == null || ts.FirstGid > best.FirstGid))
                    best = ts;
            }
            return best;
        }

        //---------------------------------------------------------------------
        public Cell GetCell(int x, int y)
        {
            // Off-grid coordinates return null instead of throwing, so neighbour lookups at the
            // board edge need no bounds checks of their own.
            if (_cells == null || x < 0 || y < 0 || x >= Width || y >= Height)
                return null;
            return _cells[x, y];
        }

        public Cell GetCell(BoardPos pos)
        {
            return GetCell(pos.x, pos.y);
        }

        /// <summary>
        /// Removes the cell at x, y and its objects, if it is still there.
        /// </summary>
        public void TryUninitCell(int x, int y)
        {
            Cell cell = GetCell(x, y);
            if (cell == null)
                return;
            // The slot is cleared before Uninit, so a second call for the same spot finds null and
            // returns early.
            _cells[x, y] = null;
            cell.Uninit();
        }

        //---------------------------------------------------------------------
        private void Parse(string mapText)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException on text that is not well-formed XML.
            doc.LoadXml(mapText);
            // The path is relative to the document, so the root element itself must be <map>.
            XmlNode map = doc.SelectSingleNode("map");
            if (map == null)
                throw new InvalidDataException("Map '" + Name + "': no <map> element");

            // A missing or non-numeric attribute becomes 0; a width or height of 0 leaves
            // BuildCells with an empty grid.
            Width = TileLayer.ParseInt(PropertyCollection.Attr(map, "width"), 0);
            Height = TileLayer.ParseInt(PropertyCollection.Attr(map, "height"), 0);
            TileWidth = TileLayer.ParseInt(PropertyCollection.Attr(map, "tilewidth"), 0);
            TileHeight = TileLayer.ParseInt(PropertyCollection.Attr(map, "tileheight"), 0);

            string orientation = PropertyCollection.Attr(map, "orientation");
            // Only the orthogonal layout is supported: other orientations are logged, and their
            // cells are still placed on a square grid.
            if (orientation != null && orientation != "orthogonal")
                Debug.LogWarning("Map '" + Name + "': orientation '" + orientation + "' is read as orthogonal");
            // A missing or unrecognised renderorder falls back to Right_Down, Tiled's default.
            switch (PropertyCollection.Attr(map, "renderorder"))
            {
                case "right-up": MapRenderOrder = RenderOrder.Right_Up; break;
                case "left-down": MapRenderOrder = RenderOrder.Left_Down; break;
                case "left-up": MapRenderOrder = RenderOrder.Left_Up; break;
                default: MapRenderOrder = RenderOrder.Right_Down; break;
            }

            XmlNode props = map.SelectSingleNode("properties");
            if (props != null)
                Properties = new PropertyCollection(props);

            // Tilesets must all be read before ReadLayers, because each TileLayer resolves its
            // gids through GetTileSetForGid while it parses.
            foreach (XmlNode ts in map.SelectNodes("tileset"))
                TileSets.Add(ReadTileSet(ts));

            ReadLayers(map);
        }

        private void ReadLayers(XmlNode parent)
        {
            // Element children are taken in document order. Group layers are searched recursively,
            // and objectgroup or imagelayer elements fall through and are skipped.
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                if (node.Name == "layer")
                    Layers.Add(new TileLayer(node, this));
                else if (node.Name == "group")
                    ReadLayers(node);
            }
        }

        private TileSet ReadTileSet(XmlNode node)
        {
            // With no firstgid attribute the tileset is treated as starting at gid 1.
            int firstGid = TileLayer.ParseInt(PropertyCollection.Attr(node, "firstgid"), 1);
            string source = PropertyCollection.Attr(node, "source");
            if (string.IsNullOrEmpty(source))
                return new TileSet(firstGid, node);

            // Only the bare file name is kept, because Resources.Load takes paths without
            // extensions. For example, "../tilesets/rocks.tsx" becomes "Levels/rocks" for a
            // data-only map.
            string path = MapsPath + "/" + Path.GetFileNameWithoutExtension(source);
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                // A missing file is logged and reading continues with the map's own tileset
                // element, which for an external tileset holds little more than firstgid and
                // source.
                Debug.LogError("Map '" + Name + "': tileset '" + path + "' not found");
                return new TileSet(firstGid, node);
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(asset.text);
            return new TileSet(firstGid, doc.SelectSingleNode("tileset"));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// One Cell for every spot of the grid, placed so that cell (x, y) is centred at
        /// (x * CELL_SIZE.x, -(y + 1) * CELL_SIZE.y) / 100, the spot MatchBoard.GetCellOnPoint maps
        /// back to it.
        /// </summary>
        private void BuildCells()
        {
            // Every spot gets a Cell, including spots that no layer covers.
            _cells = new Cell[Width, Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    GameObject go = new GameObject(_makeUnique ? string.Format("Cell_{0}_{1}", x, y) : "Cell");
                    go.transform.SetParent(MapObject.transform, false);
                    // The y coordinate is negated and offset by one row, so row 0 sits one cell
                    // height below the map origin and larger y goes further down, as rows do in
                    // Tiled.
                    go.transform.localPosition = new Vector3(x * MatchConsts.CELL_SIZE.x / 100f, -(y + 1) * MatchConsts.CELL_SIZE.y / 100f, 0f);
                    Cell cell = go.AddComponent<Cell>();
                    cell.BoardPos = new BoardPos(x, y);
                    _cells[x, y] = cell;
                }
            }

            // Marks cells whose chip a tile fixed explicitly (chip or nochip), so the random-chip
            // pass below leaves them alone.
            bool[,] fixedChip = new bool[Width, Height];
            // All area layers are read before any blocker or item layer, whatever their order in
            // the file, so blockers and items always override area settings. When two area layers
            // cover the same spot, the later one wins.
            foreach (Layer layer in Layers)
            {
                TileLayer tl = layer as TileLayer;
                if (tl == null)
                    continue;
                if (tl.Name == LAYER_HIDDEN_AREA || tl.NameWithoutIndex == LAYER_HIDDEN_AREA)
                    ReadAreaLayer(tl, -2, fixedChip);
                else if (tl.NameWithoutIndex == LAYER_MAIN || tl.NameWithoutIndex == LAYER_NEW)
                    ReadAreaLayer(tl, tl.Index, fixedChip);
            }
            // Second pass: blockers and items change cells that the area layers have already
            // typed.
            foreach (Layer layer in Layers)
            {
                TileLayer tl = layer as TileLayer;
                if (tl == null)
                    continue;
                if (tl.NameWithoutIndex == LAYER_BLOCKERS)
                    ReadBlockersLayer(tl);
                else if (tl.NameWithoutIndex == LAYER_ITEMS)
                    ReadItemsLayer(tl);
            }

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Cell cell = _cells[x, y];
                    // Only Normal and Obstacle cells without a fixed chip are given
                    // ChipAvailableValue, and only if CanHoldChip allows it. Crates and item rocks
                    // are excluded by their CellType.
                    if (cell.CanHoldChip() && !fixedChip[x, y] && (cell.CellType == CellType.CT_Normal || cell.CellType == CellType.CT_Obstacle))
                        cell.ChipType = MatchConsts.ChipAvailableValue;
                    // Visual objects are made only after every layer has been applied, so they
                    // show the final types; empty cells get no tile object.
                    if (cell.CellType != CellType.CT_Empty)
                        cell.UpdateTileObject();
                    // Ice is checked before chain, so a cell with both values only gets its ice
                    // object here.
                    if (cell.IsIce())
                        cell.UpdateIceObject(null, false);
                    else if (cell.IsChain())
                        cell.UpdateChainObject(null, false);
                    if (cell.IsChip())
                        cell.UpdateChipObject();
                }
            }
        }

        private void ReadAreaLayer(TileLayer layer, int areaIndex, bool[,] fixedChip)
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // A spot with no tile in this layer keeps whatever state the cell already has.
                    Tile t = layer.Tiles[x, y];
                    if (t == null)
                        continue;
                    Cell cell = _cells[x, y];
                    // Each tile resets the area, cell type and tile type before its properties
                    // apply, so a later area layer fully replaces an earlier one's type at that
                    // spot. Chip, ice and chain are only written when the tile has them.
                    cell.AreaIndex = areaIndex;
                    cell.CellType = CellType.CT_Normal;
                    cell.TileType = TileType.TT_Normal_2;
                    // A missing cell_type reads as normal. An unknown value matches no case and
                    // keeps the normal defaults set above.
                    switch (t.HasProperty("cell_type") ? t.GetPropertyAsString("cell_type") : "normal")
                    {
                        case "level": cell.TileType = TileType.TT_LevelTile; break;
                        case "dirt": cell.TileType = TileType.TT_Ground; break;
                        case "grass": cell.TileType = TileType.TT_Grass; break;
                        case "sand": cell.TileType = TileType.TT_Sand; break;
                        case "border":
                            cell.CellType = CellType.CT_Border;
                            cell.TileType = TileType.TT_None;
                            break;
                        case "empty":
                            cell.CellType = CellType.CT_Empty;
                            cell.TileType = TileType.TT_None;
                            // An empty cell leaves every area, whichever area layer it came from,
                            // with AreaIndex -1.
                            cell.AreaIndex = -1;
                            break;
                        case "obstacle": cell.CellType = CellType.CT_Obstacle; break;
                    }
                    if (t.HasProperty("chip"))
                    {
                        cell.ChipType = t.GetPropertyAsInt("chip");
                        fixedChip[x, y] = true;
                    }
                    // nochip is checked after chip, so a tile with both ends with ChipType -1;
                    // "true" and "1" count as set.
                    if (t.HasProperty("nochip") && t.GetPropertyAsBool("nochip"))
                    {
                        cell.ChipType = -1;
                        fixedChip[x, y] = true;
                    }
                    if (t.HasProperty("ice"))
                        cell.Ice = t.GetPropertyAsInt("ice");
                    if (t.HasProperty("chain"))
                        cell.Chain = t.GetPropertyAsInt("chain");
                }
            }
        }

        private void ReadBlockersLayer(TileLayer layer)
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Tile t = layer.Tiles[x, y];
                    if (t == null)
                        continue;
                    Cell cell = _cells[x, y];
                    // A missing cell_type gives an empty string, so no case matches, but the
                    // tile's ice and chain values still apply below.
                    switch (t.GetPropertyAsString("cell_type"))
                    {
                        case "crate":
                            // A special tile under the crate comes back when the crate goes.
                            if (cell.TileType > TileType.TT_Normal_2)
                            {
                                cell.ContainsUnderBlockerTile = true;
                                cell.UnderBlockerTileType = cell.TileType;
                            }
                            cell.CellType = CellType.CT_Crate;
                            cell.TileType = TileType.TT_Crate;
                            // The crate clears ChipType and disables the cell;
                            // ContainsUnderBlockerTile keeps the earlier special tile type.
                            cell.Enabled = false;
                            cell.ChipType = -1;
                            break;
                        // Ground and topground change only the tile type and remove the chip;
                        // CellType and AreaIndex stay as the area layer set them.
                        case "ground":
                            cell.TileType = TileType.TT_Dirt;
                            cell.ChipType = -1;
                            break;
                        case "topground":
                            cell.TileType = TileType.TT_TopDirt;
                            cell.ChipType = -1;
                            break;
                    }
                    if (t.HasProperty("ice"))
                        cell.Ice = t.GetPropertyAsInt("ice");
                    if (t.HasProperty("chain"))
                        cell.Chain = t.GetPropertyAsInt("chain");
                }
            }
        }

        private void ReadItemsLayer(TileLayer layer)
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Tile t = layer.Tiles[x, y];
                    // Only the presence of isRune is tested, so the property counts whatever value
                    // it has.
                    if (t == null || !t.HasProperty("isRune"))
                        continue;
                    Cell cell = _cells[x, y];
                    // Any chip, ice or chain set by an area layer for this spot is left as it was,
                    // apart from ChipType.
                    cell.CellType = CellType.CT_ItemInRock;
                    cell.TileType = TileType.TT_ItemRock;
                    cell.ChipType = -1;
                }
            }
        }
    }
}
