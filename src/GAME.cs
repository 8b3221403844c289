/*
 * Runs a loot-box game scene as one MonoBehaviour that other code reaches through the static
 * `game` field. Each frame it does four things: it advances a day/month clock and an XP bar, eases
 * the shown money, gold and power figures toward their real values, steers the camera toward the
 * current screen's pitch, and feeds queued improvements into a row of shop buttons. ButtonClicked
 * routes button hits. They spend real money or gold on loot boxes, inventory clearing and
 * improvements, or they turn hint pages and option sliders. Boxes, loot, coin-like decoratives and
 * floating physics texts are each spawned through a Generate/Create pair, tracked in a list and
 * trimmed when that list passes its cap. Grades come from one weighted table rebuilt by
 * GenerateGrade and UpdateDropRates. Collected decoratives fly to a panel and pay gold, and the
 * best loot per category sums into the power level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace LD40
{
	public class GAME : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake to the instance that woke last. This class also uses it, for example for
		/// the grab and drop sound positions.
		/// </summary>
		public static GAME game;

		/// <summary>
		/// Created with new in Awake rather than assigned in the Inspector. It is polled every
		/// Update, and it is told to recompute its raycast plane after each screen change.
		/// </summary>
		public InteractionHandler InteractionHandler;

		public Camera mainCamera;
		public Transform TLootBoxesParent;
		public Transform TLootParent;
		public Transform TOutline;

		public GameObject ButtonArrowUp;
		public GameObject ButtonArrowDown;

		public Transform TVFXLootGrind;
		/// <summary>
		/// Moved onto each newly spawned loot so that its ParticleSystem plays at the loot's
		/// position.
		/// </summary>
		public Transform TVFXSmoke;

		public GameObject PrefabVFXKillBlast;

		/// <summary>
		/// Indexed by (int)ItemGrade in CreateLootBox, so it needs an entry for every grade from 0
		/// to NB_GRADES - 1.
		/// </summary>
		public GameObject[] prefabLootBox;
		/// <summary>
		/// Indexed by the loot grade in CreateLoot, so it needs one prefab per grade, as
		/// prefabLootBox does.
		/// </summary>
		public GameObject[] prefabLoot;
		public GameObject[] prefabLootWebGL;
		/// <summary>
		/// Indexed by decorative grade 0 to 4, matching the keys of dDecorativeToGold.
		/// </summary>
		public GameObject[] prefabDecorative;

		public GameObject prefabTextWithPhysics;

		/// <summary>
		/// Indexed by (int)ItemCategory in CreateLoot. GenerateLoot only draws the values 1 to 7,
		/// so entries up to index 7 must exist.
		/// </summary>
		public Texture[] textureItemCategory;
		public Texture[] textureItemCategoryWebGL;

		public Transform TVfxGrinderDropZone;
		[HideInInspector]	public float VfxGrinderDropZoneAlpha;

		/// <summary>
		/// Base coin value for each decorative grade. GetDecorativecurrentGoldValue adds the
		/// CoinsValue level to this value and then doubles the result once per CoinsValueMultiplier
		/// level. SpawnIncineratorDecorativesFromValue also reads it to split an amount into coins.
		/// </summary>
		private Dictionary<int, uint> dDecorativeToGold = new Dictionary<int, uint>
		{
			{ 0, 1 },
			{ 1, 2 },
			{ 2, 5 },
			{ 3, 10 },
			{ 4, 20 }
		};
		/// <summary>
		/// Count of decorative grades. It must match the keys above, because the stats page and the
		/// incinerator split both loop up to it.
		/// </summary>
		private const int NB_DECORATIVES = 5;

		public Transform TPanelSpotDropZoneRealMoney;
		public Transform TPanelSpotDropZoneGold;
		public Transform TPanelSpotDropZonePowerLevel;
		public Transform TPanelSpotInventoryGold;
		public Transform TPanelSpotInventoryPowerLevel;

		// display tablet datas
		public TextMesh TextDropZoneRealMoney;
		public TextMesh TextDropZoneGold;
		public TextMesh TextDropZonePowerLevel;

		public TextMesh TextInventoryGold;
		public TextMesh TextInventoryPowerLevel;

		// BUY IN-GAME COINS
		// buy button
		public List<Transform> tButtonsImprovements;
		/// <summary>
		/// Matched against indices 0 to 5 in ButtonClicked, so this array needs at least six
		/// entries, and entry i uses the price and box count stored under key i below.
		/// </summary>
		public Transform[] tButtonsEuroBuy;
		public Transform tButtonGoldBuy;
		public TextMesh textButtonGoldBuyCost;
		public Transform tButtonClearInventory;
		/// <summary>
		/// Doubles after each successful gold purchase (25, 50, 100 and so on), and Mathf.Min caps
		/// it at 999000000.
		/// </summary>
		private uint currentGoldBuyCost = 25;
		/// <summary>
		/// Grows tenfold per clear (25000, 250000 and so on), and Mathf.Min caps it at 2000000000.
		/// </summary>
		private uint currentClearInventoryCost = 25000;
		private const int GOLD_BUY_COST_INCREASE_FACTOR = 2;
		private const int CLEAR_INVENTORY_COST_INCREASE_FACTOR = 10;

		/// <summary>
		/// Real-money price of bank button i. For example, button 3 costs 18.
		/// </summary>
		private Dictionary<int, uint> dCostPerBankButton = new Dictionary<int, uint>
		{
			{ 0, 2 },
			{ 1, 5 },
			{ 2, 10 },
			{ 3, 18 },
			{ 4, 25 },
			{ 5, 35 }
		};
		/// <summary>
		/// Loot boxes granted by bank button i. For example, button 3 grants 15 boxes, spawned one
		/// every 0.25 s by BuyLootBoxes.
		/// </summary>
		private Dictionary<int, int> dLootBoxesPerBankButton = new Dictionary<int, int>
		{
			{ 0, 1 },
			{ 1, 3 },
			{ 2, 8 },
			{ 3, 15 },
			{ 4, 25 },
			{ 5, 40 }
		};

		// set inventory
		public GameObject[] oInventorySlots;
		public GameObject[] oInventorySlotGhosts;

		/// <summary>
		/// Queue in shop order. The front entry moves to the display list whenever fewer than four
		/// buttons are shown.
		/// </summary>
		public List<Improvement> ListImprovementsToBuy = new List<Improvement>();
		/// <summary>
		/// Improvements whose buttons currently exist. UpdateImprovementsOnDisplay keeps this list
		/// filled to four by comparing against a literal 4.
		/// </summary>
		public List<Improvement> ListImprovementsOnDisplay = new List<Improvement>();
		private const int MAX_NB_IMPROVEMENTS_ON_DISPLAY = 4;

		/// <summary>
		/// Scene caps assigned in Awake. Once a cap is exceeded, the matching Generate method
		/// destroys one tracked object.
		/// </summary>
		private int MAX_NB_LOOTBOX_IN_SCENE;
		private int MAX_NB_LOOT_IN_SCENE;
		private int MAX_NB_DECORATIVES_IN_SCENE;
		private int MAX_NB_TEXTWITHPHYSICS_IN_SCENE;

		/// <summary>
		/// Spacing between shop buttons, so slot i sits at local x = -1.3 * i.
		/// </summary>
		private const float DISTANCE_BETWEEN_IMPROVEMENTS = 1.3f;
		[HideInInspector]	public int NbImprovementsBought = 0;

		/// <summary>
		/// Label appended after the operation sign and value on a button. For example, NbLootPerBox
		/// with value 1 reads "+1\nloots\nper box".
		/// </summary>
		private Dictionary<BonusType, string> dBonusName = new Dictionary<BonusType, string>
		{
			{ BonusType.ChancesBetterGradeLoot, "\nLoot\nGrade\nluck" },
			{ BonusType.ChancesBetterGradeLootBox, "\nLoot Box\nGrade\nluck" },
			{ BonusType.CoinsValue, "\ncoins \nvalue" },
			{ BonusType.CoinsValueMultiplier, "\ncoins \nvalue" },
			{ BonusType.InventorySlots, "\nInventory\nSlots" },
			{ BonusType.NbLootPerBox, "\nloots\nper box" },
			{ BonusType.MagneticCoinGrabSize, "\ncoin grab\nreach" },
			{ BonusType.FastLoot, " faster\nloot from\nloot box" }
		};
		/// <summary>
		/// Decides how a purchase changes dBonusLevel. An "x" entry adds 1 to the level whatever
		/// its bonusValue, while a "+" entry adds bonusValue.
		/// </summary>
		private Dictionary<BonusType, string> dBonusOperation = new Dictionary<BonusType, string>
		{
			{ BonusType.ChancesBetterGradeLoot, "+" },
			{ BonusType.ChancesBetterGradeLootBox, "+" },
			{ BonusType.CoinsValue, "+" },
			{ BonusType.CoinsValueMultiplier, "x" },
			{ BonusType.InventorySlots, "+" },
			{ BonusType.NbLootPerBox, "+" },
			{ BonusType.MagneticCoinGrabSize, "x" },
			{ BonusType.FastLoot, "x" }
		};
		/// <summary>
		/// Accumulated level per bonus, read by grading, coin values and slot visuals. For
		/// multiplier types it counts purchases, so CoinsValueMultiplier level 3 means coins are
		/// worth 2^3 = 8 times more.
		/// </summary>
		private Dictionary<BonusType, int> dBonusLevel = new Dictionary<BonusType, int>
		{
			{ BonusType.ChancesBetterGradeLoot, 0 },
			{ BonusType.ChancesBetterGradeLootBox, 0 },
			{ BonusType.CoinsValue, 0 },
			{ BonusType.CoinsValueMultiplier, 0 },
			{ BonusType.InventorySlots, 0 },
			{ BonusType.NbLootPerBox, 0 },
			{ BonusType.MagneticCoinGrabSize, 0 },
			{ BonusType.FastLoot, 0 }
		};

		// display and generate purchases
		public Transform DestinationPointImprovements;
		public GameObject prefabButtonImprovements;
		public Transform SpawnPointIncinerator;

		/// <summary>
		/// Target pitch in degrees for the current screen. MoveCamera subtracts the mouse's
		/// vertical ratio from it each frame.
		/// </summary>
		private float cameraTargetAngle;
		private Vector3 currentCameraTargetAngle;
		private float cameraAngleShop = -10f;
		private float cameraAngleLootDrop = 15f;
		private float cameraAngleInventory = 70f;

		/// <summary>
		/// Added to CurrentRealMoney each time the day counter passes DAYS_PER_MONTH.
		/// </summary>
		private const int MONEY_PER_MONTH = 5;
		[HideInInspector]	public int CurrentRealMoney;
		/// <summary>
		/// A long, so gold can pass the int range. SendDecorativeToResourcePanel resets a negative
		/// total to a fixed value.
		/// </summary>
		[HideInInspector]	public long CurrentInGameGold;
		[HideInInspector]	public uint CurrentPowerLevel;

		/// <summary>
		/// Floats eased toward the Current values by SCORE_LERP_SPEED each frame, so counters roll
		/// rather than jump.
		/// </summary>
		private float DisplayedRealMoney;
		private float DisplayedInGameGold;
		private float DisplayedPowerLevel;
		private const float SCORE_LERP_SPEED = 0.2f;

		private float progressBarDays;
		private float progressBarMonths;
		private float progressBarXP;
		/// <summary>
		/// Current level, which feeds the quadratic XP requirement in UpdateXPAndLevel.
		/// </summary>
		public int playerLevel = 1;
		/// <summary>
		/// The day bar fills by 0.25 per second, so a day lasts 4 s and a 30-day month lasts 120 s.
		/// </summary>
		private const float DAY_PROGRESS_DELTA_FACTOR = 0.25f;
		private const float XP_PROGRESS_DELTA_FACTOR = 1f;
		private const int DAYS_PER_MONTH = 30;
		private const int XP_REQUIRED_FLAT = 0;
		/// <summary>
		/// The XP needed for level L is 5*L + 3*L*L. Level 1 needs 8 and level 2 needs 22.
		/// </summary>
		private const int XP_REQUIRED_FACTOR = 5;
		private const int XP_REQUIRED_FACTOR_SQUARED = 3;
		private int day = 1;
		private int month = 1;

		public Transform tProgressBarDays;
		public Transform tProgressBarMonths;
		public Transform tProgressBarXPDropZone;
		public Transform tProgressBarXPInventory;
		public TextMesh textProgressMonthDay;
		public TextMesh textProgressXPDropZone;
		public TextMesh textProgressXPInventory;

		// lists
		public List<ItemLootBox> ListItemLootBox = new List<ItemLootBox>();
		public List<ItemLoot> ListItemLoot = new List<ItemLoot>();
		public List<ItemLoot> ListItemLootInInventory = new List<ItemLoot>();
		public List<ItemDecorative> ListItemDecorative = new List<ItemDecorative>();
		public List<ItemDecorative> ListItemDecorativeGrabbed = new List<ItemDecorative>();
		public List<Transform> ListItemTextWithPhysics = new List<Transform>();

		/// <summary>
		/// The last gold text spawned. Gold gains within 1.25 s of its creation are merged into it
		/// instead of spawning new text.
		/// </summary>
		private Transform LastGoldGainTextWithPhysics = null;
		private float totalGoldGainAccumulationOnLastTextWithPhysics;
		private float lastTimeGoldGainTextSpawn = -99f;

		/// <summary>
		/// Current best loot per category, which starts as null. The sum of their PowerLevel values
		/// is CurrentPowerLevel. Only these seven keys exist, so a lookup with any other category
		/// throws.
		/// </summary>
		private Dictionary<ItemCategory, ItemLoot> dBestLootPerCategory = new Dictionary<ItemCategory, ItemLoot>
		{
			{ ItemCategory.Armor, null },
			{ ItemCategory.Book, null },
			{ ItemCategory.Furniture, null },
			{ ItemCategory.Mount, null },
			{ ItemCategory.Shader, null },
			{ ItemCategory.Trinket, null },
			{ ItemCategory.Weapon, null },
		};

		public ScreenType CurrentScreenType;
		/// <summary>
		/// Number of grades. The weighting code hard-codes 7 as the highest grade index.
		/// </summary>
		public const int NB_GRADES = 8;

		/// <summary>
		/// Time.deltaTime cached at the start of Update, for the day and XP bars.
		/// </summary>
		private float deltaTime;

		public AudioSource audioSourceGrinder;
		public AudioSource audioSourceClick;
		public AudioSource audioSourceTabletPick;
		public AudioSource audioSourceGoldGrab;
		public AudioSource audioSourceLootBoxDrop;

		public Transform tClick;
		public Transform tTabletPick;
		public Transform tGoldGrab;
		public Transform tLootBoxDrop;

		public List<Transform> ListTHintPages;
		public Transform HintPanelButtonUp;
		public Transform HintPanelButtonDown;

		/// <summary>
		/// Index of the visible hint page. The up and down buttons wrap it at both ends.
		/// </summary>
		private int currentHintPage = 0;
		public Transform DisclaimerNote;

		// OPTIONS!
		public Transform tProgressBarOptionMusic;
		public Transform tProgressBarOptionSFX;
		public Transform tProgressBarOptionBloom;
		public Transform tProgressBarOptionInvertMousewheel;
		public Transform tProgressBarOptionInvertRotationX;
		public Transform tProgressBarOptionInvertRotationY;

		/// <summary>
		/// Option values in the 0–1 range, set from where the slider bar was hit in ButtonClicked.
		/// </summary>
		[HideInInspector]	public float OptionValueMusic = 0.5f;
		[HideInInspector]	public float OptionValueSFX = 1f;
		[HideInInspector]	public float OptionValueBloom = 0.5f;
		[HideInInspector]	public bool OptionIsInvertMousewheel;
		[HideInInspector]	public bool OptionIsInvertRotationX;
		[HideInInspector]	public bool OptionIsInvertRotationY;

		public TextMesh tmLuckLootBox;
		public TextMesh tmLuckLoot;
		public TextMesh tmDropRatesLootBox;
		public TextMesh tmDropRatesLoot;
		public TextMesh tmCurrentLootBoxGrade;
		public TextMesh tmCoinBonuses;
		public TextMesh tmCoinValues;

		/// <summary>
		/// Percentage per loot-box grade, rebuilt by UpdateDropRates. Each entry is rounded on its
		/// own, so the column may not add up to 100.
		/// </summary>
		private Dictionary<int, int> dDropRateLootBox = new Dictionary<int, int>
		{
			{ 0, 0 },
			{ 1, 0 },
			{ 2, 0 },
			{ 3, 0 },
			{ 4, 0 },
			{ 5, 0 },
			{ 6, 0 },
			{ 7, 0 },
		};
		/// <summary>
		/// Percentage per loot grade for the held box (or grade 7 when none is held), rebuilt with
		/// the same weighting as the box table.
		/// </summary>
		private Dictionary<int, int> dDropRateLootMin = new Dictionary<int, int>
		{
			{ 0, 0 },
			{ 1, 0 },
			{ 2, 0 },
			{ 3, 0 },
			{ 4, 0 },
			{ 5, 0 },
			{ 6, 0 },
			{ 7, 0 },
		};

		/// <summary>
		/// Serves two roles: the step between grade thresholds in the weighting, and the luck added
		/// per grade step of the opened box.
		/// </summary>
		private const float LOOT_GRADE_CHANCE_MULTIPLIER_BY_LOOTBOX_GRADE = 90f;

		/// <summary>
		/// Sets the singleton first so later calls can use it. It then fills the improvement queue,
		/// writes the stats pages, applies volume and bloom, and starts the music fade.
		/// </summary>
		private void Awake()
		{
			game = this;

			InteractionHandler = new InteractionHandler();

			cameraTargetAngle = cameraAngleLootDrop;

			InitializeImprovements();
			UpdateStatsPages();
			UpdateSFXVolume();
			UpdateBloomValue();

			StartCoroutine(FadeInMusic());

			// The caps are assigned here, after the setup calls above, none of which spawns
			// tracked objects.
			MAX_NB_LOOTBOX_IN_SCENE = 50;
			MAX_NB_LOOT_IN_SCENE = 50;
			MAX_NB_DECORATIVES_IN_SCENE = 100;
			MAX_NB_TEXTWITHPHYSICS_IN_SCENE = DAYS_PER_MONTH;
		}

		/// <summary>
		/// Raises the music's base volume from 0 by 0.3 per second of fixed time, about 3.3 s in
		/// all, then sets it to exactly 1 so rounding never leaves it short.
		/// </summary>
		private IEnumerator FadeInMusic()
		{
			for (float i = 0f; i < 1f; i += Time.fixedDeltaTime * .3f)
			{
				UpdateMusicVolume(i);
				yield return new WaitForFixedUpdate();
			}

			UpdateMusicVolume(1f);
		}

		/// <summary>
		/// Queue order is the shop order. Buttons appear up to four at a time, and each purchase
		/// frees a slot for the next entry.
		/// </summary>
		private void InitializeImprovements()
		{
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 20, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 25, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 40, 10));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 60, 20));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 77, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 80, 15));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 100, 4));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 1, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 160, 25));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 250, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 300, 40));
			ListImprovementsToBuy.Add(new Improvement(BonusType.FastLoot, 333, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 500, 8));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 2, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 770, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.MagneticCoinGrabSize, 0, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 800, 40));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 1500, 80));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 1600, 70));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2500, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 2500, 16));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 3, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 3200, 120));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 6000, 150));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 6400, 200));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 7700, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 12500, 32));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 4, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 12800, 300));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 25000, 400));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 25000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 30000, 300));
			ListImprovementsToBuy.Add(new Improvement(BonusType.FastLoot, 33333, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 50000, 500));
			ListImprovementsToBuy.Add(new Improvement(BonusType.MagneticCoinGrabSize, 0, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 60000, 64));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 5, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 77007, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 100000, 600));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 150000, 500));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 200000, 700));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 250000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 300000, 128));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 6, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 400000, 800));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 600000, 800));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 770077, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 800000, 900));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 1500000, 256));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 1500000, 1000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 7, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2500000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 3000000, 1100));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 3000000, 1000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.FastLoot, 3333333, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.MagneticCoinGrabSize, 0, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 6000000, 1200));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 7700770, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.InventorySlots, 8, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 8000000, 512));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 12000000, 1300));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 15000000, 1500));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 20000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 25000000, 1400));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 40000000, 1024));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 50000000, 1500));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 60000000, 2000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 77007700, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 90000000, 4000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 100000000, 1600));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 100000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.MagneticCoinGrabSize, 0, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 200000000, 2048));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 200000000, 1800));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 300000000, 8000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.FastLoot, 333333333, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 400000000, 2000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 500000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 600000000, 16000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.FastLoot, 666666666, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 700000000, 4000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.MagneticCoinGrabSize, 0, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValueMultiplier, 770077007, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 800000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.CoinsValue, 800000000, 4096));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 900000000, 32000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 999999999, 6000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.FastLoot, 999999999, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1100000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.MagneticCoinGrabSize, 0, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 1200000000, 64000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 1333333333, 10000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1400000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLootBox, 1400000000, 128000));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1500000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.ChancesBetterGradeLoot, 1555555555, 99999));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1600000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1700000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1800000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 1900000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2000000000, 1));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2000444777, 2));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2000444777, 4));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2000444777, 6));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2000444777, 8));
			ListImprovementsToBuy.Add(new Improvement(BonusType.NbLootPerBox, 2000444777, 10));

			// Moves only the first queued entry onto display. Update calls this again every frame,
			// adding one more per frame until four are shown.
			UpdateImprovementsOnDisplay();

		}

		/// <summary>
		/// Spawns one opening loot box, then sets the starting balances of 5 real money and zero
		/// gold and power.
		/// </summary>
		private void Start()
		{
			GenerateLootBox();

			CurrentRealMoney = 5;
			CurrentInGameGold = 0;
			CurrentPowerLevel = 0;
			UpdateButtonGoldDisplay();
		}

		private void Update()
		{
			// Cached before the calls below, because UpdateScore's day and XP bars scale by it.
			deltaTime = Time.deltaTime;

			InteractionHandler.UpdateInteractionHandler();
			MoveCamera();
			UpdateScore();
			UpdateImprovementsOnDisplay();
		}

		private void UpdateScore()
		{
			UpdateDayAndMonth();
			UpdateXPAndLevel();

			// The lerp factor is per frame, so the catch-up speed depends on frame rate. A display
			// reaches about 90% of a change within ten frames.
			DisplayedRealMoney = Mathf.Lerp(DisplayedRealMoney, CurrentRealMoney, SCORE_LERP_SPEED);
			DisplayedInGameGold = Mathf.Lerp(DisplayedInGameGold, CurrentInGameGold, SCORE_LERP_SPEED);
			DisplayedPowerLevel = Mathf.Lerp(DisplayedPowerLevel, CurrentPowerLevel, SCORE_LERP_SPEED);

			TextDropZoneRealMoney.text = Mathf.RoundToInt(DisplayedRealMoney).ToString();
			// The displayed gold is a float, and System.Convert.ToInt64 rounds it to a whole
			// number before shortening.
			TextDropZoneGold.text = GetShortTextValue(System.Convert.ToInt64(DisplayedInGameGold));
			TextInventoryGold.text = GetShortTextValue(System.Convert.ToInt64(DisplayedInGameGold));
			TextDropZonePowerLevel.text = Mathf.RoundToInt(DisplayedPowerLevel).ToString();
			TextInventoryPowerLevel.text = Mathf.RoundToInt(DisplayedPowerLevel).ToString();
		}

		/// <summary>
		/// Stores the fractional day in the day bar's x scale. For example, 0.99 plus 0.25*0.05
		/// gives 1.0025, which ends the day and leaves 0.0025. Passing day 30 resets the day to 1,
		/// increments the month and pays MONEY_PER_MONTH. Each new day also drops one random
		/// decorative.
		/// </summary>
		private void UpdateDayAndMonth()
		{
			float d = tProgressBarDays.localScale.x;
			d += DAY_PROGRESS_DELTA_FACTOR * deltaTime;
			if (d > 1)
			{
				day++;
				d -= 1;
				if (day > DAYS_PER_MONTH)
				{
					day = 1;
					month++;
					CurrentRealMoney += MONEY_PER_MONTH;

					GenerateTextWithPhysics(tProgressBarMonths.position + new Vector3(-0.6f, 0f, 0.6f), tProgressBarDays.rotation, "NEW\nMONTH", 0, ResourceType.Month, new Vector3(-50f, 75f, 50f));
					GenerateTextWithPhysics(TextDropZoneRealMoney.transform.position + new Vector3(0.6f, 0f, -0.6f), TextDropZoneRealMoney.transform.rotation, "+" + MONEY_PER_MONTH, 0, ResourceType.RealMoney, new Vector3(50f, 75f, -50f));
				}
				else
				{
					GenerateTextWithPhysics(tProgressBarDays.position + new Vector3(-0.6f, 0f, 0.6f), tProgressBarDays.rotation, "NEW\nDAY", 0, ResourceType.Day, new Vector3(-50f, 75f, 50f));
				}

				GenerateRandomDecorative();
			}
			tProgressBarDays.localScale = new Vector3(d, tProgressBarDays.localScale.y, tProgressBarDays.localScale.z);
			// The month bar shows (day - 1 + d) / 30. For example, day 16 at d = 0.5 gives 0.517.
			// The literal 30 matches DAYS_PER_MONTH.
			tProgressBarMonths.localScale = new Vector3((day - 1 + d) / 30f, tProgressBarMonths.localScale.y, tProgressBarMonths.localScale.z);

			textProgressMonthDay.text = "MONTH " + month + " - DAY " + day;
		}

		/// <summary>
		/// Stores XP progress in the drop-zone bar's x scale, and the inventory bar copies it.
		/// Progress grows by (1 + 0.05 * power) * deltaTime / xpRequired. At level 1 with power 0 a
		/// level takes 8 s, and power 20 halves that. Each level-up grants a free loot box.
		/// </summary>
		private void UpdateXPAndLevel()
		{
			float progress = 0;
			int xpRequired = XP_REQUIRED_FACTOR * playerLevel + XP_REQUIRED_FACTOR_SQUARED * playerLevel * playerLevel;
			progress = tProgressBarXPDropZone.localScale.x;
			progress += (1f + CurrentPowerLevel * 0.05f) * deltaTime / xpRequired;
			if (progress > 1)
			{
				playerLevel++;
				progress -= 1;
				GenerateLootBox();

				GenerateTextWithPhysics(tProgressBarXPDropZone.position + new Vector3(7f, 0f, -7f), tProgressBarXPDropZone.rotation, "LEVEL\nUP !", 0, ResourceType.PowerLevel, new Vector3(-75f * Random.Range(1f, 1.25f), 100f * Random.Range(1f, 1.25f), -50f * Random.Range(1f, 1.25f)));
				// The sideways push grows with InventorySlots level, presumably so the text clears
				// the inventory layout as it widens.
				GenerateTextWithPhysics(tProgressBarXPInventory.position + new Vector3(1f, 0f, -4f), tProgressBarXPInventory.rotation, "LEVEL\nUP !", 0, ResourceType.PowerLevel, new Vector3(-50f * Random.Range(1f, 1.25f), 100f * Random.Range(1f, 1.25f), -15f * Random.Range(1f, 1.25f) - 2.5f * dBonusLevel[BonusType.InventorySlots]));
			}
			tProgressBarXPDropZone.localScale = new Vector3(progress, tProgressBarXPDropZone.localScale.y, tProgressBarXPDropZone.localScale.z);
			tProgressBarXPInventory.localScale = tProgressBarXPDropZone.localScale;
			// Shows whole XP earned over XP required. For example, progress 0.5 at level 3 reads
			// "21 / 42 XP".
			textProgressXPDropZone.text = "LEVEL " + playerLevel + " - " + GetShortTextValue(Mathf.FloorToInt(progress * xpRequired)) + " / " + GetShortTextValue(xpRequired) + " XP";
			textProgressXPInventory.text = textProgressXPDropZone.text;
		}

		/// <summary>
		/// Matches t against each button group in turn, and the first match handles the click.
		/// Purchases happen only when the balance covers the price, but the button is coloured as
		/// pressed either way. Music, SFX and bloom slider hits return false, and every other hit,
		/// including an unmatched transform, returns true.
		/// </summary>
		public bool ButtonClicked(Transform t, Vector3 collisionPoint)
		{
			// lootbox grinder buttons
			for (int i = 0; i < 6; i++)
			{
				if (tButtonsEuroBuy[i] == t)
				{
					// The price comes from the uint table, and the cast on the next line lets it
					// be subtracted from the int balance.
					if (CurrentRealMoney >= dCostPerBankButton[i])
					{
						CurrentRealMoney -= (int)dCostPerBankButton[i];
						// Boxes arrive over time through the coroutine, and the first successful
						// bank purchase hides the disclaimer note.
						StartCoroutine(BuyLootBoxes(dLootBoxesPerBankButton[i]));
						DisclaimerNote.gameObject.SetActive(false);
					}
					UpdateButtonColor(t, ButtonState.Pressed);
					return true;
				}
			}

			// gold buy button
			if (tButtonGoldBuy == t)
			{
				if (CurrentInGameGold >= currentGoldBuyCost)
				{
					CurrentInGameGold -= currentGoldBuyCost;
					// The doubling is done in int, and Mathf.Min keeps the result at or below
					// 999000000 before it is cast back to uint.
					currentGoldBuyCost = (uint)Mathf.Min(999000000, (int)currentGoldBuyCost * GOLD_BUY_COST_INCREASE_FACTOR);
					UpdateButtonGoldDisplay();
					StartCoroutine(BuyLootBoxes(1));
				}
				UpdateButtonColor(t, ButtonState.Pressed);
				return true;
			}

			// inventory clean button
			if (tButtonClearInventory == t)
			{
				if (CurrentInGameGold >= currentClearInventoryCost)
				{
					CurrentInGameGold -= currentClearInventoryCost;
					currentClearInventoryCost = (uint)Mathf.Min(2000000000, currentClearInventoryCost * CLEAR_INVENTORY_COST_INCREASE_FACTOR);

					// Keeps only items that are the current best of their category and destroys
					// the rest. The index advances only when an item is kept, because RemoveAt
					// shifts later items down.
					int i = 0;
					while (i < ListItemLootInInventory.Count)
					{
						if (ListItemLootInInventory[i] != dBestLootPerCategory[ListItemLootInInventory[i].ItemCategory])
						{
							Destroy(ListItemLootInInventory[i].TItem.gameObject);
							ListItemLootInInventory.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
				}
				UpdateButtonColor(t, ButtonState.Pressed);
				return true;
			}

			// improvement buttons
			Improvement iBonus;
			for (int i = 0; i < ListImprovementsOnDisplay.Count; i++)
			{
				iBonus = ListImprovementsOnDisplay[i];
				if (iBonus.TImprovement == t)
				{
					if (CurrentInGameGold >= iBonus.cost)
					{
						CurrentInGameGold -= (uint)iBonus.cost;
						// For "x" bonuses the level counts purchases. For example, FastLoot bought
						// twice has level 2 whatever its bonusValue.
						if (dBonusOperation[iBonus.bonusType] == "x")
						{
							dBonusLevel[iBonus.bonusType] += 1;
						}
						else
						{
							dBonusLevel[iBonus.bonusType] += iBonus.bonusValue;
						}

						// The new InventorySlots level selects the slot to open. Levels 1 to 4
						// reveal two children and flip two parts by 180°, levels 5 to 8 reveal one
						// child and lower another by 2 units, and higher levels change nothing
						// visible.
						if (iBonus.bonusType == BonusType.InventorySlots)
						{
							int slotLevel = dBonusLevel[iBonus.bonusType];
							if (slotLevel <= 4)
							{
								oInventorySlots[slotLevel - 1].transform.GetChild(0).gameObject.SetActive(true);
								oInventorySlots[slotLevel - 1].transform.GetChild(1).gameObject.SetActive(true);
								oInventorySlots[slotLevel - 1].transform.GetChild(2).Rotate(new Vector3(-180f, 0f, 0f));
								oInventorySlots[slotLevel - 1].transform.GetChild(0).GetChild(1).Rotate(new Vector3(-180f, 0f, 0f));
							}
							else if (slotLevel <= 8)
							{
								oInventorySlots[slotLevel - 1].transform.GetChild(0).gameObject.SetActive(true);
								oInventorySlots[slotLevel - 1].transform.GetChild(1).localPosition += new Vector3(0f, -2f, 0f);
							}
						}

						NbImprovementsBought++;
						// Refreshes only the stats for this bonus type. Removing the entry from
						// display lets UpdateImprovementsOnDisplay slide the others over and pull
						// the next one from the queue.
						UpdateStatsPages(iBonus.bonusType);
						ListImprovementsOnDisplay.Remove(iBonus);
						Destroy(iBonus.TImprovement.gameObject);
					}

					UpdateButtonColor(t, ButtonState.Pressed);
					return true;
				}
			}

			// hint panel navigation buttons
			if (t == HintPanelButtonUp)
			{
				// Going up from page 0 wraps to the last page, while going down wraps through the
				// modulo.
				ListTHintPages[currentHintPage].gameObject.SetActive(false);
				currentHintPage--;
				if (currentHintPage < 0)
				{
					currentHintPage = ListTHintPages.Count - 1;
				}
				ListTHintPages[currentHintPage].gameObject.SetActive(true);
				UpdateButtonColor(t, ButtonState.Pressed);
				return true;
			}
			if (t == HintPanelButtonDown)
			{
				ListTHintPages[currentHintPage].gameObject.SetActive(false);
				currentHintPage = (currentHintPage + 1) % ListTHintPages.Count;
				ListTHintPages[currentHintPage].gameObject.SetActive(true);
				UpdateButtonColor(t, ButtonState.Pressed);
				return true;
			}

			// option buttons
			if (IsOptionbutton(t))
			{
				Transform tChild;
				if (t == tProgressBarOptionMusic.GetChild(0))
				{
					// Maps the hit's x offset from the bar centre over a 3.5-unit span, clamped to
					// 0–1. An offset of 0 gives 0.5, -1.75 gives 0, and +1.75 or beyond gives 1.
					float f = Mathf.Min(1f, Mathf.Max(0f, (collisionPoint - t.position).x + 1.75f) / (3.5f));
					OptionValueMusic = f;
					// Passes base volume 1, so the slider takes effect at full strength even if
					// the fade-in is still running.
					UpdateMusicVolume(1f);
					tChild = tProgressBarOptionMusic.GetChild(1);
					tChild.localScale = new Vector3(f, tChild.localScale.y, tChild.localScale.z);

					UpdateButtonColor(t, ButtonState.Pressed);
					return false;
				}
				else if (t == tProgressBarOptionSFX.GetChild(0))
				{
					float f = Mathf.Min(1f, Mathf.Max(0f, (collisionPoint - t.position).x + 1.75f) / (3.5f));
					OptionValueSFX = f;
					UpdateSFXVolume();
					tChild = tProgressBarOptionSFX.GetChild(1);
					tChild.localScale = new Vector3(f, tChild.localScale.y, tChild.localScale.z);

					UpdateButtonColor(t, ButtonState.Pressed);
					return false;
				}
				else if (t == tProgressBarOptionBloom.GetChild(0))
				{
					float f = Mathf.Min(1f, Mathf.Max(0f, (collisionPoint - t.position).x + 1.75f) / (3.5f));
					OptionValueBloom = f;
					UpdateBloomValue();
					tChild = tProgressBarOptionBloom.GetChild(1);
					tChild.localScale = new Vector3(f, tChild.localScale.y, tChild.localScale.z);

					UpdateButtonColor(t, ButtonState.Pressed);
					return false;
				}
				else if (t == tProgressBarOptionInvertMousewheel.GetChild(0))
				{
					// Toggles show their state by setting the fill bar's x scale to 1 when on and
					// 0 when off.
					OptionIsInvertMousewheel = !OptionIsInvertMousewheel;
					Vector3 v = tProgressBarOptionInvertMousewheel.GetChild(1).localScale;
					if (OptionIsInvertMousewheel)
					{
						v.x = 1f;
					}
					else
					{
						v.x = 0f;
					}

					tChild = tProgressBarOptionInvertMousewheel.GetChild(1);
					tChild.localScale = v;

					UpdateButtonColor(t, ButtonState.Pressed);
					return true;
				}
				else if (t == tProgressBarOptionInvertRotationX.GetChild(0))
				{
					OptionIsInvertRotationX = !OptionIsInvertRotationX;
					Vector3 v = tProgressBarOptionInvertRotationX.GetChild(1).localScale;
					if (OptionIsInvertRotationX)
					{
						v.x = 1f;
					}
					else
					{
						v.x = 0f;
					}

					tChild = tProgressBarOptionInvertRotationX.GetChild(1);
					tChild.localScale = v;

					UpdateButtonColor(t, ButtonState.Pressed);
					return true;
				}
				else if (t == tProgressBarOptionInvertRotationY.GetChild(0))
				{
					OptionIsInvertRotationY = !OptionIsInvertRotationY;
					Vector3 v = tProgressBarOptionInvertRotationY.GetChild(1).localScale;
					if (OptionIsInvertRotationY)
					{
						v.x = 1f;
					}
					else
					{
						v.x = 0f;
					}

					tChild = tProgressBarOptionInvertRotationY.GetChild(1);
					tChild.localScale = v;

					UpdateButtonColor(t, ButtonState.Pressed);
					return true;
				}
			}

			return true;
		}

		/// <summary>
		/// Refreshes every stats page at start-up. The two grade calls each rebuild both rate
		/// tables but set a different luck counter, and the CoinsValue call also covers the
		/// multiplier.
		/// </summary>
		private void UpdateStatsPages()
		{
			UpdateStatsPages(BonusType.ChancesBetterGradeLoot);
			UpdateStatsPages(BonusType.ChancesBetterGradeLootBox);
			UpdateStatsPages(BonusType.CoinsValue);
		}

		/// <summary>
		/// Grade bonuses rebuild both drop-rate columns (one line per grade, index 0 first) and
		/// update only their own luck counter. Coin bonuses rewrite the bonus summary and the list
		/// of coin values. Any other bonus type leaves the pages untouched.
		/// </summary>
		private void UpdateStatsPages(BonusType bonusType)
		{
			if ((bonusType == BonusType.ChancesBetterGradeLootBox) || (bonusType == BonusType.ChancesBetterGradeLoot))
			{
				UpdateDropRates();
				tmDropRatesLootBox.text = string.Empty;
				tmDropRatesLoot.text = string.Empty;

				for (int i = 0; i < NB_GRADES; i++)
				{
					tmDropRatesLootBox.text += dDropRateLootBox[i] + "\n";
					tmDropRatesLoot.text += dDropRateLootMin[i] + "\n";
				}

				if (bonusType == BonusType.ChancesBetterGradeLootBox)
				{
					tmLuckLootBox.text = dBonusLevel[bonusType].ToString();
				}
				else if (bonusType == BonusType.ChancesBetterGradeLoot)
				{
					tmLuckLoot.text = dBonusLevel[bonusType].ToString();
				}
			}
			else if ((bonusType == BonusType.CoinsValue) || (bonusType == BonusType.CoinsValueMultiplier))
			{
				// For example, CoinsValue 5 and multiplier level 2 give "+5\n*4".
				tmCoinBonuses.text = System.String.Format("+{0}\n*{1}", dBonusLevel[BonusType.CoinsValue], Mathf.RoundToInt(Mathf.Pow(2, dBonusLevel[BonusType.CoinsValueMultiplier])));
				tmCoinValues.text = string.Empty;
				for (int i = 0; i < NB_DECORATIVES; i++)
				{
					// Lists coin values from grade 4 down to grade 0, so the top line is the most
					// valuable coin.
					tmCoinValues.text += GetDecorativecurrentGoldValue((ItemGrade)(NB_DECORATIVES - 1 - i)) + "\n";
				}
			}
		}

		/// <summary>
		/// Returns t when it is child 0 of any of the six option bars, and null otherwise. Callers
		/// test the result as a bool through Unity's implicit Object conversion.
		/// </summary>
		public Transform IsOptionbutton(Transform t)
		{
			Transform tReturn = null;
			if ((t == tProgressBarOptionMusic.GetChild(0)) ||
				(t == tProgressBarOptionSFX.GetChild(0)) ||
				(t == tProgressBarOptionBloom.GetChild(0)) ||
				(t == tProgressBarOptionInvertMousewheel.GetChild(0)) ||
				(t == tProgressBarOptionInvertRotationX.GetChild(0)) ||
				(t == tProgressBarOptionInvertRotationY.GetChild(0)))
			{
				tReturn = t;
			}
			return tReturn;
		}

		private void UpdateMusicVolume(float baseVolume)
		{
			// With base 1 and the option at 1 the volume is 0.1, so music is at most a tenth of
			// full scale.
			mainCamera.GetComponent<AudioSource>().volume = baseVolume * 0.1f * OptionValueMusic;
		}

		private void UpdateSFXVolume()
		{
			audioSourceGrinder.volume = OptionValueSFX;
			audioSourceClick.volume = OptionValueSFX;
			audioSourceTabletPick.volume = OptionValueSFX;
			audioSourceGoldGrab.volume = OptionValueSFX;
			audioSourceLootBoxDrop.volume = OptionValueSFX;
		}

		private void UpdateBloomValue()
		{
			// The main camera must carry a Standard Assets Bloom component, because GetComponent's
			// result is used directly.
			mainCamera.GetComponent<Bloom>().bloomIntensity = OptionValueBloom;
		}

		private void UpdateButtonGoldDisplay()
		{
			textButtonGoldBuyCost.text = GetShortTextValue(currentGoldBuyCost);
		}

		/// <summary>
		/// Hint buttons colour their first child, and option bars colour the first child of their
		/// fill bar, not the hit area itself. Hovering pulses green through cos(3·time), with the
		/// phase running between 0 and 1. Released is blue, pressed is green, and any other state
		/// is grey.
		/// </summary>
		public void UpdateButtonColor(Transform t, ButtonState bs)
		{
			if ((t == HintPanelButtonUp) || (t == HintPanelButtonDown))
			{
				t = t.GetChild(0);
			}
			else if (IsOptionbutton(t))
			{
				t = t.parent.GetChild(1).GetChild(0);
			}

			if (t != null)
			{
				Color c;
				float colorPhaseValue = Mathf.Cos(Time.time * 3f) * 0.5f + 0.5f;
				if (bs == ButtonState.Released)
				{
					c = new Color(0.2f, 0.6f, 1f);
				}
				else if (bs == ButtonState.Hovered)
				{
					c = new Color(colorPhaseValue * 0.1f, 0.4f + colorPhaseValue * 0.6f, 0.1f + colorPhaseValue * 0.2f);
				}
				else if (bs == ButtonState.Pressed)
				{
					c = Color.green;
				}
				else
				{
					c = Color.grey;
				}
				MeshRenderer mr = t.GetComponent<MeshRenderer>();
				if (mr != null)
				{
					// Reading MeshRenderer.material gives this renderer its own material instance,
					// so only this button changes colour.
					mr.material.SetColor("_Color", c);
				}
				else
				{
					Debug.LogError("GAME:UpdateButtonColor: transform " + t.name + " has no MeshRenderer");
				}
			}
			else
			{
				Debug.LogError("GAME:UpdateButtonColor: transform doesn't exist");
			}
		}

		/// <summary>
		/// Spaces spawns 0.25 s apart. A 40-box purchase takes about 10 s to finish dropping.
		/// </summary>
		private IEnumerator BuyLootBoxes(int nbLootBoxes)
		{
			for (int i = 0; i < nbLootBoxes; i++)
			{
				GenerateLootBox();
				yield return new WaitForSeconds(0.25f);
			}
		}

		/// <summary>
		/// Adds at most one button per call. Each button moves 10% of the way toward x = -1.3 * i
		/// every frame, so the others glide into place after a removal.
		/// </summary>
		private void UpdateImprovementsOnDisplay()
		{
			if (ListImprovementsOnDisplay.Count < 4)
			{
				if (ListImprovementsToBuy.Count > 0)
				{
					CreateNewImprovementDisplay();
				}
			}

			Vector3 vWhereTheyShouldBe;
			for (int i = 0; i < ListImprovementsOnDisplay.Count; i++)
			{
				vWhereTheyShouldBe = new Vector3(-i * DISTANCE_BETWEEN_IMPROVEMENTS, 0f, 0f);
				ListImprovementsOnDisplay[i].TImprovement.localPosition = Vector3.Lerp(ListImprovementsOnDisplay[i].TImprovement.localPosition, vWhereTheyShouldBe, 0.1f);
			}
		}

		private void CreateNewImprovementDisplay()
		{
			Improvement iBonus = ListImprovementsToBuy[0];
			ListImprovementsToBuy.Remove(iBonus);
			ListImprovementsOnDisplay.Add(iBonus);

			// New buttons start twice as far out as their slot. For example, index 3 spawns at x =
			// -7.8 and slides to -3.9.
			Vector3 offset = new Vector3(ListImprovementsOnDisplay.IndexOf(iBonus) * DISTANCE_BETWEEN_IMPROVEMENTS * 2f, 0f, 0f);

			GameObject GOImprovementButton = Instantiate(prefabButtonImprovements, DestinationPointImprovements.position, DestinationPointImprovements.rotation, DestinationPointImprovements);
			GOImprovementButton.transform.localPosition = -offset;
			GOImprovementButton.transform.localScale = Vector3.one;

			string sCost = GetShortTextValue(iBonus.cost);
			string sBonus = GetShortTextValue(iBonus.bonusValue);

			iBonus.TImprovement = GOImprovementButton.transform;
			iBonus.TImprovement.GetChild(0).GetComponent<TextMesh>().text = sCost;
			// Child 0 shows the cost, and child 2's first child shows the sign, value and name,
			// for example "x2\ncoins \nvalue".
			iBonus.TImprovement.GetChild(2).GetChild(0).GetComponent<TextMesh>().text = dBonusOperation[iBonus.bonusType] + sBonus + dBonusName[iBonus.bonusType];
			iBonus.IsDisplayed = true;
		}

		/// <summary>
		/// Uses integer division before rounding, so the value is truncated. For example, 12345
		/// gives "12k", 9999 stays "9999", and 25000000 gives "25m". The thresholds at 10^4, 10^7
		/// and 10^10 keep at least two digits before the suffix, and negative values print plainly
		/// with their minus sign.
		/// </summary>
		private string GetShortTextValue(long value)
		{
			string sValue;

			if (value >= 10000000000)
			{
				sValue = Mathf.RoundToInt(value / 1000000000).ToString();
				sValue += "b";
			}
			else if (value >= 10000000)
			{
				sValue = Mathf.RoundToInt(value / 1000000).ToString();
				sValue += "m";
			}
			else if (value >= 10000)
			{
				sValue = Mathf.RoundToInt(value / 1000).ToString();
				sValue += "k";
			}
			else
			{
				sValue = value.ToString();
			}

			return sValue;
		}

		public int GetImprovementBonusValue(BonusType bt)
		{
			return dBonusLevel[bt];
		}

		/// <summary>
		/// Moves the decorative from the free list to the grabbed list and makes it kinematic
		/// without a collider, so physics stops fighting the scripted flight. It then plays the
		/// grab sound at its position and starts the flight.
		/// </summary>
		public void SetSendDecorativeToResourcePanel(ResourceType rt, ItemDecorative id)
		{
			Transform t = id.TItem;
			ListItemDecorative.Remove(id);
			ListItemDecorativeGrabbed.Add(id);
			t.GetComponent<Rigidbody>().isKinematic = true;
			t.GetComponent<MeshCollider>().enabled = false;
			game.tGoldGrab.position = t.position;
			game.audioSourceGoldGrab.Play();

			Debug.Log("GAME:SetSendDecorativeToResourcePanel: StartCoroutine");

			StartCoroutine(SendDecorativeToResourcePanel(rt, id));
		}

		/// <summary>
		/// Picks the panel from the resource type and the current screen. The step then grows by
		/// 0.001 each tick from 0.002, so after n ticks time is 0.002n + 0.0005n(n+1). It passes 1
		/// after 43 ticks of 0.015 s, about 0.65 s. Height follows sqrt(time) and rises early,
		/// while x and z follow time² and lag.
		/// </summary>
		private IEnumerator SendDecorativeToResourcePanel(ResourceType rt, ItemDecorative id)
		{
			Vector3 origin = id.TItem.position;
			Vector3 resourcePanel;
			if (rt == ResourceType.RealMoney)
			{
				resourcePanel = TPanelSpotDropZoneRealMoney.position;
			}
			else if (rt == ResourceType.InGameGold)
			{
				if (CurrentScreenType == ScreenType.Inventory)
				{
					resourcePanel = TPanelSpotInventoryGold.position;
				}
				else
				{
					resourcePanel = TPanelSpotDropZoneGold.position;
				}
			}
			else
			{
				if (CurrentScreenType == ScreenType.Inventory)
				{
					resourcePanel = TPanelSpotInventoryPowerLevel.position;
				}
				else
				{
					resourcePanel = TPanelSpotDropZonePowerLevel.position;
				}
			}

			float time = 0f;
			float additionalSpeed = 0f;
			float speedIncrease = .001f;
			while (time < 1f)
			{
				additionalSpeed += speedIncrease;
				time += 0.002f + additionalSpeed;
				id.TItem.position = new Vector3(
					Mathf.Lerp(origin.x, resourcePanel.x, time * time),
					Mathf.Lerp(origin.y, resourcePanel.y, Mathf.Sqrt(time)),
					Mathf.Lerp(origin.z, resourcePanel.z, time * time)
				);

				yield return new WaitForSeconds(0.015f);
			}
			Debug.Log("IEnumerator end, destroy item " + id.TItem.name);

			// Pays gold whichever panel the item flew to, then floats a gain text near the gold
			// panel of the screen being viewed.
			uint goldGain = GetDecorativecurrentGoldValue(id.ItemGrade);
			CurrentInGameGold += goldGain;

			if (CurrentScreenType == ScreenType.Inventory)
			{
				GenerateTextWithPhysics(TextInventoryGold.transform.position + new Vector3(.15f, 0.3f, -0.6f), TextInventoryGold.transform.rotation, "+" + GetShortTextValue(goldGain), goldGain, ResourceType.InGameGold, new Vector3(-50f, 90f, -15f - 2.5f * dBonusLevel[BonusType.InventorySlots]));
			}
			else
			{
				GenerateTextWithPhysics(TextDropZoneGold.transform.position + new Vector3(0.6f, 0f, -0.6f), TextDropZoneGold.transform.rotation, "+" + GetShortTextValue(goldGain), goldGain, ResourceType.InGameGold, new Vector3(50f, 75f, -50f));
			}

			// A negative total is replaced with 2000444777, the same figure as the final queued
			// improvement prices.
			if (CurrentInGameGold < 0)
			{
				CurrentInGameGold = 2000444777;
			}

			ListItemDecorativeGrabbed.Remove(id);
			Destroy(id.TItem.gameObject);
		}

		/// <summary>
		/// Computes (base + CoinsValue level) * 2^multiplier level. For example, grade 2 (base 5)
		/// with CoinsValue 4 and multiplier level 1 is (5 + 4) * 2 = 18.
		/// </summary>
		private uint GetDecorativecurrentGoldValue(ItemGrade itemGrade)
		{
			return (uint)(dDecorativeToGold[(int)itemGrade] + dBonusLevel[BonusType.CoinsValue]) * (uint)Mathf.Pow(2, dBonusLevel[BonusType.CoinsValueMultiplier]);
		}

		public void GenerateLootBox()
		{
			ItemGrade ig = GenerateLootBoxGrade();
			GenerateLootBox(ig);
		}

		/// <summary>
		/// Over the cap, it scans the boxes keeping the one with the largest ItemGrade value seen
		/// so far. The counter resets whenever a larger grade appears, and the scan stops after
		/// more than five boxes in a row fail to beat it. That box is destroyed, and it can be the
		/// one just added.
		/// </summary>
		public void GenerateLootBox(ItemGrade ig)
		{
			ListItemLootBox.Add(new ItemLootBox(CreateLootBox(ig), ig));
			if (ListItemLootBox.Count > MAX_NB_LOOTBOX_IN_SCENE)
			{
				ItemLootBox ilbWasted = null;
				int nbSupiorbox = 0;
				for (int i = 0; i < ListItemLootBox.Count; i++)
				{
					if ((ilbWasted == null) || (ListItemLootBox[i].ItemGrade > ilbWasted.ItemGrade))
					{
						ilbWasted = ListItemLootBox[i];
						nbSupiorbox = 0;
					}
					else
					{
						nbSupiorbox++;
						if (nbSupiorbox > 5)
						{
							break;
						}
					}
				}

				if (ilbWasted != null)
				{
					Destroy(ilbWasted.TItem.gameObject);
					ListItemLootBox.Remove(ilbWasted);
				}
			}
		}

		/// <summary>
		/// Rolls the loot grade from the box's grade and plays the drop sound at the box before
		/// spawning.
		/// </summary>
		public void GenerateLoot(ItemLootBox itemLootBox)
		{
			ItemGrade ig = GenerateLootGrade(itemLootBox.ItemGrade);

			game.tLootBoxDrop.position = itemLootBox.TItem.position;
			game.audioSourceLootBoxDrop.Play();
			GenerateLoot(itemLootBox, ig);
		}

		public void GenerateLoot(ItemLootBox itemLootBox, ItemGrade ig)
		{
			// Random.value * 0.9999 * 7 + 1 floors to a value from 1 to 7, so category value 0 is
			// never drawn here.
			ItemCategory ic = (ItemCategory)Mathf.FloorToInt(Random.value * 0.9999f * 7f + 1);
			Transform tLoot = CreateLoot(itemLootBox, ig, ic);
			ListItemLoot.Add(new ItemLoot(tLoot, ig, ic));

			TVFXSmoke.position = tLoot.position;
			TVFXSmoke.GetComponent<ParticleSystem>().Play();

			// Over the cap, it removes the first loot whose category already has a best with
			// higher power. If no loot qualifies, nothing is removed and the list stays above the
			// cap.
			if (ListItemLoot.Count > MAX_NB_LOOT_IN_SCENE)
			{
				ItemLoot ilWasted = null;
				for (int i = 0; i < ListItemLoot.Count; i++)
				{
					if ((dBestLootPerCategory[ListItemLoot[i].ItemCategory] != null) && (ListItemLoot[i].PowerLevel < dBestLootPerCategory[ListItemLoot[i].ItemCategory].PowerLevel))
					{
						ilWasted = ListItemLoot[i];
						break;
					}
				}
				if (ilWasted != null)
				{
					Destroy(ilWasted.TItem.gameObject);
					ListItemLoot.Remove(ilWasted);
				}
			}
		}

		public void GenerateRandomDecorative()
		{
			ItemGrade ig = GenerateDecorativeGrade();
			GenerateDecorative(ig);
		}

		public void GenerateRandomDecorative(Vector3 location)
		{
			ItemGrade ig = GenerateDecorativeGrade();
			GenerateDecorative(ig, location);
		}

		public Transform GenerateDecorative(ItemGrade ig)
		{
			return GenerateDecorative(ig, GetRandomPositionOnLootDropZone());
		}

		/// <summary>
		/// Over the cap, the oldest decorative (index 0) is destroyed, so the list works as a
		/// first-in, first-out queue.
		/// </summary>
		public Transform GenerateDecorative(ItemGrade ig, Vector3 location)
		{
			Transform tDeco = CreateDecorative(ig, location);
			ListItemDecorative.Add(new ItemDecorative(tDeco, ig));
			if (ListItemDecorative.Count > MAX_NB_DECORATIVES_IN_SCENE)
			{
				// remove oldest
				Destroy(ListItemDecorative[0].TItem.gameObject);
				ListItemDecorative.RemoveAt(0);
			}
			return tDeco;
		}

		public void GenerateDecorativeWithForce(ItemGrade ig, Vector3 position, Vector3 force)
		{
			// Spawns at a random drop-zone point first. AddForce then moves the object to the
			// given position before pushing it.
			Transform tDeco = GenerateDecorative(ig);
			AddForce(tDeco, position, force);
		}

		public void AddForce(Transform t, Vector3 position, Vector3 force)
		{
			t.position = position;
			if (t.GetComponent<Rigidbody>() != null)
			{
				t.GetComponent<Rigidbody>().AddForce(force);
			}
		}

		private ItemGrade GenerateLootBoxGrade()
		{
			Debug.Log("GAME:GenerateLootGrade: start");
			return GenerateGrade(dBonusLevel[BonusType.ChancesBetterGradeLootBox]);
		}

		/// <summary>
		/// Luck is the loot bonus plus (7 - box grade) * 90. A grade 7 box adds nothing, and a
		/// grade 0 box adds 630.
		/// </summary>
		private ItemGrade GenerateLootGrade(ItemGrade igLootBox)
		{
			Debug.Log("GAME:GenerateLootGrade: start");
			return GenerateGrade((float)dBonusLevel[BonusType.ChancesBetterGradeLoot] + (NB_GRADES - 1 - (int)igLootBox) * LOOT_GRADE_CHANCE_MULTIPLIER_BY_LOOTBOX_GRADE);
		}

		/// <summary>
		/// Grade i has threshold 90 * (7 - i). Below the threshold its weight is 100 - threshold +
		/// luck. Above it, grade 7 slowly loses weight, grade 6 stays at 100, and lower grades grow
		/// past 100. A small floor rising with luck keeps weights at or above zero. For luck 0 the
		/// weights for grades 7 down to 3 are 100, 10, 1.5, 1 and 0.5, totalling 113, so grade 7 is
		/// drawn about 88.5% of the time.
		/// </summary>
		private ItemGrade GenerateGrade(float totalBonusChancesBetterGrade)
		{
			Debug.Log("GAME:GenerateGrade: totalBonusChancesBetterGrade=" + totalBonusChancesBetterGrade);
			float[] fWeightPerGrade = new float[NB_GRADES];
			for (int i = 0; i < NB_GRADES; i++)
			{
				float thresh = LOOT_GRADE_CHANCE_MULTIPLIER_BY_LOOTBOX_GRADE * (7 - i);

				if (totalBonusChancesBetterGrade < thresh)
				{
					fWeightPerGrade[i] = 100 - thresh + totalBonusChancesBetterGrade;
				}
				else
				{
					fWeightPerGrade[i] = 100 + (thresh - totalBonusChancesBetterGrade) * (0.1f - (7 - i) * 0.1f);
				}


				fWeightPerGrade[i] = Mathf.Max(fWeightPerGrade[i], Mathf.Min(Mathf.Max(0, (totalBonusChancesBetterGrade * 0.05f + i) * 0.5f - 1f), totalBonusChancesBetterGrade * 0.01f * (3f + i) + i));
			}

			float fTotalWeight = 0f;
			for (int i = 0; i < NB_GRADES; i++)
			{
				fTotalWeight += fWeightPerGrade[i];
			}

			float finalChances = Random.value;
			float fCurrentWeight = 0f;
			// Walks the cumulative share until it passes the draw. If no share does, for example
			// when Random.value returns exactly 1, it logs an error and returns ItemGrade.E.
			for (int grade = 0; grade < NB_GRADES; grade++)
			{
				fCurrentWeight += fWeightPerGrade[grade];
				if (finalChances < fCurrentWeight / fTotalWeight)
				{
					Debug.Log("GAME:GenerateGrade: final grade : " + grade + " (chance : " + fCurrentWeight / fTotalWeight * 100f + "%)");
					return (ItemGrade)grade;
				}
			}

			Debug.LogError("GAME:GenerateGrade: no correct weight found");
			return ItemGrade.E;
		}

		/// <summary>
		/// Repeats GenerateGrade's weighting to publish percentages instead of drawing. Any change
		/// to that formula must be made in all three copies, or the pages will disagree with the
		/// drops.
		/// </summary>
		public void UpdateDropRates()
		{
			// box
			float totalBonusChancesBetterGrade;
			float fThreshold;

			float[] fWeightPerGrade = new float[NB_GRADES];
			totalBonusChancesBetterGrade = (float)dBonusLevel[BonusType.ChancesBetterGradeLootBox];
			for (int i = 0; i < NB_GRADES; i++)
			{
				fThreshold = LOOT_GRADE_CHANCE_MULTIPLIER_BY_LOOTBOX_GRADE * (7 - i);

				if (totalBonusChancesBetterGrade < fThreshold)
				{
					fWeightPerGrade[i] = 100 - fThreshold + totalBonusChancesBetterGrade;
				}
				else
				{
					fWeightPerGrade[i] = 100 + (fThreshold - totalBonusChancesBetterGrade) * (0.1f - (7 - i) * 0.1f);
				}


				fWeightPerGrade[i] = Mathf.Max(fWeightPerGrade[i], Mathf.Min(Mathf.Max(0, (totalBonusChancesBetterGrade * 0.05f + i) * 0.5f - 1f), totalBonusChancesBetterGrade * 0.01f * (3f + i) + i));
			}

			float fTotalWeight = 0f;
			for (int i = 0; i < NB_GRADES; i++)
			{
				fTotalWeight += fWeightPerGrade[i];
			}

			for (int i = 0; i < NB_GRADES; i++)
			{
				float finalChancesWeighted = fWeightPerGrade[i];
				// For luck 0 this gives 88, 9, 1, 1 and 0 for grades 7 to 3. These add up to 99,
				// because each value is rounded on its own.
				dDropRateLootBox[i] = Mathf.RoundToInt(finalChancesWeighted / fTotalWeight * 100f);
			}

			// loot
			int bestGrade = 7;
			if (InteractionHandler.IsItemLootBoxGrabbed())
			{
				bestGrade = (int)InteractionHandler.GetGrabbedLootBoxGrade();
				tmCurrentLootBoxGrade.text = string.Empty;
				for (int i = 0; i < bestGrade; i++)
				{
					tmCurrentLootBoxGrade.text += "\n";
				}
				tmCurrentLootBoxGrade.text += "<";
			}
			else
			{
				tmCurrentLootBoxGrade.text = string.Empty;
			}

			totalBonusChancesBetterGrade = (float)dBonusLevel[BonusType.ChancesBetterGradeLoot] + (7 - (int)bestGrade) * LOOT_GRADE_CHANCE_MULTIPLIER_BY_LOOTBOX_GRADE;
			for (int i = 0; i < NB_GRADES; i++)
			{
				fThreshold = LOOT_GRADE_CHANCE_MULTIPLIER_BY_LOOTBOX_GRADE * (7 - i);

				if (totalBonusChancesBetterGrade < fThreshold)
				{
					fWeightPerGrade[i] = 100 - fThreshold + totalBonusChancesBetterGrade;
				}
				else
				{
					fWeightPerGrade[i] = 100 + (fThreshold - totalBonusChancesBetterGrade) * (0.1f - (7 - i) * 0.1f);
				}

				fWeightPerGrade[i] = Mathf.Max(fWeightPerGrade[i], Mathf.Min(Mathf.Max(0, (totalBonusChancesBetterGrade * 0.05f + i) * 0.5f - 1f), totalBonusChancesBetterGrade * 0.01f * (3f + i) + i));
			}

			fTotalWeight = 0f;
			for (int i = 0; i < NB_GRADES; i++)
			{
				fTotalWeight += fWeightPerGrade[i];
			}

			for (int i = 0; i < NB_GRADES; i++)
			{
				float finalChancesWeighted = fWeightPerGrade[i];
				dDropRateLootMin[i] = Mathf.RoundToInt(finalChancesWeighted / fTotalWeight * 100f);
			}
		}

		private ItemGrade GenerateDecorativeGrade()
		{
			// Cubing a uniform draw skews toward low grades. About 58% of draws give grade 0
			// (worth 1) and about 7% give grade 4 (worth 20), and the 0.9999 factor keeps the
			// result below 5.
			return (ItemGrade)Mathf.FloorToInt(Mathf.Pow((Random.value * 0.9999f), 3) * 5);
		}

		public Transform CreateLootBox(ItemGrade ig)
		{
			// The spawn point is x in -4.5..4.5, y in 5..9 and z in 0.5..7.5, above the drop zone.
			Vector3 vSpawnPoint = GetRandomPositionOnLootDropZone();
			GameObject go = Instantiate(prefabLootBox[(int)ig], vSpawnPoint, Quaternion.identity, TLootBoxesParent);
			go.name = "LootBox_" + go.GetInstanceID();

			return go.transform;
		}

		public Transform CreateLoot(ItemLootBox itemLootBox, ItemGrade ig, ItemCategory ic)
		{
			GameObject go = Instantiate(prefabLoot[(int)ig], itemLootBox.GetSpawnPoint(), Quaternion.identity, TLootParent);
			// The "_Label" texture is set on this instance's own material, so each loot shows its
			// category.
			go.transform.GetComponent<MeshRenderer>().material.SetTexture("_Label", textureItemCategory[(int)ic]);
			go.name = "Loot_" + go.GetInstanceID();

			return go.transform;
		}

		public Transform CreateDecorative(ItemGrade ig, Vector3 origin)
		{
			GameObject go = Instantiate(prefabDecorative[(int)ig], origin, Quaternion.identity, TLootParent);
			// A random rotation on each axis scatters how the coins land.
			go.transform.Rotate(new Vector3(Random.value * 359f, Random.value * 359f, Random.value * 359f));
			go.name = "Deco_" + go.GetInstanceID();

			return go.transform;
		}

		/// <summary>
		/// A gold gain arriving within 1.25 s of the last new gold text reuses that text. The
		/// amount accumulates, the text moves to the new origin and gets 40% of the push. The
		/// window counts from the text's creation, not from the last merge. Other resource types
		/// always spawn a new, coloured text, and the oldest text is destroyed once the list passes
		/// 30.
		/// </summary>
		public void GenerateTextWithPhysics(Vector3 origin, Quaternion qRotation, string text, uint value, ResourceType resourceType, Vector3 force)
		{
			Transform t;
			if ((LastGoldGainTextWithPhysics != null) && (resourceType == ResourceType.InGameGold) && (Time.time < lastTimeGoldGainTextSpawn + 1.25f))
			{
				totalGoldGainAccumulationOnLastTextWithPhysics += value;
				t = LastGoldGainTextWithPhysics;
				t.position = origin;
				t.rotation = qRotation;
				t.GetComponent<TextMesh>().text = "+" + GetShortTextValue(Mathf.RoundToInt(totalGoldGainAccumulationOnLastTextWithPhysics));
				t.GetComponent<Rigidbody>().AddForce(force * 0.4f);
			}
			else
			{
				if (resourceType == ResourceType.InGameGold)
				{
					lastTimeGoldGainTextSpawn = Time.time;
					totalGoldGainAccumulationOnLastTextWithPhysics = value;
				}

				t = CreateTextWithPhysics(origin, qRotation);
				t.GetComponent<TextMesh>().text = text;

				Color c;
				if (resourceType == ResourceType.InGameGold)
				{
					c = new Color(1f, 1f, 0f);
				}
				else if (resourceType == ResourceType.PowerLevel)
				{
					c = new Color(0.75f, 0f, 1f);
				}
				else if (resourceType == ResourceType.RealMoney)
				{
					c = new Color(0f, 1f, 0f);
				}
				else if (resourceType == ResourceType.Day)
				{
					c = new Color(0f, 1f, 0.75f);
				}
				else if (resourceType == ResourceType.Month)
				{
					c = new Color(0f, 1f, 0f);
				}
				else
				{
					c = Color.white;
				}

				t.GetComponent<MeshRenderer>().material.SetColor("_Color", c);
				ListItemTextWithPhysics.Add(t);
				if (ListItemTextWithPhysics.Count > MAX_NB_TEXTWITHPHYSICS_IN_SCENE)
				{
					Destroy(ListItemTextWithPhysics[0].gameObject);
					ListItemTextWithPhysics.RemoveAt(0);
				}
				t.GetComponent<Rigidbody>().AddForce(force);
			}

			// Resizes the collider and the child backdrop to the rendered text bounds after every
			// change, so the physics box matches the current wording.
			t.GetComponent<BoxCollider>().size = new Vector3(t.GetComponent<Renderer>().bounds.extents.x * 40, t.GetComponent<Renderer>().bounds.extents.y * 22, 0.03f);
			t.GetChild(0).localScale = new Vector3(t.GetComponent<Renderer>().bounds.extents.x * 40, t.GetComponent<Renderer>().bounds.extents.y * 22, 0.01f);

			// Merged and new gold texts both become the merge target. If the cap has destroyed
			// that text, Unity's == null comparison treats it as null and a new one is made.
			if (resourceType == ResourceType.InGameGold)
			{
				LastGoldGainTextWithPhysics = t;
			}
		}

		private Transform CreateTextWithPhysics(Vector3 origin, Quaternion qRotation)
		{
			GameObject go = Instantiate(prefabTextWithPhysics, origin, qRotation);
			go.name = "Text_" + go.GetInstanceID();

			return go.transform;
		}

		private Vector3 GetRandomPositionOnLootDropZone()
		{
			return new Vector3(
				Random.value * 9.0f - 4.5f,
				5f + Random.value * 4f,
				Random.value * 7.0f + .5f
			);
		}

		public void CreateSelfDestructVFX(GameObject prefab, Transform location)
		{
			Instantiate(prefab, location.position, prefab.transform.rotation);
		}

		/// <summary>
		/// Splits value into coins from high grades to low. While value exceeds the base of grade 5
		/// - i, it adds either that grade or the one below, then subtracts its base. For example,
		/// 30 can become 20 + 5 + 2, leaving 3 and then 1 or 2. Any remainder of 2 or less is never
		/// spawned, and a value of 0 or less spawns nothing.
		/// </summary>
		public void SpawnIncineratorDecorativesFromValue(int value)
		{
			List<int> decorativeValuesList = new List<int>();
			for (int i = 1; (value > 0) && (i < NB_DECORATIVES); i++)
			{
				while (value > dDecorativeToGold[NB_DECORATIVES - i])
				{
					int grade;
					if (Random.value > 0.5f)
					{
						grade = Mathf.Max(0, NB_DECORATIVES - i - 1);
					}
					else
					{
						grade = NB_DECORATIVES - i;
					}

					value -= (int)dDecorativeToGold[grade];
					decorativeValuesList.Add(grade);
				}
			}

			StartCoroutine(SpawnDecorativesFromList(decorativeValuesList));
		}

		/// <summary>
		/// Launches one coin from the incinerator every 0.2–0.25 s, in list order.
		/// </summary>
		private IEnumerator SpawnDecorativesFromList(List<int> listDecorativeValues)
		{
			foreach (int grade in listDecorativeValues)
			{
				GenerateDecorativeWithForce((ItemGrade)grade, SpawnPointIncinerator.position, GetRandomIncineratorSpawnForce());
				yield return new WaitForSeconds(0.2f + Random.value * 0.05f);
			}
		}

		public Vector3 GetRandomIncineratorSpawnForce()
		{
			// The launch force is always up and toward positive x and z: x in 65–90, y in 380–410
			// and z in 35–85.
			return new Vector3(65f + Random.value * 25f, 380f + Random.value * 30f, 35f + Random.value * 50f);
		}

		/// <summary>
		/// Linear search comparing GameObjects. It logs a warning and returns null when no box
		/// matches.
		/// </summary>
		public ItemLootBox FindItemLootBoxByTransform(Transform t)
		{
			foreach (ItemLootBox item in ListItemLootBox)
			{
				if (item.TItem.gameObject == t.gameObject)
				{
					return item;
				}
			}

			Debug.LogWarning("GAME:FindItemLootBoxByTransform: no correct ItemLootBox found for " + t.name);
			return null;
		}

		/// <summary>
		/// Searches the scene loot first, then the inventory, so one transform resolves from either
		/// list.
		/// </summary>
		public ItemLoot FindItemLootByTransform(Transform t)
		{
			foreach (ItemLoot item in ListItemLoot)
			{
				if (item.TItem.gameObject == t.gameObject)
				{
					return item;
				}
			}

			foreach (ItemLoot item in ListItemLootInInventory)
			{
				if (item.TItem.gameObject == t.gameObject)
				{
					return item;
				}
			}

			Debug.LogWarning("GAME:FindItemLootByTransform: no correct ItemLoot found for " + t.name);
			return null;
		}

		/// <summary>
		/// Searches free decoratives first, then ones already flying to a panel.
		/// </summary>
		public ItemDecorative FindItemDecorativeByTransform(Transform t)
		{
			foreach (ItemDecorative item in ListItemDecorative)
			{
				if (item.TItem.gameObject == t.gameObject)
				{
					return item;
				}
			}

			foreach (ItemDecorative item in ListItemDecorativeGrabbed)
			{
				if (item.TItem.gameObject == t.gameObject)
				{
					return item;
				}
			}

			Debug.LogWarning("GAME:FindItemDecorativeByTransform: no correct ItemDecorative found for " + t.name);
			return null;
		}

		/// <summary>
		/// Returns null at once for transforms tagged "Decorative". Otherwise it tries boxes, then
		/// loot, then decoratives, and each failed search logs its own warning before the last one.
		/// </summary>
		public Item FindItemByTransform(Transform t)
		{
			if (t.tag == "Decorative")
			{
				return null;
			}
			Item i = FindItemLootBoxByTransform(t);
			if (i == null)
			{
				i = FindItemLootByTransform(t);
			}
			if (i == null)
			{
				i = FindItemDecorativeByTransform(t);
			}
			if (i == null)
			{
				Debug.LogWarning("GAME:FindItemByTransform: item " + t.name + " is not a Loot or a LootBox");
			}
			return i;
		}

		/// <summary>
		/// A new best needs strictly higher power. On a tie the current best stays, and a replaced
		/// best gets the normal text colour back.
		/// </summary>
		public void UpdateBestLoot(ItemLoot il)
		{
			ItemLoot ilCurrentBest = dBestLootPerCategory[il.ItemCategory];
			if (ilCurrentBest == null)
			{
				SetBestInventoryLoot(il.ItemCategory, il);
			}
			else
			{
				if (il.PowerLevel > ilCurrentBest.PowerLevel)
				{
					ChangeLootTextColor(ilCurrentBest, false);
					SetBestInventoryLoot(il.ItemCategory, il);
				}
			}
		}

		public ItemLoot GetCurrentBestInventoryLoot(ItemCategory cat)
		{
			return dBestLootPerCategory[cat];
		}

		/// <summary>
		/// Accepts null to clear a category. The power level is recalculated either way, and only a
		/// non-null item is coloured as best.
		/// </summary>
		public void SetBestInventoryLoot(ItemCategory cat, ItemLoot il)
		{
			dBestLootPerCategory[cat] = il;
			RecalculateTotalPowerLevel();
			if (il != null)
			{
				ChangeLootTextColor(il, true);
			}
		}

		/// <summary>
		/// Only a strictly higher power replaces the leader, so the first-listed item wins a tie.
		/// Returns null when the inventory has no item in the category.
		/// </summary>
		public ItemLoot FindBestLootPowerLevelInInventoryByCategory(ItemCategory cat)
		{
			ItemLoot ilBest = null;
			foreach (ItemLoot il in ListItemLootInInventory)
			{
				if (il.ItemCategory == cat)
				{
					if ((ilBest == null) || (il.PowerLevel > ilBest.PowerLevel))
					{
						ilBest = il;
					}
				}
			}
			return ilBest;
		}

		/// <summary>
		/// Sums the power of the best loot in each category, then floats the change on both power
		/// panels. The difference uses the old CurrentPowerLevel, so it must be computed before the
		/// assignment at the end. A negative change shows without "+" because GetShortTextValue
		/// prints the minus.
		/// </summary>
		private void RecalculateTotalPowerLevel()
		{
			int newTotalPowerLevel = 0;
			foreach (KeyValuePair<ItemCategory, ItemLoot> dico in dBestLootPerCategory)
			{
				if (dico.Value != null)
				{

					newTotalPowerLevel += dico.Value.PowerLevel;
					Debug.Log("GAME:UpdateTotalPowerLevel: current best " + dico.Key + " : " + dico.Value.ItemName + ", PWR=" + dico.Value.PowerLevel);
				}
			}
			Debug.Log("GAME:UpdateTotalPowerLevel: TOTAL PWR=" + newTotalPowerLevel);

			int pwrDiff = newTotalPowerLevel - (int)CurrentPowerLevel;
			string sign = string.Empty;
			if (pwrDiff >= 0)
			{
				sign = "+";
			}
			sign += GetShortTextValue(pwrDiff);
			GenerateTextWithPhysics(TextDropZonePowerLevel.transform.position + new Vector3(0.6f, 0f, -0.6f), TextDropZonePowerLevel.transform.rotation, sign, 0, ResourceType.PowerLevel, new Vector3(50f, 75f, -50f));
			GenerateTextWithPhysics(TextInventoryPowerLevel.transform.position + new Vector3(0.3f, 0.3f, -0.6f), TextInventoryPowerLevel.transform.rotation, sign, 0, ResourceType.PowerLevel, new Vector3(-50f, 100f, -15f - 3f * dBonusLevel[BonusType.InventorySlots]));

			CurrentPowerLevel = (uint)newTotalPowerLevel;
		}

		/// <summary>
		/// Colours the first three children of the loot, so every loot prefab needs at least three
		/// children with MeshRenderers.
		/// </summary>
		private void ChangeLootTextColor(ItemLoot il, bool isBestLoot)
		{
			Color c;
			if (isBestLoot)
			{
				c = new Color(.4f, 0f, .6f);
			}
			else
			{
				c = new Color(.094f, .031f, 0f);
			}
			for (int i = 0; i < 3; i++)
			{
				il.TItem.GetChild(i).GetComponent<MeshRenderer>().material.SetColor("_Color", c);
			}
		}

		/// <summary>
		/// Pitch is the screen angle minus the mouse's vertical ratio, and yaw is its horizontal
		/// ratio. The camera eases 10% toward that target each frame.
		/// </summary>
		private void MoveCamera()
		{
			currentCameraTargetAngle = new Vector3(cameraTargetAngle - InteractionHandler.MousePositionRatio.y, InteractionHandler.MousePositionRatio.x, 0f);
			mainCamera.transform.localEulerAngles = AngleLerp(mainCamera.transform.localEulerAngles, currentCameraTargetAngle, .1f);
		}

		/// <summary>
		/// Mathf.LerpAngle takes the shortest way around 360°, so angles reported near 350° ease
		/// toward small targets without swinging the long way round.
		/// </summary>
		private Vector3 AngleLerp(Vector3 StartAngle, Vector3 FinishAngle, float t)
		{
			float xLerp = Mathf.LerpAngle(StartAngle.x, FinishAngle.x, t);
			float yLerp = Mathf.LerpAngle(StartAngle.y, FinishAngle.y, t);
			float zLerp = Mathf.LerpAngle(StartAngle.z, FinishAngle.z, t);
			Vector3 Lerped = new Vector3(xLerp, yLerp, zLerp);
			return Lerped;
		}

		/// <summary>
		/// The screens stack as Shop, then LootDrop, then Inventory. Up from Shop changes nothing,
		/// but the raycast plane is still reset. The up arrow is hidden only on Shop.
		/// </summary>
		public void OnArrowUpClick()
		{
			if (CurrentScreenType == ScreenType.Inventory)
			{
				CurrentScreenType = ScreenType.LootDrop;
				ButtonArrowUp.SetActive(true);
				ButtonArrowDown.SetActive(true);
				cameraTargetAngle = cameraAngleLootDrop;
			}
			else if (CurrentScreenType == ScreenType.LootDrop)
			{
				CurrentScreenType = ScreenType.Shop;
				ButtonArrowUp.SetActive(false);
				ButtonArrowDown.SetActive(true);
				cameraTargetAngle = cameraAngleShop;
			}
			InteractionHandler.SetRaycastPlaneNormal();
		}

		/// <summary>
		/// Mirrors OnArrowUpClick. The down arrow is hidden only on Inventory, and down from
		/// Inventory changes nothing.
		/// </summary>
		public void OnArrowDownClick()
		{
			if (CurrentScreenType == ScreenType.Shop)
			{
				CurrentScreenType = ScreenType.LootDrop;
				ButtonArrowUp.SetActive(true);
				ButtonArrowDown.SetActive(true);
				cameraTargetAngle = cameraAngleLootDrop;
			}
			else if (CurrentScreenType == ScreenType.LootDrop)
			{
				CurrentScreenType = ScreenType.Inventory;
				ButtonArrowUp.SetActive(true);
				ButtonArrowDown.SetActive(false);
				cameraTargetAngle = cameraAngleInventory;
			}
			InteractionHandler.SetRaycastPlaneNormal();
		}
	}
}
