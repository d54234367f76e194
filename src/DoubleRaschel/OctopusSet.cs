using System.Collections.Generic;
using UnityEngine;

namespace DoubleRaschel
{
    /// <summary>
    /// The needle-cell grid of one face. The fabric repeats, so indices outside the grid wrap into
    /// it, and the real positions of a wrapped cell are shifted by the whole repeats.
    /// </summary>
    public class OctopusSet : MonoBehaviour
    {
        public int nWidth;
        public int nHeight;
        public int m_nBarMax;

        public int m_nHeadCount;
        public int m_nLegCount;
        public int m_nSLegCount;
        public int m_nMLegCount;

        public List<Octopus> octopusList = new List<Octopus>();

        float realDistX;
        float realDistY;

        /// <summary>
        /// Makes width x height cells, row by row, each at its grid place.
        /// </summary>
        public void Initialize(Project project, int width, int height, int barCount, float realDistX, float realDistY)
        {
            nWidth = width;
            nHeight = height;
            m_nBarMax = barCount;
            this.realDistX = realDistX;
            this.realDistY = realDistY;
            m_nHeadCount = m_nLegCount = m_nSLegCount = m_nMLegCount = 0;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Octopus octopus = new GameObject("Octopus").AddComponent<Octopus>();
                    octopus.transform.parent = transform;
                    octopus.posX = x * realDistX;
                    octopus.posY = y * realDistY;
                    octopusList.Add(octopus);
                }
            }
        }

        /// <summary>
        /// Wraps both indices into the grid: (12, 3) on a width of 10 gives (2, 3), and -1 gives the
        /// last row or column.
        /// </summary>
        public POINT ClipXY(int x, int y)
        {
            POINT point;
            point.x = Wrap(x, nWidth);
            point.y = Wrap(y, nHeight);
            return point;
        }

        static int Wrap(int i, int size)
        {
            i %= size;
            return i < 0 ? i + size : i;
        }

        /// <summary>
        /// The number of whole repeats by which i lies outside 0..size-1.
        /// </summary>
        static int Repeat(int i, int size)
        {
            return (i - Wrap(i, size)) / size;
        }

        public Octopus GetOctopus(int x, int y)
        {
            POINT point = ClipXY(x, y);
            return octopusList[point.y * nWidth + point.x];
        }

        public Octopus GetOctopus(POINT point)
        {
            return GetOctopus(point.x, point.y);
        }

        public float FindRealPosX(Octopus octopus, int x)
        {
            return octopus.posX + Repeat(x, nWidth) * nWidth * realDistX;
        }

        public float FindRealPosY(Octopus octopus, int y)
        {
            return octopus.posY + Repeat(y, nHeight) * nHeight * realDistY;
        }

        /// <summary>
        /// The middle of the real X of the nearest used cells to the left and to the right in the
        /// course, searched as far as the grid's width. A side with no used cell counts as the cell
        /// itself.
        /// </summary>
        public float FindMidPoint_X(Octopus octopus, int x, int y, Guidebar guidebar)
        {
            float left = FindRealPosX(octopus, x);
            float right = left;
            for (int d = 1; d <= nWidth; d++)
            {
                if (GetOctopus(x - d, y).used)
                {
                    left = FindRealPosX(GetOctopus(x - d, y), x - d);
                    break;
                }
            }
            for (int d = 1; d <= nWidth; d++)
            {
                if (GetOctopus(x + d, y).used)
                {
                    right = FindRealPosX(GetOctopus(x + d, y), x + d);
                    break;
                }
            }
            return (left + right) * 0.5f;
        }

        /// <summary>
        /// The same as FindMidPoint_X with the nearest used cells below and above in the column.
        /// </summary>
        public float FindMidPoint_Y(Octopus octopus, int x, int y, Guidebar guidebar)
        {
            float below = FindRealPosY(octopus, y);
            float above = below;
            for (int d = 1; d <= nHeight; d++)
            {
                if (GetOctopus(x, y - d).used)
                {
                    below = FindRealPosY(GetOctopus(x, y - d), y - d);
                    break;
                }
            }
            for (int d = 1; d <= nHeight; d++)
            {
                if (GetOctopus(x, y + d).used)
                {
                    above = FindRealPosY(GetOctopus(x, y + d), y + d);
                    break;
                }
            }
            return (below + above) * 0.5f;
        }

        /// <summary>
        /// Destroys the cells with their heads and legs and leaves an empty grid.
        /// </summary>
        public void Clear()
        {
            foreach (Octopus octopus in octopusList)
            {
                Destroy(octopus.gameObject);
            }
            octopusList.Clear();
            nWidth = nHeight = 0;
            m_nHeadCount = m_nLegCount = m_nSLegCount = m_nMLegCount = 0;
        }
    }
}
