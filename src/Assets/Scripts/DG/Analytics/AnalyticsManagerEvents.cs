/*
 * Declares one shared AnalyticsVO per tracked event as a public static field, so callers pass a
 * ready-made instance instead of building a name and tokens at each call site. Every entry passes
 * its own field name as the event name, then an Android token, then an iOS token, in the order the
 * AnalyticsVO constructor expects. Static initializers create the fields in source order the first
 * time the class is used, and nothing in this class reads them back. The grouping by prefix (MISC,
 * IAP, CITY, GEMS, BATTLE, TUTO, WORKER, HOUSE) exists only in the names.
 */
namespace DG.Stats
{

/// <summary>
/// Static, so no instance is ever created; each field is one object shared by every caller.
/// </summary>
public static class AnalyticsManagerEvents {
					
	/// <summary>
	/// The first argument repeats the field name exactly, and it is that string, not the field
	/// name, that EventName returns, so keep the two in step when adding or renaming an entry.
	/// </summary>
	public static AnalyticsVO MISC_Background = new AnalyticsVO( "MISC_Background", "uujf6o", "dx7zjg" );
	public static AnalyticsVO MISC_Enter_Game = new AnalyticsVO( "MISC_Enter_Game", "kjta5l", "1o25tl" );
	public static AnalyticsVO MISC_Connexion_Lost	= new AnalyticsVO( "MISC_Connexion_Lost", "s56wl3", "4x2z0h" );
	/// <summary>
	/// The IAP prefix in the string is what the object carries, not its position among the MISC
	/// entries.
	/// </summary>
	public static AnalyticsVO IAP_Vungle_Seen = new AnalyticsVO( "IAP_Vungle_Seen", "sm60nh", "e8is09" );
	
	/// <summary>
	/// The second argument becomes AdjustAndroidToken and the third AdjustiOSToken; both are plain
	/// strings, so swapping them compiles without complaint and hands each platform the other's
	/// token.
	/// </summary>
	public static AnalyticsVO CITY_LevelUp_Building = new AnalyticsVO( "CITY_LevelUp_Building","ulpid8", "fe17sb" );	
	public static AnalyticsVO CITY_Collect_Pit = new AnalyticsVO( "CITY_Collect_Pit", "w3bl7q", "46roip" );
	public static AnalyticsVO CITY_Remove_Snow = new AnalyticsVO( "CITY_Remove_Snow",	"ad2an0", "w0ds8t" );
	public static AnalyticsVO CITY_Produce_Troop	= new AnalyticsVO( "CITY_Produce_Troop", "msig9r", "j9roj5" );
	
	/// <summary>
	/// The four build-panel entries differ only in their suffix, and each has its own token pair,
	/// so no two of them share a token.
	/// </summary>
	public static AnalyticsVO CITY_Open_BuildPanelEconomy = new AnalyticsVO( "CITY_Open_BuildPanelEconomy", "4nzq7k", "6rr66g" );
	public static AnalyticsVO CITY_Open_BuildPanelMilitary = new AnalyticsVO( "CITY_Open_BuildPanelMilitary", "63dix0", "3kziz6" );	
	public static AnalyticsVO CITY_Open_BuildPanelWorkers = new AnalyticsVO( "CITY_Open_BuildPanelWorkers", "v5db9r", "6ntrrb" );
	public static AnalyticsVO CITY_Open_BuildPanelTraps = new AnalyticsVO( "CITY_Open_BuildPanelTraps",	"r8fctc", "7r07mu" );

	public static AnalyticsVO CITY_Open_QuestsPanel = new AnalyticsVO( "CITY_Open_QuestsPanel", "ejdgn7", "lyy5tg" );
	public static AnalyticsVO CITY_Open_ReportsPanel = new AnalyticsVO( "CITY_Open_ReportsPanel", "vytm40", "6ogyvm" );
	public static AnalyticsVO CITY_Open_TroopsPanel	= new AnalyticsVO( "CITY_Open_TroopsPanel", "imtfp3", "qjejqb" );
	public static AnalyticsVO CITY_Open_FriendsPanel	= new AnalyticsVO( "CITY_Open_FriendsPanel", "63tz7g", "3lt96t" );
	
