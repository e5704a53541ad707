/*
 * Describes a special gem whose destruction lists every cell in its row and column as blast
 * points, widened by Width into bands of neighbouring rows and columns. The horizontal and
 * vertical subclasses call this when IsCrossExplode is true.
 */
using UnityEngine;

public class CrossExplodeGem : Gem
{
	public bool IsCrossExplode = true;
	public int	Width = 1;
	
	public CrossExplodeGem() : base()
  	{
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Cross;
  	}
	
	public CrossExplodeGem(int id, int colorIndex, GamePoint point) : base(id, colorIndex, point)
	{
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Cross;
	}
	
	public CrossExplodeGem(Gem other) : base(other.ID, other.ColorIndex, other.Point)
	{
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Cross;
	}
	
	override
	public int GemIndex()
    {        
       return base.GemIndex();
    }
    
	override
	public GemExplosion DestroyGem(MatchThreeManager gm)
	{
		GemExplosion expl = new GemExplosion(BASIC_POINTS * 10);
		lastExplosionInformation = expl;
		
		expl.NeedGemDestroy = true;
		IsDestroyed = true;
		
		// Width 1 yields offset 0 only, while width 3 yields offsets -1 to 1, so three rows and
		// three columns are covered. In every band, the cell lying on the gem's own column or row
		// is skipped.
		int startCount = Width / 2;
		
		for(int i = -startCount; i <= startCount; i++)
		{
	
			for(int x = 0; x < gm.State.Field.Width; x++)
			{
				if(x == Point.x)
					continue;
				expl.StrongExplosion.AddLast(new GamePoint(x, Point.y + i));
			}
			
			for(int y = 0; y < gm.State.Field.Height; y++)
			{
				if(y == Point.y)
					continue;
				expl.StrongExplosion.AddLast(new GamePoint(Point.x + i, y));
			}
		}
		
		return expl;
	}
}
