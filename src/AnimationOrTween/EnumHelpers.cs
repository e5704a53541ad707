/*
 * Small int enums for play direction and enable or disable choices; negative values are the
 * reverse side, positive the forward side.
 */
namespace AnimationOrTween
{
	public enum Direction : int
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum DisableCondition : int
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	public enum EnableCondition : int
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
