/*
 * Holds Inspector-assigned references to the game's UI panel controllers and a few helper objects,
 * so one component gives access to all of them. It does no work of its own: every reference is set
 * in the scene, and none is checked for null here.
 */
using UnityEngine;

public class GUIContainer : MonoBehaviour {
	[Header("Основные панели")]
	public TopPanelUIController topPanelController;
	/// <summary>
	/// This field is private and serialized so the Inspector can assign it, while other code gets
	/// read-only access through the LevelSelectPanelController property.
	/// </summary>
	[SerializeField]
	private LevelSelectPanelUIController m_LevelSelectPanelController;
	public PregamePanelUIController pregamePanelController;
	public GamePanelUIController gamePanelController;
	public RestorePanelUIController restorePanelController;
	public WinPanelUIController winPanelController;
	public LiveGiftPanelController liveGiftPanelController;
	public LoosePanelUIController loosePanelController;
	public ShopPanelUIController shopPanelController;
	public PaywallPanelUIController paywallController;
	public PaywallInactivePanelUIController paywallInactiveController;
	public RatePanelUIController rateController;
	/// <summary>
	/// The island and level share panels use the same controller type but are separate references,
	/// and each must be assigned on its own.
	/// </summary>
	public SharePanelUIController shareIslandController;
	public SharePanelUIController shareLevelController;
	public MapPanelUIController mapController;
	public RoulletePanelUIController roulleteController;
	/// <summary>
	/// This field follows the same private-serialized pattern as the level select panel, and is
	/// exposed read-only through VKPrizeController.
	/// </summary>
	[SerializeField]
	private VKPrizePanelUIController m_VKPrizeController;
	public MatchThreeMiniGameUIController matchThreeMiniGamePanelController;
	public MemoryPanelUIController memoryPanelUIController;
	public LevelLoaderUIController levelLoaderController;
	public GameBackgroundUIController gameBackgroundController;
	public SocialNetworkSelectPanelUIController socialNetworkSelectController;
	public SocialNetworkShareController socialNetworkShareController;
	public PurshareLoaderController purshareLoaderController;

	[Header("Вспомогательные компоненты")]
	[Tooltip("Падающая лопата")]
	public Drop energyDroppedItem;
	[Tooltip("Место, куда лопата падает")]
	public Transform energyDropTransform;
	[Tooltip("Партиклы для начала боя")]
	public ParticleSystem startParticles;

	public LevelSelectPanelUIController LevelSelectPanelController
	{
		get{
			return m_LevelSelectPanelController;
		}
	}

	public VKPrizePanelUIController VKPrizeController {
		get{
			return this.m_VKPrizeController;
		}
	}
}
