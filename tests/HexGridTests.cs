/*
 * Exercises HexGrid with real cell objects. Grid() builds a cell prefab whose child tk2dSprite
 * draws from a collection of the given sprite names, and sets the grid's private fields while it
 * is inactive. Cells sit at row*(18,78)+column*(76,24) with z 900, and after building the grid
 * moves to minus half the offset of its far cell. Every sprite name ends in six digits read as
 * LeftUp, LeftDown, Down, RightDown, RightUp, Up. A digit is 1 where that neighbour exists and has
 * a different type, so in a 3x3 grid a lone road at (2,1) is road011110.
 */
using System.Collections.Generic;
using Host;
using TimeManagerEngine;
using UnityEngine;
using Xunit;

public class HexGridTests
{
    /// <summary>
    /// Offset added per row and per column; At() uses them to compute the expected local positions.
    /// </summary>
    private static readonly Vector3 Rows = new Vector3(18, 78, 0);
    private static readonly Vector3 Columns = new Vector3(76, 24, 0);

    public HexGridTests()
    {
        // Gives each test a fresh frame clock.
        Frames.Reset();
    }

    // The cell prefab carries its tile sprite on a child; the grid is built inactive, its fields set, then activated.
    private static HexGrid Grid(int rows, int columns, params string[] sprites)
    {
        // The prefab's sprite is on a child, so the tests can check that a painted cell updates
        // its own tile rather than another sprite.
        HexCell prefab = new GameObject("cell").AddComponent<HexCell>();
        GameObject tile = new GameObject("tile");
        tile.transform.parent = prefab.transform;
        tk2dSprite sprite = tile.AddComponent<tk2dSprite>();
        sprite.Collection = tk2dSpriteCollectionData.Create(sprites);
        Scenes.Set(prefab, "spriteTile", sprite);

        GameObject go = new GameObject("grid");
        // Kept inactive until the private fields are set, so the grid's start-up on activation
        // sees the prefab and sizes.
        go.SetActive(false);
        HexGrid grid = go.AddComponent<HexGrid>();
        Scenes.Set(grid, "cellPrefab", prefab);
        Scenes.Set(grid, "rowsCount", rows);
        Scenes.Set(grid, "columnsCount", columns);
        go.SetActive(true);
        return grid;
    }

    // The sprite name the cell's own tile shows, null when its renderer is hidden.
    private static string Shown(HexCell cell)
    {
        tk2dSprite sprite = cell.gameObject.GetComponentInChildren<tk2dSprite>();
        // A hidden renderer is reported as null, which is how grass cells appear.
        return sprite.GetComponent<Renderer>().enabled ? sprite.CurrentSprite.name : null;
    }

    private static Vector3 At(int row, int column)
    {
        Vector3 vec = row * Rows + column * Columns;
        vec.z = 900f;
        return vec;
    }

    [Fact]
    public void BuiltGrid_PaintedRoad_ShowsOnTheCellsOwnTile()
    {
        HexGrid grid = Grid(3, 3, "road111111");
        grid.BuildGrid();
        grid.GetCellByIndex(1, 1).SetCellType(HexCellType.kCell_Road);

        Assert.Equal("road111111", Shown(grid.GetCellByIndex(1, 1)));
    }

