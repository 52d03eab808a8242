/*
 * Holds the cell constants and HexGrid, the scene-local singleton that owns a rows-by-columns
 * table of HexCell objects. BuildGrid fills every slot with a new cell, while LoadData fills only
 * the slots named in saved data and leaves the rest null. Both then link each cell to its
 * neighbours through GetCellByIndex, which is why the table must be complete first. After linking,
 * both shift the grid's own transform to centre it. RemoveGrid destroys the cell objects, and
 * ClearAll turns every cell back to grass with tile index 0.
 */
namespace TimeManagerEngine {
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Type 0 (grass) has no case in HexCell.SetCellTile, so grass cells get no sprite name and
    /// their renderer is hidden.
    /// </summary>
    public class HexCellType {
        public const int kCell_Grass  = 0;
        public const int kCell_Road   = 1;
        public const int kCell_Water  = 2;
        public const int kCell_Ground = 3;
        public const int kCellTypesNum  = 4;
    }

    public class HexCellNeighbour {
        /// <summary>
        /// Up has no initializer and so is 0; slots 0 to 5 match the order in which
        /// HexCell.CalculateNeighbourCells appends neighbours.
        /// </summary>
        public static int kNeighbour_Up;
        public static int kNeighbour_RightUp   = 1;
        public static int kNeighbour_RightDown = 2;
        public static int kNeighbour_Down      = 3;
        public static int kNeighbour_LeftDown  = 4;
        public static int kNeighbour_LeftUp    = 5;
        public static int kNeighbourNum      = 6;
    }

    public class HexCellTileIndex {
        /// <summary>
        /// Each direction owns one decimal digit, so a six-digit index reads from the left as
        /// LeftUp, LeftDown, Down, RightDown, RightUp, Up. For instance, 11011 is Up + RightUp +
        /// Down + LeftDown.
        /// </summary>
        public static int kIndex_Up        = 1;
        public static int kIndex_RightUp   = 10;
        public static int kIndex_RightDown = 100;
        public static int kIndex_Down      = 1000;
        public static int kIndex_LeftDown  = 10000;
        public static int kIndex_LeftUp    = 100000;
        public static List<int> IndicesWithMultipleSprites = new List<int>() { 
            11011, 
            101101, 
            110110
        };
    }

    public class HexGridData {
        
    }

    public class HexGrid : wqLocalSingletonBehaviour<HexGrid> {
        [SerializeField] private HexCell                    cellPrefab;

        /// <summary>
        /// These loop counters are shared by every method of the class, so a loop over them must
        /// not call another method that also loops with them.
        /// </summary>
        private int                             i;
        private int                             j;

        /// <summary>
        /// Both bound the table and GetCellByIndex; every loaded index_i must be below rowsCount
        /// and every index_j below columnsCount.
        /// </summary>
        [SerializeField] private int                            rowsCount = 34;
        [SerializeField] private int                            columnsCount = 45;
        /// <summary>
        /// A cell at (row, column) is placed at row * rowsOffset + column * columnsOffset, with z
        /// forced to 900. With these defaults, cell (1, 2) lands at (170, 126).
        /// </summary>
        [SerializeField] private Vector3                        rowsOffset = new Vector3(18, 78, 0);
        [SerializeField] private Vector3                        columnsOffset = new Vector3(76, 24, 0);
        private List<List<HexCell>>             cells = new List<List<HexCell>>();

