/*
 * Draws one hex map cell and picks its tile sprite from its own type and from which of its six
 * neighbours have a different type. HexGrid creates the cell, sets row and column, and then calls
 * CalculateNeighbourCells. That method asks HexGrid for the six surrounding cells, which are null
 * at the grid edge or at an empty slot. SetCellType recomputes the tile index and, when it
 * changes, recomputes the neighbours too, so the neighbours must be linked before it is called.
 * SetCellTile turns type and index into a sprite name, and SetCellTileSprite uses a '_2' variant
 * when a neighbour already shows the same sprite.
 */
namespace TimeManagerEngine {
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

    public class HexCell : MonoBehaviour{
        // Serialized
        [SerializeField] private tk2dBaseSprite      spriteTile;
        // publics

        [HideInInspector]
        public int row;
		[HideInInspector]
		public int column;

        ///////////////////////////////////////
        // private
        ///////////////////////////////////////
        private int cellTileIndex;
        private int cellType;
        /// <summary>
        /// After CalculateNeighbourCells this holds six entries whose positions are the
        /// HexCellNeighbour slots: entry 0 (row + 1) is read as Up and entry 3 (row - 1) as Down.
        /// An entry is null where HexGrid has no cell.
        /// </summary>
        private List<HexCell> neighbourCells = new List<HexCell>();

        ///////////////////////////////////////
        // setter/getter
        ///////////////////////////////////////
        public int CellTileIndex {
            get { return cellTileIndex;  }
            // Setting the index redraws at once but takes the value as given: nothing is
            // recomputed from neighbours and no neighbour is touched, so saved indices can be
            // restored as they were.
            set {
                cellTileIndex = value;
                SetCellTile();
            }
        }

        public int CellType {
            get { return cellType;  }
            // Only stores the type: the sprite is not redrawn and neighbours are not updated,
            // unlike SetCellType.
            set {
                cellType = value;
            }
        }

        public List<HexCell> NeighbourCells {
            get {
                return neighbourCells;
            }
        }

        /// <summary>
        /// Appends the six axial neighbours in slot order, going round the cell as (row, column)
        /// offsets (+1,0), (0,+1), (-1,+1), (-1,0), (0,-1), (+1,-1).
        /// </summary>
        public void CalculateNeighbourCells() {
            neighbourCells.Add( HexGrid.I.GetCellByIndex(row + 1, column + 0) );
            neighbourCells.Add( HexGrid.I.GetCellByIndex(row + 0, column + 1) );
            neighbourCells.Add( HexGrid.I.GetCellByIndex(row - 1, column + 1) );
            neighbourCells.Add( HexGrid.I.GetCellByIndex(row - 1, column + 0) );
            neighbourCells.Add( HexGrid.I.GetCellByIndex(row + 0, column - 1) );
            neighbourCells.Add( HexGrid.I.GetCellByIndex(row + 1, column - 1) );
        }

        /// <summary>
        /// Использовать для обновления типа ячейки
        /// </summary>
        public void SetCellType(int val) {
            cellType = val;
            // The six neighbour entries must already exist, since UpdateCellTile reads them by
            // slot.
            UpdateCellTile();
        }

        ///////////////////////////////////////
		// private
		///////////////////////////////////////
		private void UpdateCellTile(HexCell excludeNeighbour = null) {
            // Builds a decimal mask in which each neighbour of a different type adds its own
            // digit, and a null neighbour counts as matching. Example: if only Up and Down differ,
            // the index is 1 + 1000 = 1001.
            int previousTileIndex = cellTileIndex;
            int tileIndex = 0;

            if(neighbourCells[HexCellNeighbour.kNeighbour_Up] != null && neighbourCells[HexCellNeighbour.kNeighbour_Up].CellType != CellType) {
                tileIndex += HexCellTileIndex.kIndex_Up;
            }
            if(neighbourCells[HexCellNeighbour.kNeighbour_RightUp] != null && neighbourCells[HexCellNeighbour.kNeighbour_RightUp].CellType != CellType) {
                tileIndex += HexCellTileIndex.kIndex_RightUp;
            }
            if(neighbourCells[HexCellNeighbour.kNeighbour_RightDown] != null && neighbourCells[HexCellNeighbour.kNeighbour_RightDown].CellType != CellType) {
                tileIndex += HexCellTileIndex.kIndex_RightDown;
            }
            if(neighbourCells[HexCellNeighbour.kNeighbour_Down] != null && neighbourCells[HexCellNeighbour.kNeighbour_Down].CellType != CellType) {
                tileIndex += HexCellTileIndex.kIndex_Down;
            }
            if(neighbourCells[HexCellNeighbour.kNeighbour_LeftDown] != null && neighbourCells[HexCellNeighbour.kNeighbour_LeftDown].CellType != CellType) {
                tileIndex += HexCellTileIndex.kIndex_LeftDown;
            }
            if(neighbourCells[HexCellNeighbour.kNeighbour_LeftUp] != null && neighbourCells[HexCellNeighbour.kNeighbour_LeftUp].CellType != CellType) {
                tileIndex += HexCellTileIndex.kIndex_LeftUp;
            }

            cellTileIndex = tileIndex;
            SetCellTile();

            // Neighbours are recomputed only when this cell's index changed, and the calling cell
            // is skipped through excludeNeighbour. The spread stops at any cell whose recomputed
            // index comes out the same.
            if(tileIndex != previousTileIndex) {
                foreach(HexCell neighbourCell in neighbourCells) {
                    if(neighbourCell != null && neighbourCell != excludeNeighbour) {
                        neighbourCell.UpdateCellTile(this);
                    }
                }
            }
		}

        private void SetCellTile() {
            // Grass and any unlisted type keep the empty name, which hides the renderer. D6 pads
            // the index to six digits, so index 1001 on a road cell becomes road001001.
            string tileName = string.Empty;
            switch(cellType) {
                case HexCellType.kCell_Road:
                    tileName = "road" + cellTileIndex.ToString("D6");
                break;
                
                case HexCellType.kCell_Water:
                    tileName = "water" + cellTileIndex.ToString("D6");
                break;
                
                case HexCellType.kCell_Ground:
                    tileName = "ground" + cellTileIndex.ToString("D6");
                break;
                
                default: break;
            }
            SetCellTileSprite(tileName);
        }

		private void SetCellTileSprite(string spriteName) {
			if(!string.IsNullOrEmpty(spriteName)) {
                spriteTile.GetComponent<Renderer>().enabled = true;
                int duplicateId = -1;
                int id = spriteTile.Collection.GetSpriteIdByName(spriteName);
                // If any neighbour already shows this exact sprite id, the '_2' name is looked up
                // and used whenever that lookup gives anything but -1. Otherwise the base name is
                // set.
                if(neighbourCells.Any(a => a!= null && a.spriteTile != null && a.spriteTile.spriteId == id)){
                    duplicateId = spriteTile.Collection.GetSpriteIdByName(spriteName + "_2");
                }
                if(duplicateId != -1){
                    spriteTile.SetSprite(duplicateId);
                }else{
                    spriteTile.SetSprite(spriteName);
                }
			} else {
                spriteTile.GetComponent<Renderer>().enabled = false;
			}
		}
	}
}
