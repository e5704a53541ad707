/*
 * Describes a line-clearing gem that blasts its whole column, widened by Width into neighbouring
 * columns. When IsCrossExplode is true, it uses the row-and-column blast from CrossExplodeGem
 * instead.
 */
using UnityEngine;

public class VerticalExplodeGem : CrossExplodeGem
{
	public VerticalExplodeGem() : base()
  	{
		IsCrossExplode = false;
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Vertical;
  	}
	
	public VerticalExplodeGem(int id, int colorIndex, GamePoint point) : base(id, colorIndex, point)
	{
		IsCrossExplode = false;
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Vertical;
	}
	
	public VerticalExplodeGem(Gem other) : base(other.ID, other.ColorIndex, other.Point)
	{
		IsCrossExplode = false;
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Vertical;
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
		
		// While deactivated, the gem only scores and is marked destroyed, with no blast cells.
		if(IsDeactivated)
			return expl;
		
		// The base call builds a new explosion and replaces the lastExplosionInformation set
		// above.
		if(IsCrossExplode)
			return base.DestroyGem(gm);
		
		int startCount = Width / 2;
		
		// For a gem on the field's edge, x-1 or x+1 lies outside the field, and such points are
		// added unchanged.
		int x = Point.x;
		
		// Width spreads the blast to neighbouring columns, e.g. width 3 clears columns x-1, x and x+1.
		for(int i = -startCount; i <= startCount; i++)
		{
	
			for(int y = 0; y < gm.State.Field.Height; y++)
			{
				// Only the gem's own cell is skipped.
				if(y == Point.y && i == 0)
					continue;
					
				expl.StrongExplosion.AddLast(new GamePoint(x + i, y));
			}
		}
		
		return expl;
	}	
}
