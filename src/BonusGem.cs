/*
 * Describes a stone-like gem carrying a MinigameBonus. Destroying it scores base points and leaves
 * it in place. When the manager is a MatchThreeMiniGameManager, the bonus is handed to that
 * manager.
 */
using UnityEngine;

public class BonusGem : StoneGem
{
	public BonusGem() : base()
	{
		gemType = Gem.GemType.Bonus;
	}
	
	public BonusGem(int id, GamePoint point) : base(id, point)
	{
		gemType = Gem.GemType.Bonus;
	}
	
	override
	public int GemIndex()
	{
		int locIndex = 0;
		if(bonus != null)
		{
			// For example, an enum value of 2 gives 20, and a spell bonus also adds its id, so a
			// spell value of 1 with id 3 gives 713.
			locIndex = (byte)bonus.type * 10;
			if(bonus.type == MinigameBonus.BonusType.spell)
				locIndex += bonus.id;
		}
		return 700  + locIndex;
	}
	
	override
	public GemExplosion DestroyGem(MatchThreeManager gm)
	{
		GemExplosion expl = new GemExplosion(BASIC_POINTS);
		lastExplosionInformation = expl;
		
		expl.NeedGemDestroy = false;
		IsDestroyed = false;
		
		MatchThreeMiniGameManager gman = gm as MatchThreeMiniGameManager;
		if(gman != null)
			gman.AddMinigameBonus(bonus);
		
		return expl;
	}
	
	public MinigameBonus bonus;
}