        public void BuildGrid() {
            Vector3 vec;
            // Clearing drops references only; cell objects from an earlier build stay as children
            // until RemoveGrid destroys them.
            cells.Clear();
            for(i = 0; i < rowsCount; i++) {
                cells.Add(new List<HexCell>());
                for(j = 0; j < columnsCount; j++) {
                    vec = i * rowsOffset + j * columnsOffset;
                    vec.z = 900f;
                    HexCell tile = Instantiate(cellPrefab);
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.position = vec;
                    tile.row = i;
                    tile.column = j;
                    cells[i].Add(tile);
                }
            }
            CalculateNeigbours();

            // The far corner is (rowsCount - 1) * rowsOffset + (columnsCount - 1) * columnsOffset;
            // with the defaults that is (3938, 3630), so the holder moves to (-1969, -1815). Cells
            // were placed in world space first, so from a holder at x = y = 0, as RemoveGrid
            // leaves it, this puts the grid's midpoint at the origin.
            vec = (rowsCount - 1) * rowsOffset + (columnsCount - 1) * columnsOffset;
            vec /= -2f;
            vec.z = 900f;
            this.transform.position = vec;
        }

        #region neigbor cells calculation
        private void CalculateNeigbours() {
            for(i = 0; i < rowsCount; i++) {
                for(j = 0; j < columnsCount; j++) {
                    // Cells that loaded data leaves out stay null.
                    if(cells[i][j] != null) {
                        cells[i][j].CalculateNeighbourCells();
                    }
                }
			}
		}
        #endregion
        
        /// <summary>
        /// Gives null outside the table, so edge cells get null neighbours. It also gives null
        /// inside the table for slots that LoadData left empty.
        /// </summary>
        public HexCell GetCellByIndex(int row, int column) {
            if(row >= 0 && row < rowsCount && column >= 0 && column < columnsCount) {
                return cells[row][column];
            }
            return null;
        }


        public void RemoveGrid() {
            // DestroyImmediate also works in edit mode. The cells table keeps its old entries
            // until BuildGrid or LoadData clears it.
            HexCell[] components = this.gameObject.GetComponentsInChildren<HexCell>();
            for(i = 0; i < components.Length; ++i) {
                DestroyImmediate(components[i].gameObject);
            }
            this.transform.position = new Vector3(0f, 0f, 900f);
        }

        public void ClearAll() {
            // The loops assume a full rowsCount by columnsCount table, which both builders create.
            // The type is set through the plain property, so no neighbour is recomputed, and
            // setting index 0 redraws the cell as grass, which hides it.
            if(cells.Count > 0) {
                for(i = 0; i < rowsCount; i++) {
                    for(j = 0; j < columnsCount; j++) {
                        if(cells[i][j] != null) {
                            cells[i][j].CellType = HexCellType.kCell_Grass;
                            cells[i][j].CellTileIndex = 0;
                        }
                    }
                }
            }
        }

        public void LoadData(List<LDGridCell> grid_cells ) {
            // Without a prefab nothing changes, including the current table.
            if(cellPrefab == null)
                return;

            Vector3 vec;
            cells.Clear();
            for(i = 0; i < rowsCount; i++) {
                // Each row starts as columnsCount nulls, so cells can be put into any slot by
                // index, in any order.
                cells.Add(new List<HexCell>(new HexCell[columnsCount]));
            }
            for(i = 0; i < grid_cells.Count; ++i) {
                LDGridCell cell = grid_cells[i];
                vec = cell.index_i * rowsOffset + cell.index_j * columnsOffset;
                vec.z = 900f;
                HexCell tile = Instantiate(cellPrefab);
                tile.transform.parent = this.gameObject.transform;
                tile.transform.position = vec;
                tile.row = cell.index_i;
                tile.column = cell.index_j;
                // Type goes in before index because the index setter redraws with the current
                // type. Neighbours are not linked yet, so the '_2' duplicate check finds nothing
                // during loading.
                tile.CellType = cell.cell_type;
                tile.CellTileIndex = cell.cell_index;
                // A repeated coordinate replaces the table entry, while the earlier instance stays
                // in the hierarchy.
                cells[cell.index_i][cell.index_j] = tile;
            }
            CalculateNeigbours();

            vec = (rowsCount - 1) * rowsOffset + (columnsCount - 1) * columnsOffset;
            vec /= -2f;
            vec.z = 900f;
            this.transform.position = vec;
        }
    }

}
