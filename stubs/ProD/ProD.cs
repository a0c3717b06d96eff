/*
 * Plain stand-in for the ProD map-generation package: Address, and Methods working on one grid of cell-type
 * numbers, grid[x, y], that the caller sizes and fills first. How the stand-in reads the arguments:
 *  - AddNoise_III(type, count, border): sets `count` random cells, at least `border` cells in from the edge, to type.
 *  - Elongate(type, min, max, anyDirection): each cell of type, as the grid was before the call, grows into a run of
 *    min..max cells of type in a random direction: any of the four when the flag is true, east or west when false.
 *  - SetCellsOfTypeAToB(a, b): every cell of type a becomes b.
 *  - FrameMap(type, width): the outer `width` rings of cells become type.
 */
using UnityEngine;

namespace ProD
{
    public struct Address
    {
        public int x;
        public int y;

        public Address(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Methods
    {
        public static int[,] grid;

        static int Width
        {
            get { return grid.GetLength(0); }
        }

        static int Height
        {
            get { return grid.GetLength(1); }
        }

        public static void AddNoise_III(int type, int count, int border)
        {
            for (int i = 0; i < count; i++)
            {
                grid[Random.Range(border, Width - border), Random.Range(border, Height - border)] = type;
            }
        }

        public static void Elongate(int type, int min, int max, bool anyDirection)
        {
            int[,] before = (int[,])grid.Clone();
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (before[x, y] != type)
                    {
                        continue;
                    }
                    int dir = Random.Range(0, anyDirection ? 4 : 2);
                    int dx = dir == 0 ? 1 : (dir == 1 ? -1 : 0);
                    int dy = dir == 2 ? 1 : (dir == 3 ? -1 : 0);
                    int length = Random.Range(min, max + 1);
                    for (int step = 1; step < length; step++)
                    {
                        int cx = x + dx * step;
                        int cy = y + dy * step;
                        if (cx >= 0 && cy >= 0 && cx < Width && cy < Height)
                        {
                            grid[cx, cy] = type;
                        }
                    }
                }
            }
        }

        public static void SetCellsOfTypeAToB(int typeA, int typeB)
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (grid[x, y] == typeA)
                    {
                        grid[x, y] = typeB;
                    }
                }
            }
        }

        public static void FrameMap(int type, int width)
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (x < width || y < width || x >= Width - width || y >= Height - width)
                    {
                        grid[x, y] = type;
                    }
                }
            }
        }
    }
}