	/// <summary>
	/// BuyGemsContentBehaviour passes PopupEventType.Prompted and Complete to LogBuyGems; these
	/// resource and gem entries come in pairs with the same two suffixes.
	/// </summary>
	public static AnalyticsVO CITY_NeedResources_Prompted	= new AnalyticsVO( "CITY_NeedResources_Prompted", "x4118t", "7ykaez" );
	public static AnalyticsVO CITY_NeedResources_Complete	= new AnalyticsVO( "CITY_NeedResources_Complete", "rhlyl0", "kaf2kt" );	
	public static AnalyticsVO CITY_NeedGems_Prompted = new AnalyticsVO( "CITY_NeedGems_Prompted",	"ih6pl0", "nfaccf" );
	public static AnalyticsVO CITY_NeedGems_Complete = new AnalyticsVO( "CITY_NeedGems_Complete",	"4s89m3", "xzygq6" );	
	public static AnalyticsVO CITY_Open_ShopPanel = new AnalyticsVO( "CITY_Open_ShopPanel", "je8veq", "l9fxpa" );
	
	/// <summary>
	/// Request, Succeed and Fail are three separate objects, one per stage of a payment, each with
	/// its own tokens.
	/// </summary>
	public static AnalyticsVO IAP_Payment_Request = new AnalyticsVO( "IAP_Payment_Request", "1mckcc", "3s75xe" );
	public static AnalyticsVO IAP_Payment_Succeed = new AnalyticsVO( "IAP_Payment_Succeed", "q6x54a", "cp6yt6" );
	public static AnalyticsVO IAP_Payment_Fail	= new AnalyticsVO( "IAP_Payment_Fail", "6tpr97", "cm3o5l" );
	
	public static AnalyticsVO GEMS_Received = new AnalyticsVO( "GEMS_Received", "2n3qrr", "srpsx5" ); 
	public static AnalyticsVO GEMS_Spent	= new AnalyticsVO( "GEMS_Spent", "35ejoz", "tje01t" );
	/// <summary>
	/// This entry passes string.Empty for both tokens, so it carries a name but no platform token;
	/// TUTO_STEP is the only other entry built this way.
	/// </summary>
	public static AnalyticsVO GEMS_Spent_AfterPurchase = new AnalyticsVO( "GEMS_Spent_AfterPurchase", string.Empty, string.Empty );
	
	/// <summary>
	/// Event names are case-sensitive strings: this one is spelled PVP while the next two use PvP,
	/// and each is reported exactly as written.
	/// </summary>
	public static AnalyticsVO BATTLE_PVP_Scout = new AnalyticsVO( "BATTLE_PVP_Scout", "f9jsq6", "ikq3v5" );
	public static AnalyticsVO BATTLE_PvP_Start = new AnalyticsVO( "BATTLE_PvP_Start","ncv8pd", "c6xsfh" );
	public static AnalyticsVO BATTLE_PvP_End	= new AnalyticsVO( "BATTLE_PvP_End", "iu5lf1", "y94zv7"  );
	
	/// <summary>
	/// The order of declarations in this class does not affect any value, so the two splash-screen
	/// entries sit beside the PvE pair without effect.
	/// </summary>
	public static AnalyticsVO BATTLE_PvE_Start	= new AnalyticsVO( "BATTLE_PvE_Start", "7l6rmo", "3gwlhg" );
	public static AnalyticsVO BATTLE_PvE_End		= new AnalyticsVO( "BATTLE_PvE_End", "lvlnnw", "lwtn8i" );
	public static AnalyticsVO MISC_SplashScreen_Studio = new AnalyticsVO( "MISC_SplashScreen_Studio", "jdzjql", "y56m5q" );
	public static AnalyticsVO MISC_SplashScreen_Game = new AnalyticsVO( "MISC_SplashScreen_Game",	"h011rz", "akcb3s" );	
	
