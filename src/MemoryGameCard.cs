/*
 * Data for one memory card. cardIndex gives 0 for black-mark cards and the card type otherwise,
 * and pair types start at 1.
 */
using UnityEngine;

public class MemoryGameCard
{
	public MemoryGameCard()
	{

	}

    public int id { get; set; }
    public int cardType { get; set; }
    public bool isBlackMark { get; set; }
    public GamePoint point { get; set; }
    public bool isFaceDown { get; set; }

    public int cardIndex
    {
        get
        {
            return isBlackMark ? 0 : cardType;
        }
    }
}
