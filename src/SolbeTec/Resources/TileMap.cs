using System.Collections.Generic;

namespace SolbeTec.Resources
{
    /// <summary>
    /// A grid of tiles; it is stored as its width, height and row-major list of tiles.
    /// </summary>
    public class TileMap
    {
        public int width;
        public int height;
        public List<int> tiles = new List<int>();

        /// <summary>
        /// The tiles by row and column; not stored, built after loading.
        /// </summary>
        public int[,] grid;

        public void AfterCreationByGMSCSerialiser()
        {
            grid = new int[height, width];
            for (int row = 0; row < height; ++row)
            {
                for (int column = 0; column < width; ++column)
                {
                    grid[row, column] = tiles[row * width + column];
                }
            }
        }
    }
}