	/// <summary>
	/// Seven tutorial completion entries, each with its own token pair; TUTO_STEP at the end is the
	/// tutorial entry built without tokens.
	/// </summary>
	public static AnalyticsVO TUTO_Arrived_Completed = new AnalyticsVO( "TUTO_Arrived_Completed", "gu9a0k", "aw6mka" );
	public static AnalyticsVO TUTO_Smoke_Completed = new AnalyticsVO( "TUTO_Smoke_Completed", "ug0ofr", "xajg3c" );
	public static AnalyticsVO TUTO_Message_Completed = new AnalyticsVO( "TUTO_Message_Completed", "6l2zah", "8jmp7b" );
	public static AnalyticsVO TUTO_Villain_Completed = new AnalyticsVO( "TUTO_Villain_Completed", "18tz1m", "8wslcx" );
	public static AnalyticsVO TUTO_Rebuild_Completed = new AnalyticsVO( "TUTO_Rebuild_Completed",	"52vdqg", "3hhqkl" );
	public static AnalyticsVO TUTO_Traditions_Completed = new AnalyticsVO( "TUTO_Traditions_Completed", "5dedr6", "6tzm1t" );
	public static AnalyticsVO TUTO_Name_Completed = new AnalyticsVO( "TUTO_Name_Completed", "74wdq1", "kemaa1" );
	
	/// <summary>
	/// Attempt, Fail and Succeed for worker purchases follow the same three-stage pattern as the
	/// IAP entries, as distinct objects with distinct tokens.
	/// </summary>
	public static AnalyticsVO WORKER_Purchase_Attempt	= new AnalyticsVO( "WORKER_Purchase_Attempt", "1n234i", "h1d0j8" );
	public static AnalyticsVO WORKER_Purchase_Fail = new AnalyticsVO( "WORKER_Purchase_Fail", "cu8cfl", "v4uk0d" );
	public static AnalyticsVO WORKER_Purchase_Succeed	= new AnalyticsVO( "WORKER_Purchase_Succeed","xic8u5","8gg4k2" );
	
	/// <summary>
	/// The spelling "Authentification" appears in both the field and the string, and the two must
	/// stay identical.
	/// </summary>
	public static AnalyticsVO MISC_Authentification_Checked	= new AnalyticsVO( "MISC_Authentification_Checked","eor1do","vzhod0" );
	public static AnalyticsVO MISC_BackEnd_InfoRequest = new AnalyticsVO( "MISC_BackEnd_InfoRequest",	"yr1tti", "32pp1a" );
	
	public static AnalyticsVO CITY_HouseBuildingClaimed	= new AnalyticsVO( "CITY_HouseBuildingClaimed", "7c5ngb", "a6xx2k" );
	public static AnalyticsVO CITY_HouseChosen	= new AnalyticsVO( "CITY_HouseChosen", "z4jtws", "1osoyy" );	
	public static AnalyticsVO MISC_Visit = new AnalyticsVO( "MISC_Visit", "wq4i1z", "xrjbs9" );
	public static AnalyticsVO MISC_Like = new AnalyticsVO( "MISC_Like", "41dtcl", "gtth82" );	
	
	public static AnalyticsVO MISC_GameCenter_ConnectionAttempt = new AnalyticsVO( "MISC_GameCenter_ConnectionAttempt", "1xq4d2", "9g0lf9" );
	public static AnalyticsVO MISC_GameCenter_ConnectionValidation	= new AnalyticsVO( "MISC_GameCenter_ConnectionValidation", "qsvsgq", "a2ki93" );
	public static AnalyticsVO MISC_InviteFriend	= new AnalyticsVO( "MISC_InviteFriend", "wmxcz2", "ejjf6l" );
	
	public static AnalyticsVO CITY_QuestCompleted = new AnalyticsVO( "CITY_QuestCompleted", "srig44",	"zbi6ew" );
	
