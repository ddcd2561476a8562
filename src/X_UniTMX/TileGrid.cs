/*
 * The tiles of a tile layer, Width by Height, indexed [x, y] with y going down as in Tiled. An
 * empty spot, or one off the grid, reads as null.
 */
namespace X_UniTMX
{
    public class TileGrid
    {
        private Tile[,] _tiles;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public TileGrid(int width, int height)
        {
            Width = width;
            Height = height;
            _tiles = new Tile[width, height];
        }

        public Tile this[int x, int y]
        {
            get
            {
                if (x < 0 || y < 0 || x >= Width || y >= Height)
                    return null;
                return _tiles[x, y];
            }
            set
            {
                if (x < 0 || y < 0 || x >= Width || y >= Height)
                    return;
                _tiles[x, y] = value;
            }
        }
    }
}
