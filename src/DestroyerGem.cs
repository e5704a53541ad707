/*
 * Describes a special gem that its field constructors create with colour index 100. When
 * destroyed, it targets every other gem of its colour, or every other gem at all when
 * IsTotalDestroyer is set. The targeted points are also stored in allDestroyedPoints for later
 * reading.
 */
using UnityEngine;
using System.Collections.Generic;


public class DestroyerGem : Gem
{
	public DestroyerGem() : base()
  	{
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Destroyer;
  	}
	
	public DestroyerGem(int id, int colorIndex, GamePoint point) : base(id, 100, point)
	{
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Destroyer;
	}
	
	public DestroyerGem(Gem other) : base(other.ID, 100, other.Point)
	{
        CanBeEaten = true;
		_isSpecialGem = true;
		gemType = Gem.GemType.Destroyer;
	}
	
	public bool IsTotalDestroyer = false;
  
	override public int GemIndex()
	{
		return 400;
    }

	override
	public GemExplosion DestroyGem(MatchThreeManager gm)
	{
		GemExplosion expl = new GemExplosion(BASIC_POINTS * 10);
		lastExplosionInformation = expl;
		
		expl.NeedGemDestroy = true;
		IsDestroyed = true;
		
		if(IsDeactivated)
			return expl;

		// If IsRightColor rejects the current colour, a random one is drawn from the
		// gemsColorCount colours before matching starts.
		if (! IsRightColor(ColorIndex, gm.State.gemsColorCount))
		{
			ColorIndex = GenerateRandomColor(gm.State.gemsColorCount);
		}

		// The list is cleared on each explosion, so it holds only this call's targets, stored as
		// new GamePoint objects built from each gem's point.
		allDestroyedPoints.Clear();
		
		foreach(Gem gem in gm.State.Gems)
		{
			if(gem == this)
					continue;
					
			if(! IsTotalDestroyer && gem.ColorIndex != ColorIndex)
				continue;
				
			expl.StrongExplosion.AddLast(gem.Point);
			allDestroyedPoints.AddLast(new GamePoint(gem.Point));
		}
		
		return expl;
	}
	
	public LinkedList<GamePoint> allDestroyedPoints
	{
		get
		{
			return mAllDestroyedPoints;
		}
	}
	
	private LinkedList<GamePoint> mAllDestroyedPoints = new LinkedList<GamePoint>();
}
