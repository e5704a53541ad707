/*
 * Creates view controllers for gem models from prefabs assigned in the inspector. The first
 * instance registers itself in Awake and survives scene loads, and a later duplicate removes its
 * own component. CreateGemController clones the prefab that matches the model's gem type, and for
 * bonus gems picks the prefab by bonus type. A null model or an unmatched type returns null.
 */
using UnityEngine;
public class GemControllerFactory : MonoBehaviour
{
	private static GemControllerFactory _instance;

	/// <summary>
	/// Set only through CheckInstance; null until a factory's Awake has run.
	/// </summary>
	public static GemControllerFactory instance
	{
		get
		{
			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}

	#region Prefabs

	public GemViewController defaultGemPrefab;
	public LineGemViewController horisontalGemPrefab;
	public LineGemViewController verticalGemPrefab;
	public BombGemViewController bombGemPrefab;
	public DestroyerGemViewController destroyerGemPrefab;
	public StoneGemViewController stoneGemPrefab;
	public BonusGemViewController bonusMoneyGemPrefab;
	public BonusGemViewController bonusEnergyGemPrefab;
	public BonusGemViewController bonusSpellGemPrefab;
	#endregion

	bool CheckInstance()
	{
		if (instance != null && instance != this)
		{
			// Destroys only this component, not its GameObject, and the duplicate skips
			// DontDestroyOnLoad.
			Destroy(this);
			return false;
		}
		// Also reached when the instance is already this one, so a repeated call keeps the same
		// registration.
		instance = this;
		return true;
	}

	private void Awake()
	{
		if (!CheckInstance())
		{
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	public GemViewController CreateGemController(Gem model)
	{
		if (model == null)
		{
			return null;
		}
		switch (model.gemType)
		{
			case Gem.GemType.Default:
                // Each case clones the prefab's whole GameObject and returns the controller
                // component found on the clone.
                return ((GameObject)Instantiate(defaultGemPrefab.gameObject)).GetComponent<GemViewController>();
			case Gem.GemType.Horisontal:
                return ((GameObject)Instantiate(horisontalGemPrefab.gameObject)).GetComponent<LineGemViewController>();
			case Gem.GemType.Vertical:
                return ((GameObject)Instantiate(verticalGemPrefab.gameObject)).GetComponent<LineGemViewController>();
			case Gem.GemType.Bomb:
                return ((GameObject)Instantiate(bombGemPrefab.gameObject)).GetComponent<BombGemViewController>();
			case Gem.GemType.Destroyer:
                return ((GameObject)Instantiate(destroyerGemPrefab.gameObject)).GetComponent<DestroyerGemViewController>();
			case Gem.GemType.Stone:
                return ((GameObject)Instantiate(stoneGemPrefab.gameObject)).GetComponent<StoneGemViewController>();
			case Gem.GemType.Bonus:
				// A model whose type is Bonus must be a BonusGem, because the result of the
				// as-cast is dereferenced directly.
				switch ((model as BonusGem).bonus.type)
				{
					case MinigameBonus.BonusType.money:
                        return ((GameObject)Instantiate(bonusMoneyGemPrefab.gameObject)).GetComponent<BonusGemViewController>();
					case MinigameBonus.BonusType.energy:
                        return ((GameObject)Instantiate(bonusEnergyGemPrefab.gameObject)).GetComponent<BonusGemViewController>();
					case MinigameBonus.BonusType.spell:
                        return ((GameObject)Instantiate(bonusSpellGemPrefab.gameObject)).GetComponent<BonusGemViewController>();
				}
				// A bonus type other than the three listed falls out of the switch and returns
				// null.
				break;
		}
		return null;
	}
}
