/*
 * Board of stacked cells: each grid point maps to an ordered list of cells, running from the first
 * added to the last. One constructor fills the grid at random; the other copies a Level's layers
 * and teleport cells and keeps its gem start points. Queries look up a point by coordinate
 * equality and return either copies of its cells, the first cell of a given type, or whether any
 * or every cell matches a set of types. AddCell and RemoveCell edit the lists, and AddCell hands
 * out increasing cell IDs.
 */
using System;
using System.Collections.Generic;

public class Field {
    public int Width { get; private set; }
    public int Height { get; private set; }
    public Level Level { get; private set; }
    public List<GamePoint> PregemsPos { get; private set; }
    public List<TeleportCell> TeleportCells { get; private set; }
    /// <summary>
    /// Keys rely on GamePoint's coordinate equality, so a fresh GamePoint with the same x and y
    /// finds the same list.
    /// </summary>
    private Dictionary<GamePoint, LinkedList<Cell>> _area = new Dictionary<GamePoint, LinkedList<Cell>>();
    private int cellId = 0;
    private System.Random _rand = new System.Random();

    
    public Field(int width, int height)
    {
        Width = width;
        Height = height;
        TeleportCells = new List<TeleportCell>();
        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                // Roll 0–99: 0–79 leaves only the empty floor, and each following block of five
                // adds a hole, a three-life brick, a cage or a one-life jelly after that floor.
                int value = _rand.Next(100);
                GamePoint point = new GamePoint(i, j);
                Cell cell = null;

                cell = new EmptyCell(point);
                AddCell(cell, point);

                if (80 <= value && value < 85)
                {
                    cell = new Hole(point);
                    AddCell(cell, point);
                }
                else if (85 <= value && value < 90)
                {
                    cell = new Brick(point, 3);
                    AddCell(cell, point);
                }
                else if (90 <= value && value < 95)
                {
                    cell = new Cage(point);
                    AddCell(cell, point);
                }
                else if (95 <= value && value < 100)
                {
                    cell = new Gelly(point, 1);
                    AddCell(cell, point);
                }
            }
        }
    }

    public Field(int width, int height, Level level)
    {
        Width = width;
        Height = height;
        this.Level = level;


        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j ++)
            {
                // Layers are read in order and each non-empty cell is copied, so the list order
                // follows the layer order.
                foreach (var layer in level.Layers)
                {
                    if (layer[i, j].cellType == Cell.CellType.Empty)
                    {
                        continue;
                    }
                    Cell cell = Cell.GenerateByAnotherCell(layer[i, j]);
                    AddCell(cell, cell.point);
                }
                
                // Holes get no empty floor; every other point ends with an EmptyCell as its last
                // entry.
                if (ContainInPoint(new GamePoint(i, j), Cell.CellType.Hole))
                {
                    continue;
                }

                AddCell(new EmptyCell(new GamePoint(i, j)), new GamePoint(i, j));
            }
                    
        }

        foreach (var cell in this.Level.TeleportCells.Values)
        {
            var tpCell = Cell.GenerateByAnotherCell(cell);
            this.AddCell(tpCell, tpCell.point);
            TeleportCells = new List<TeleportCell>(this.Level.TeleportCells.Values);
        }

        PregemsPos = level.Gems;

        // When the level has no teleport cells, the loop above never sets the list, so it starts
        // empty here.
        if (TeleportCells == null)
        {
            TeleportCells = new List<TeleportCell>();
        }
    }

    /// <summary>
    /// Returns a copy, so callers can add or remove cells while iterating the result; an unknown
    /// point yields an empty array.
    /// </summary>
    public Cell[] GetCells(GamePoint point)
    {
        LinkedList<Cell> cells;
        if (_area.TryGetValue(point, out cells))
        {
            if (cells == null)
            {
                return new Cell[0];
            }

            Cell[] tmpArray = new Cell[cells.Count];
            cells.CopyTo(tmpArray, 0);
            return tmpArray;
        }
        return new Cell[0];
    }

    public Cell GetCellByType(GamePoint point, Cell.CellType type)
    {
        LinkedList<Cell> cells;
        // Returns the first match in list order, or null when the point is unknown or holds no
        // cell of that type.
        if (_area.TryGetValue(point, out cells) && cells != null)
        {
            foreach (var cell in cells)
            {
                if (cell == null || cell.cellType != type)
                {
                    continue;
                }

                return cell;
            }
        }

        return null;
    }

    public bool AddCell(Cell cell, GamePoint point, bool setNewId = true, bool needAddFirst = false)
    {
        LinkedList<Cell> cells;
        if (!_area.TryGetValue(point, out cells))
        {
            cells = new LinkedList<Cell>();
            _area[point] = cells;
        }

        // Contains compares by reference, since Cell does not override Equals; adding the same
        // object twice returns false and keeps its ID.
        if (cells.Contains(cell))
        {
            return false;
        }

        if (needAddFirst)
        {
            cells.AddFirst(cell);
        }
        else
        {
            cells.AddLast(cell);
        }

        // With setNewId false, the cell keeps its current ID and the counter does not advance.
        cell.ID = setNewId ? cellId++ : cell.ID;
        return true;
    }

    public bool RemoveCell(Cell cell, GamePoint point)
    {
        LinkedList<Cell> cells;
        if (_area.TryGetValue(point, out cells))
        {
            // Removes by reference and leaves the point's list in place even when it becomes
            // empty.
            return cells.Remove(cell);
        }
        return false;
    }

    /// <summary>
    /// True when any cell at the point has any of the given types; false for an unknown point or
    /// when no types are passed.
    /// </summary>
    public bool ContainInPoint(GamePoint point, params Cell.CellType[] types)
    {
        LinkedList<Cell> cells;
        if (_area.TryGetValue(point, out cells))
        {
            foreach (var cell in cells)
            {
                foreach (var type in types)
                {
                    if (cell.cellType == type)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when every cell at the point is of a listed type: a point holding Empty and Jelly
    /// passes for (Empty, Jelly, EndCell), and adding a Brick there makes it fail. An unknown or
    /// empty point returns true.
    /// </summary>
    public bool ContainInPointOnly(GamePoint point, params Cell.CellType[] types)
    {
        LinkedList<Cell> cells;
        if (_area.TryGetValue(point, out cells))
        {
            foreach (var cell in cells)
            {
                bool typeFinded = false;
                foreach (var type in types)
                {
                    if (cell.cellType == type)
                    {
                        typeFinded = true;
                        break;
                    }
                }

                if (!typeFinded)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
