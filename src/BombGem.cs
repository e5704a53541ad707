/*
 * Describes a special gem that, when destroyed, lists the cells the match engine should blast. A
 * plain bomb blasts a square around itself, and a destroyer bomb blasts every gem of its own
 * colour. DestroyGem records the explosion and sets IsDeactivated, and CheckSpecialActivity later
 * turns that flag into readiness.
 */
using UnityEngine;

public class BombGem : Gem
{
	public bool IsDestroyerBomb = false;
	public int ExplodeDiameter = 3;
	
	public bool IsWaitMomentToExplode = true;
	
	public BombGem() : base()
	{
		CanBeEaten        = true;
		_isSpecialGem     = true;
		gemType       = Gem.GemType.Bomb;
	}
	
	public BombGem(int id, int colorIndex, GamePoint point)
		: base(id, colorIndex, point)
	{
		CanBeEaten        = true;
		_isSpecialGem     = true;
		gemType       = Gem.GemType.Bomb;
	}
	
	public BombGem(Gem other) : base(other.ID, other.ColorIndex, other.Point)
	{
		CanBeEaten        = true;
		_isSpecialGem     = true;
		gemType       = Gem.GemType.Bomb;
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
		
		// While still deactivated from an earlier destruction, the gem returns only its score with
		// no blast cells.
		if(IsDeactivated)
			return expl;
		
		IsDeactivated = true;
		
		if(IsDestroyerBomb)
		{
			foreach(Gem gem in gm.State.Gems)
			{
				if(gem.ColorIndex == ColorIndex)
					expl.StrongExplosion.AddLast(gem.Point);
			}
			
			int myInputIndex = ColorIndex;
			// Rerolls until the colour differs from the current one, so the bomb leaves with a new
			// colour.
			while(myInputIndex == ColorIndex)
			{
				myInputIndex = GenerateRandomColor(gm.State.gemsColorCount);
			}
			ColorIndex = myInputIndex;
			
			return expl;
		}
		
		// Integer division gives a radius of 1 for diameter 3, which makes a 3×3 square from
		// (x-1,y-1) to (x+1,y+1), including the bomb's own cell.
		int radius = ExplodeDiameter / 2;
		
		for(int x = -radius; x <= radius; x++)
		{
			for(int y = -radius; y <= radius; y++)
			{
				expl.StrongExplosion.AddLast(new GamePoint(Point.x + x, Point.y + y));
			}
		}
		
		return expl;
	}
	
	override
	public bool CheckSpecialActivity()
	{
		// The first call after a destruction clears both flags, so from then on this method
		// returns true.
		if(IsDeactivated)
		{
			IsWaitMomentToExplode = false;
			IsDeactivated = false;
		}
		
		return !IsWaitMomentToExplode;
	}
}
