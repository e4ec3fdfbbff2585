// Stand-in for Unity's Grid and the Tilemaps package (Tilemap, tiles, TilemapRenderer,
// TilemapCollider2D): tiles kept by cell in a plain square layout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Cells of cellSize (1,1,1) centred on CellToWorld; WorldToCell rounds each axis.</summary>
    public class Grid : Behaviour
    {
        public Vector3 cellSize = new Vector3(1, 1, 1);

        public Vector3 CellToWorld(Vector3Int cell) =>
            transform.position + new Vector3(cell.x * cellSize.x, cell.y * cellSize.y, cell.z * cellSize.z);

        public Vector3Int WorldToCell(Vector3 position)
        {
            Vector3 p = position - transform.position;
            // Rounds where Unity's Grid floors, so a cell spans half a cell either side of its
            // CellToWorld point rather than starting there; the transform's rotation and scale,
            // which Unity applies, are ignored here.
            return new Vector3Int(Mathf.RoundToInt(p.x / cellSize.x), Mathf.RoundToInt(p.y / cellSize.y), Mathf.RoundToInt(p.z / cellSize.z));
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    public class AnimatedTile : TileBase { }

    public class Tilemap : Behaviour
    {
        public enum Orientation { XY, XZ }

        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        BoundsInt bounds;

        public Vector3 tileAnchor = new Vector3(0.5f, 0.5f, 0);
        public Orientation orientation;

        /// <summary>The box of every cell ever given a tile, with cell (0,0,0); it never shrinks.</summary>
        public BoundsInt cellBounds => bounds;
        public Vector3Int origin => bounds.position;
        public Vector3Int size => bounds.size;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                tiles.Remove(position);
                return;
            }
            tiles[position] = tile;
            Vector3Int min = bounds.min, max = bounds.max;
            min = new Vector3Int(Math.Min(min.x, position.x), Math.Min(min.y, position.y), Math.Min(min.z, position.z));
            max = new Vector3Int(Math.Max(max.x, position.x + 1), Math.Max(max.y, position.y + 1), Math.Max(max.z, position.z + 1));
            bounds = new BoundsInt(min, max - min);
        }

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;

        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;

        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);

        internal bool HasColumn(int x, int y)
        {
            for (int z = bounds.min.z; z < bounds.max.z; z++)
                if (tiles.ContainsKey(new Vector3Int(x, y, z))) return true;
            return false;
        }

        Grid LayoutGrid()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Grid grid = t.GetComponent<Grid>();
                if (grid != null) return grid;
            }
            return null;
        }

        public Vector3Int WorldToCell(Vector3 position)
        {
            Grid grid = LayoutGrid();
            return grid != null ? grid.WorldToCell(position) : new Vector3Int(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y), Mathf.RoundToInt(position.z));
        }

        public Vector3 CellToWorld(Vector3Int cell)
        {
            Grid grid = LayoutGrid();
            return grid != null ? grid.CellToWorld(cell) : (Vector3)cell;
        }
    }

    public class TilemapRenderer : Component
    {
        public enum Mode { Chunk, Individual }

        public string sortingLayerName = "Default";
        public Mode mode;
        public int sortingOrder;
    }

    /// <summary>Covers each cell column (x, y) where its tilemap holds a tile at any z; when
    /// usedByComposite, it counts only through the CompositeCollider2D beside it.</summary>
    public class TilemapCollider2D : Collider2D
    {
        public bool usedByComposite;

        /// <summary>
        /// Unity shapes this collider from each tile's collider type and sprite; here any tile at
        /// any z fills its whole cell.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            Tilemap tilemap = GetComponent<Tilemap>();
            Vector3Int cell = tilemap.WorldToCell(point);
            return tilemap.HasColumn(cell.x, cell.y);
        }
    }
}
