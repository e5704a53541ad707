/*
 * Describes a line-clearing gem that blasts its whole row, widened by Width into neighbouring
 * rows. When IsCrossExplode is true, it uses the row-and-column blast from CrossExplodeGem
 * instead.
 */
using UnityEngine;

public class HorisontalExplodeGem : CrossExplodeGem
{	
	public HorisontalExplodeGem() : base()
  	{
		IsCrossExplode = false;
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Horisontal;
  	}
	
	public HorisontalExplodeGem(int id, int colorIndex, GamePoint point) : base(id, colorIndex, point)
	{
		IsCrossExplode = false;
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Horisontal;
	}
	
	public HorisontalExplodeGem(Gem other) : base(other.ID, other.ColorIndex, other.Point)
	{
		IsCrossExplode = false;
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Horisontal;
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
		
		// Width 3 gives offsets -1 to 1, covering rows y-1, y and y+1 across the full field width.
		int startCount = Width / 2;
		
		int y = Point.y;
		
		for(int i = -startCount; i <= startCount; i++)
		{
	
			for(int x = 0; x < gm.State.Field.Width; x++)
			{
				// Only the gem's own cell is skipped.
				if(x == Point.x && i == 0)
					continue;
					
				expl.StrongExplosion.AddLast(new GamePoint(x, y + i));
			}
		}
		
		return expl;
	}	
}
