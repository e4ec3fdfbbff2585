// Working replacement for the SimplePF2D package: a shortest 4-neighbour path search over the
// cells of the "Nav" tilemap under the grid object. A cell is blocked while Nav holds a tile there
// or SetNavTileBlocked marked it; z is ignored.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace SimplePF2D
{
    public class SimplePathFinding2D : MonoBehaviour
    {
        readonly HashSet<Vector3Int> blockedCells = new HashSet<Vector3Int>();

        internal Tilemap NavMap => transform.Find("Nav").GetComponent<Tilemap>();

        public void SetNavTileBlocked(Vector3Int cell, bool isBlocked)
        {
            Vector3Int flat = new Vector3Int(cell.x, cell.y, 0);
            if (isBlocked) blockedCells.Add(flat);
            else blockedCells.Remove(flat);
        }

        internal bool IsBlocked(Vector3Int cell) => blockedCells.Contains(cell) || NavMap.HasColumn(cell.x, cell.y);

        internal bool IsOnGrid(Vector3Int cell)
        {
            BoundsInt bounds = NavMap.cellBounds;
            return cell.x >= bounds.min.x && cell.x < bounds.max.x && cell.y >= bounds.min.y && cell.y < bounds.max.y;
        }
    }

    public class Path
    {
        static readonly Vector3Int[] steps = { new Vector3Int(1, 0, 0), new Vector3Int(-1, 0, 0), new Vector3Int(0, 1, 0), new Vector3Int(0, -1, 0) };

        readonly SimplePathFinding2D grid;
        List<Vector3Int> points = new List<Vector3Int>();
        int nextIndex;
        bool generated;

        public Path(SimplePathFinding2D grid) { this.grid = grid; }

        /// <summary>
        /// Finds a shortest path at once; false when start or end is off the grid, or the end is
        /// blocked or cut off. isAddBlockedNodesAsWalkable opens blocked cells; isMaxDistance goes
        /// to the reachable cell nearest an unreachable end.
        /// </summary>
        public bool CreatePath(Vector3 startWorld, Vector3 endWorld, bool isAddBlockedNodesAsWalkable = false, bool isMaxDistance = false)
        {
            Reset();
            Tilemap nav = grid.NavMap;
            Vector3Int start = nav.WorldToCell(startWorld), end = nav.WorldToCell(endWorld);
            start.z = 0;
            end.z = 0;
            if (!grid.IsOnGrid(start) || !grid.IsOnGrid(end)) return false;

            Dictionary<Vector3Int, Vector3Int> cameFrom = new Dictionary<Vector3Int, Vector3Int> { [start] = start };
            Queue<Vector3Int> open = new Queue<Vector3Int>();
            open.Enqueue(start);
            Vector3Int best = start;
            while (open.Count > 0 && best != end)
            {
                Vector3Int cell = open.Dequeue();
                if ((end - cell).magnitude < (end - best).magnitude) best = cell;
                foreach (Vector3Int step in steps)
                {
                    Vector3Int next = cell + step;
                    if (cameFrom.ContainsKey(next) || !grid.IsOnGrid(next) || (!isAddBlockedNodesAsWalkable && grid.IsBlocked(next))) continue;
                    cameFrom[next] = cell;
                    open.Enqueue(next);
                    if (next == end) best = end;
                }
            }
            if (best != end && !isMaxDistance) return false;

            for (Vector3Int cell = best; cell != start; cell = cameFrom[cell]) points.Insert(0, cell);
            points.Insert(0, start);
            nextIndex = 1;
            generated = true;
            return true;
        }

        public bool IsGenerated() => generated;

        /// <summary>The path's cells, start to end.</summary>
        public List<Vector3Int> GetPathPointList() => points;

        /// <summary>The world position of each cell after the start in turn; false when none is left.</summary>
        public bool GetNextPoint(ref Vector3 point)
        {
            if (!generated || nextIndex >= points.Count) return false;
            point = grid.NavMap.CellToWorld(points[nextIndex++]);
            return true;
        }

        public void Reset()
        {
            generated = false;
            points = new List<Vector3Int>();
            nextIndex = 0;
        }
    }
}
