using UnityEngine;

namespace DG.Core {
    /// <summary>
    /// Paramètres de configuration de l'application
    /// </summary>
    public class Config : DGBehaviour {
		/// <summary>
		/// Public fields set in the scene or prefab override these initializers. Edit the inspector
		/// values to change them at runtime.
		/// </summary>
		public string[] resourceLocalizationKeys = {"WF_GENERAL_UI_7", "WF_GENERAL_UI_4", "WF_GENERAL_UI_5", "WF_GENERAL_UI_6"};

		public tk2dSprite[] resourceIcons;
		public tk2dClippedSprite[] resourceFill;
		public Color[] resourceColor;

		// Camera position
		public Vector3 hudCameraPosition = new Vector3(-5000f, 0f, 0f);
		
		// Spacing between menus
		public int menuSpacing = 2000;
		
		// Vitesse dans la map afin d'afficher notre village déplacé (en m/s)
		public int mapSpeed = 1000;
		public int MapSelectionMargin = 8;

		// Bouton de la maison
		public int ShopMainButtonWidthCount = 2;
		
		public int ShopMainButtonSpacingX = 420;
		public int ShopMainButtonStartX = -260;
		public int ShopMainButtonStartY = 80;
		
		public int ShopMainButtonSpacingY = 260;
		
		// Bouton des objets de la maison
		public int ShopItemButtonStartX = -290;
		public int ShopItemButtonSpacingX = 260;
		public int ShopItemButtonY = -45;
		
		// Boutons des BG buildings
		public float ShopWorkerButtonStartX = -335;
		public float ShopWorkerButtonSpacingX = 167.5f;
		
		// Battle
		public int BattleMenuItemButtonStartX = 220;
		public int BattleMenuItemButtonSpacingX = 265;

		public float UnitHealthBarTime = 2.0f;

		public Color ColorPathValid  = new Color(0f, 1.0f, 0f, 0.7f),
					 ColorPathInvalid  = new Color(1f, 0f, 0f, 0.7f),
					 ColorTransparent = new Color(1f, 1f, 1f, 0f);
		/// <summary>
		/// With 20000 objects, 0.00001 per step spreads them over 0.2 units of Z.
		/// </summary>
		public  float PositionZSortingOffset = 0.00001f; //only works for 20000 object, add 1 more 0 for more

		public Color WorkerUnavailableColor = new Color(0, 0, 0, 0.75f);
		public static string ENCRYPTION_KEY = "CHANGEME";
    }
}
