/*
 * Holds game tuning values as public get/set auto-properties with no logic, validation or defaults
 * of its own. Every value keeps its type's default (null for arrays, 0, false) until something
 * assigns it. The empty constructor only allows new GameConfig() with no arguments.
 */
using Zenrorel.IO;

public class GameConfig {
	public GameConfig() {
		
	}

	public string GameVersion { get; set; }
	
	public bool IOSIAPSandbox { get; set; }

	public int[] InitialResources { get; set; }
	
	/// <summary>
	/// Nothing here checks that each Ranges array and its Cost array have matching lengths.
	/// </summary>
	public int[] GemsCalculatorResourcesToGemsRanges { get; set; }
	public int[] GemsCalculatorResourcesToGemsCost { get; set; }
	
	public int[] GemsCalculatorTimeToGemsRanges { get; set; }
	public int[] GemsCalculatorTimeToGemsCost { get; set; }
	
	/// <summary>
	/// This ratio is a float, while the troop and rubble ratios below are ints and cannot hold
	/// fractions.
	/// </summary>
	public float CancelBuildingResourcesRatio { get; set; }
	public int CancelTroopsResourcesRatio { get; set; }
	public int CancelRubbleResourcesRatio { get; set; }

	public int BattleScoutTime { get; set; }
	public int BattleTime { get; set; }
	public float BattleLootableResourcesPercent { get; set; }
    public float BattleLootablePendingResourcesPercent { get; set; }
    public int BattleServerResponseTimeOut { get; set; }

	public int[] BattleScoutCosts {get; set; }
	public int BattleUserImmunity {get; set; }

	/// <summary>
	/// This is an int here, whereas Config.UnitHealthBarTime is a float defaulting to 2.0.
	/// </summary>
	public int UnitHealthBarTime {get ; set;}
    public int DefaultWorkersCount { get; set; }
    public int MaxWorkersCount { get; set; }

	/// <summary>
	/// This is the only float array here; MatchMakingRangeMin beside it is an int.
	/// </summary>
	public float[] MatchMakingRanges {get; set;}
	public int MatchMakingRangeMin {get; set;}

	public int MatchMakingUserActiveTime {get; set;}

	public int MatchMakingMinStrongholdLevel {get; set;}

	public int HouseNeededStrongholdLevel { get; set; }
	public int[] ChangeHouseCost { get; set; }

	public int MaxTreasureChests { get; set; }
	public int TreasureChestSpawnTime { get; set; }

	public int MaxBarbarians { get; set; }
	public int BarbarianSpawnTime { get; set; }
	public float InitialBarbarianSpawnPercent { get; set; }
	public int BarbarianSpawnRateMin { get; set; }
	public int BarbarianSpawnRateMax { get; set; }

	public int TroopRequestExpirationTime { get; set; }

	public int MaxHouseUnits { get; set; }
	public int HouseUnitGenerationTime { get; set; }

	public int OfferRegularity { get; set; }

	public bool IsRateUsEnabled { get; set; }

	public int PvPGemsCost { get; set; }

	public int PathFindingClusterSize { get; set; }

	public int MaxDisplayableUserLikes { get; set; }
    public int MaxDisplayableHouseGifts { get; set; }

    public bool EnableChat { get; set; }

    public bool EnableReplay { get; set; }

    /// <summary>
    /// ServerRequestStreamCommand splits its data with its own fixed 65536-character packet size
    /// and does not read this value.
    /// </summary>
    public int GameSparksStreamPacketSize { get; set; }

    public int RateMePopupDelay { get; set; }
	public int RateMeReward { get; set; }

    public int MouseZoomFactor { get; set; } 

	public int CycleDefaultTime {get; set;}

	public int CycleMessageTimeBeforeEnd {get; set;}
	public int CycleDisableAttacksTimeBeforeEnd {get; set;}
	public int CycleDefaultProcessTime {get; set;}
	public int CyclePreventNewUserTimeBeforeEnd {get; set;}
	
	public int[] CyclePlayerRewards {get; set;}
	public int[] CycleHouseRewards {get; set;}

	public int[] VideoReward { get; set; }

	public int NoActivityPopupTime { get; set; }

	public int[] VideoBuildingCoords { get; set; }
}