    [Fact]
    public void BuildGrid_PlacesParentsCentresAndLinksNeighbours()
    {
        HexGrid grid = Grid(3, 4, "road000000");
        grid.BuildGrid();

        Assert.Equal(12, grid.GetComponentsInChildren<HexCell>().Length);
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 4; c++)
            {
                HexCell cell = grid.GetCellByIndex(r, c);
                Assert.Equal((r, c), (cell.row, cell.column));
                Assert.Same(grid.transform, cell.transform.parent);
                Assert.Equal(At(r, c), cell.transform.localPosition);
            }
        }
        // For 3x4 the far cell (2,3) sits at (264,228), and the grid moves to minus half of that,
        // (-132,-114).
        Assert.Equal(new Vector3(-132f, -114f, 900f), grid.transform.position);

        // Up, RightUp, RightDown, Down, LeftDown, LeftUp; off the grid is null.
        HexCell[] expected = { grid.GetCellByIndex(2, 1), grid.GetCellByIndex(1, 2), grid.GetCellByIndex(0, 2),
            grid.GetCellByIndex(0, 1), grid.GetCellByIndex(1, 0), grid.GetCellByIndex(2, 0) };
        // Neighbour order is Up (r+1,c), RightUp (r,c+1), RightDown (r-1,c+1), Down (r-1,c),
        // LeftDown (r,c-1), LeftUp (r+1,c-1).
        Assert.Equal(expected, grid.GetCellByIndex(1, 1).NeighbourCells);
        Assert.Equal(new[] { grid.GetCellByIndex(1, 0), grid.GetCellByIndex(0, 1), null, null, null, null },
            grid.GetCellByIndex(0, 0).NeighbourCells);
    }

    [Fact]
    public void SetCellType_CodesDifferingNeighbours_UpdatesThemAndGrassHides()
    {
        HexGrid grid = Grid(3, 3, "road011110", "road111110", "road010110", "ground111111");
        grid.BuildGrid();
        HexCell top = grid.GetCellByIndex(2, 1);
        HexCell centre = grid.GetCellByIndex(1, 1);

        top.SetCellType(HexCellType.kCell_Road);
        Assert.Equal("road011110", Shown(top));

        centre.SetCellType(HexCellType.kCell_Road);
        // The centre's road neighbour Up is the same type, so its last digit is 0. The top cell's
        // Down digit drops to 0 as well, giving road010110.
        Assert.Equal("road111110", Shown(centre));
        Assert.Equal("road010110", Shown(top));

        centre.SetCellType(HexCellType.kCell_Ground);
        // Ground differs from both road and grass, so all six of its digits are 1. The top cell's
        // Down digit goes back to 1.
        Assert.Equal("ground111111", Shown(centre));
        Assert.Equal("road011110", Shown(top));

        top.SetCellType(HexCellType.kCell_Grass);
        Assert.Null(Shown(top));
    }

    [Fact]
    public void SameSpriteBesideANeighbour_ShowsTheSecondVariant()
    {
        // road110011 and road110111 are the codes shown while the column is only partly painted.
        HexGrid grid = Grid(4, 3, "road110011", "road110111", "road110010", "road110110", "road110110_2", "road010110");
        grid.BuildGrid();
        for (int r = 0; r < 4; r++)
        {
            grid.GetCellByIndex(r, 1).SetCellType(HexCellType.kCell_Road);
        }

        Assert.Equal("road110010", Shown(grid.GetCellByIndex(0, 1)));
        Assert.Equal("road110110", Shown(grid.GetCellByIndex(1, 1)));
        // Cell (2,1) has the same code as (1,1) just below it, so it takes the "_2" variant of
        // that sprite.
        Assert.Equal("road110110_2", Shown(grid.GetCellByIndex(2, 1)));
        Assert.Equal("road010110", Shown(grid.GetCellByIndex(3, 1)));
    }

    [Fact]
    public void LoadData_PlacesTilesWithTheirTypesAndCodes()
    {
        HexGrid grid = Grid(3, 4, "road000000", "water001001");
        grid.LoadData(new List<LDGridCell> {
            new LDGridCell { index_i = 0, index_j = 0, cell_type = HexCellType.kCell_Road, cell_index = 0 },
            new LDGridCell { index_i = 2, index_j = 1, cell_type = HexCellType.kCell_Water, cell_index = 1001 },
            new LDGridCell { index_i = 1, index_j = 3, cell_type = HexCellType.kCell_Grass, cell_index = 0 } });

        HexCell[] tiles = grid.GetComponentsInChildren<HexCell>();
        Assert.Equal(3, tiles.Length);
        // Cell (2,1) is placed at 2*(18,78)+(76,24) = (112,180).
        Assert.Equal(new Vector3(112f, 180f, 900f), tiles[1].transform.localPosition);
        Assert.Equal(At(1, 3), tiles[2].transform.localPosition);
        Assert.Equal((2, 1, HexCellType.kCell_Water, 1001), (tiles[1].row, tiles[1].column, tiles[1].CellType, tiles[1].CellTileIndex));
        Assert.Equal("road000000", Shown(tiles[0]));
        Assert.Equal("water001001", Shown(tiles[1]));
        // The grass tile is hidden and Water keeps its given tile index 1001.
        Assert.Null(Shown(tiles[2]));
        // The grid is still centred on the full 3x4 size even though only three tiles were loaded.
        Assert.Equal(new Vector3(-132f, -114f, 900f), grid.transform.position);
    }

    [Fact]
    public void LoadedGrid_LinksItsCells_SoPaintingUpdatesTheNeighbours()
    {
        HexGrid grid = Grid(2, 2, "road000011", "road000110", "road000010");
        var data = new List<LDGridCell>();
        for (int r = 0; r < 2; r++)
        {
            for (int c = 0; c < 2; c++)
            {
                data.Add(new LDGridCell { index_i = r, index_j = c, cell_type = HexCellType.kCell_Grass });
            }
        }
        grid.LoadData(data);

        // In a 2x2 grid of grass, (0,0) has only its Up and RightUp neighbours, so it codes
        // 000011.
        grid.GetCellByIndex(0, 0).SetCellType(HexCellType.kCell_Road);
        Assert.Equal("road000011", Shown(grid.GetCellByIndex(0, 0)));
        grid.GetCellByIndex(1, 0).SetCellType(HexCellType.kCell_Road);
        Assert.Equal("road000110", Shown(grid.GetCellByIndex(1, 0)));
        // Painting (1,0) above it makes (0,0)'s Up digit 0, which shows the loaded cells were
        // linked.
        Assert.Equal("road000010", Shown(grid.GetCellByIndex(0, 0)));
    }

    [Fact]
    public void ClearAll_TurnsCellsToGrass_RemoveGrid_DestroysThem()
    {
        HexGrid grid = Grid(2, 2, "road000011");
        grid.BuildGrid();
        HexCell cell = grid.GetCellByIndex(0, 0);
        cell.SetCellType(HexCellType.kCell_Road);
        Assert.Equal("road000011", Shown(cell));

        grid.ClearAll();
        foreach (HexCell c in grid.GetComponentsInChildren<HexCell>())
        {
            Assert.Equal((0, 0), (c.CellType, c.CellTileIndex));
            Assert.Null(Shown(c));
        }

        grid.RemoveGrid();
        Assert.Empty(grid.GetComponentsInChildren<HexCell>());
        // cell == null goes through UnityEngine.Object's equality, which reports a destroyed
        // object as null.
        Assert.True(cell == null);
        // Removing the grid also returns it to x and y 0, keeping z 900.
        Assert.Equal(new Vector3(0f, 0f, 900f), grid.transform.position);
    }
}