	public static AnalyticsVO TUTO_FirstTextCompleted	= new AnalyticsVO( "TUTO_FirstTextCompleted", "tpbj3k", "nedn3h" );
	public static AnalyticsVO TUTO_ArcherSpawned = new AnalyticsVO( "TUTO_ArcherSpawned", "pz0emy", "wkb8no" );	
	public static AnalyticsVO TUTO_SecondTextCompleted	= new AnalyticsVO( "TUTO_SecondTextCompleted", "gtdud6", "nfb2l4" );
	public static AnalyticsVO TUTO_SwordmanSpawned = new AnalyticsVO( "TUTO_SwordmanSpawned", "qvscpd", "zeqbfr" );
	
	/// <summary>
	/// The free-worker panel has four separate entries: open, close, validate and purchase.
	/// </summary>
	public static AnalyticsVO CITY_Open_FreeWorkerPanel	= new AnalyticsVO( "CITY_Open_FreeWorkerPanel","py4nr1", "knjmm8" );
	public static AnalyticsVO CITY_Close_FreeWorkerPanel = new AnalyticsVO( "CITY_Close_FreeWorkerPanel", "sfgx62", "stj2w5" );	
	public static AnalyticsVO CITY_Validate_FreeWorkerPanel	=	new AnalyticsVO( "CITY_Validate_FreeWorkerPanel", "mdjnte", "4zgjnz" );
	public static AnalyticsVO CITY_PurchaseWorker_FreeWorkerPanel = new AnalyticsVO( "CITY_PurchaseWorker_FreeWorkerPanel", "1p4kam", "trwh5h" );
	public static AnalyticsVO CITY_NeedMoreSpace_Displayed = new AnalyticsVO( "CITY_NeedMoreSpace_Displayed", "igvp8m", "jcv479" );

	/// <summary>
	/// This entry is separate from CITY_LevelUp_Building near the top, and the two have different
	/// tokens.
	/// </summary>
	public static AnalyticsVO CITY_Attempt_LevelUp_Building = new AnalyticsVO( "CITY_Attempt_LevelUp_Building", "w2lmup", "7g5v1k" );
	
	public static AnalyticsVO  BATTLE_Revive = new AnalyticsVO( "BATTLE_Revive", "dwfxk8", "75ha4r" );
	public static AnalyticsVO  BATTLE_Next = new AnalyticsVO( "BATTLE_Next", "6y445k", "91k59e" );

	public static AnalyticsVO  CITY_Open_StarterPackPopUp = new AnalyticsVO( "CITY_Open_StarterPackPopUp", "tk59hq", "2zq26s" );
	public static AnalyticsVO  CITY_Validate_StarterPackPopUp = new AnalyticsVO( "CITY_Validate_StarterPackPopUp", "r8bb6d", "rzt57z" );
	
    /// <summary>
    /// BATTLE_Barbarians_Start and BATTLE_Barbarians_End are declared apart, with HOUSE and chest
    /// entries between them.
    /// </summary>
    public static AnalyticsVO  BATTLE_Barbarians_Start = new AnalyticsVO( "BATTLE_Barbarians_Start", "r3ubg0", "m5q075" );

    public static AnalyticsVO  HOUSE_Send_Request = new AnalyticsVO( "HOUSE_Send_Request", "95illz", "kbo5of" );
	public static AnalyticsVO  CITY_Open_Chest = new AnalyticsVO( "CITY_Open_Chest", "iw7u1o", "ah4fnv" );

	public static AnalyticsVO  BATTLE_Barbarians_End = new AnalyticsVO( "BATTLE_Barbarians_End", "uk6y48", "um9vn4" );
	
	public static AnalyticsVO  HOUSE_Send_Unit = new AnalyticsVO( "HOUSE_Send_Unit", "taphju", "d5c617" );

	/// <summary>
	/// Built like GEMS_Spent_AfterPurchase, with string.Empty for both tokens; it is the last field
	/// initialised.
	/// </summary>
	public static AnalyticsVO TUTO_STEP = new AnalyticsVO ("TUTO_STEP", string.Empty, string.Empty);

}
}
