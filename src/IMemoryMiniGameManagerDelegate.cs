	/// <summary>
	/// Receives memory mini-game ticks, card add, remove and flip events, the black mark opening,
	/// and teardown.
	/// </summary>
	public interface IMemoryMiniGameManagerDelegate
{

	void Tick(MemoryMiniGameManager mgm);
	void OnCardAdd(MemoryGameCard card);
	void OnCardRemove(int id);
	void FaceUpCard(int id);
	void FaceDownCard(int id);
	void OnBlackMarkIsOpen();
	void Destroy();
}
