/*
 * Base for the board's cell kinds: it holds the type, position, lives and destroyed/shocked flags,
 * plus a factory that builds the matching subclass from a type code. Subclasses answer weak and
 * strong explosions with a CellExplosion and use the shared unite-group field to react at most
 * once per group. Field copies level cells through GenerateByAnotherCell, which builds a fresh
 * instance by type and then copies the lives and the teleport target.
 */
using UnityEngine;
using System;

public abstract class Cell
{
    /// <summary>
    /// Codes are stored as bytes; Empty is 255, while the others run from 0 to 13.
    /// </summary>
    public enum CellType : byte
    {
        Empty = 255,
        Hole = 0,
        Brick = 1,
        Cage = 2,
        Jelly = 3,
        Wall = 4,
        Brick2 = 5,
        Brick3 = 6,
        Gelly2 = 7,
        Gelly3 = 8,
        Lava = 9,
        Jumper = 10,
        EndCell = 11,
        StartCell = 12,
        TeleportCell = 13
    }

    public static int CELL_BASIC_POINTS = 0;

    public int ID = 0;
    public CellType cellType { get; protected set; }
    public GamePoint point { get; set; }
    public int livesCount { get; protected set; }
    public bool IsDestroyed { get; protected set; }
    public bool IsShocked { get; protected set; }

    /// <summary>
    /// A single generator shared by every cell, which subclasses reach through RAND.
    /// </summary>
    private static System.Random _RAND = new System.Random();
    protected static System.Random RAND
    {
        get
        {
            return _RAND;
        }
    }

    protected Cell(CellType cellType, GamePoint point, int livesCount) {
        this.cellType = cellType;
        this.point = point;
        this.livesCount = livesCount;
    }

    /// <summary>
    /// Each type owns a block of 100 indices: Wall (4) gives 400, and subclasses add lives on top.
    /// </summary>
    public int cellBaseIndex { get { return (int)cellType * 100; } }
    public virtual int cellIndex { get { return cellBaseIndex; } }

    public static Cell GenerateByAnotherCell(Cell cell)
    {
        Cell tmpCell = GenerateCellByType(cell.point, cell.cellType);
        // Lives are copied after construction, so a copied three-life brick that was hit once
        // keeps two lives rather than the factory default of one.
        tmpCell.livesCount = cell.livesCount;

        if (cell.cellType == CellType.TeleportCell)
        {
            ((tmpCell as TeleportCell)).TeleportPoint = new GamePoint((cell as TeleportCell).TeleportPoint);
        }

        return tmpCell;
    }

    public static Cell GenerateCellByType(GamePoint point, CellType cellType)
    {
        // Brick2/Brick3 and Gelly2/Gelly3 only set the starting lives; the cells built from them
        // report type Brick or Jelly.
        switch (cellType)
        {
            case CellType.Brick3:
                {
                    return new Brick(point, 3);
                }
            case CellType.Brick2:
                {
                    return new Brick(point, 2);
                }
            case CellType.Brick:
                {
                    return new Brick(point, 1);
                }
            case CellType.Cage:
                {
                    return new Cage(point);
                }
            case CellType.Empty:
                {
                    return new EmptyCell(point);
                }
            case CellType.Gelly3:
                {
                    return new Gelly(point, 3);
                }
            case CellType.Gelly2:
                {
                    return new Gelly(point, 2);
                }
            case CellType.Jelly:
                {
                    return new Gelly(point, 1);
                }
            case CellType.Hole:
                {
                    return new Hole(point);
                }
            case CellType.Wall:
                {
                    return new Wall(point);
                }
            case CellType.Lava:
                {
                    return new LavaCell(point);
                }
            case CellType.Jumper:
                {
                    return new Jumper(point, 1);
                }
            case CellType.EndCell:
                {
                    return new EndCell(point);
                }
            case CellType.StartCell:
                {
                    return new StartCell(point);
                }
            case CellType.TeleportCell:
                {
                    return new TeleportCell(point);
                }
            // Unknown codes fall back to an empty cell.
            default:
                {
                    return new EmptyCell(point);
                }
        }
    }

    /// <summary>
    /// Starts at -1 so that the first explosion of any non-negative group is handled.
    /// </summary>
    protected int _lastUniteGroup = -1;


    /// <summary>
    /// An all-false result means the cell ignored the blast.
    /// </summary>
    public abstract CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup);

    public abstract CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup);
}
