using UnityEngine;

public class StoneGem : Gem
{
	public StoneGem() : base()
  	{
        CanBeEaten = false;
		_isSpecialGem = true;
		gemType = Gem.GemType.Stone;
		ColorIndex = -1;
  	}
	
	/// <summary>
	/// Colour -1 matches no gem colour; CheckUnions skips stones, so they do not match each other.
	/// </summary>
	public StoneGem(int id, GamePoint point) : base(id, -1, point)
	{
		CanBeEaten = false;
		_isSpecialGem = true;
		gemType = Gem.GemType.Stone;
	}
	
	override
	public int GemIndex()
    {        
       return 500;
    }
    
    override
	public GemExplosion DestroyGem(MatchThreeManager gm)
	{
		GemExplosion expl = new GemExplosion(BASIC_POINTS);
		lastExplosionInformation = expl;
		
		// Stones survive explosions and only return base points.
		expl.NeedGemDestroy = false;
		IsDestroyed = false;
		
		return expl;
	}
}
