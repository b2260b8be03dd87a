using System;
using UnityEngine;
using DG.Commands.Base;
using DG.Commands.Game;
using DG.Commands.Net;
using DG.Core;
using DG.Model;
using DG.Shop;

/// <summary>
/// Script of the DungeonParkLoading scene: loads the game config, the game data, the resources and the save game
/// one after the other, then the home scene.
/// </summary>
public class DungeonParkLoading : MonoBehaviour
{
    private CommandStack commandStack;

    private void Start()
    {
        // When the game starts again, its data and prefabs are loaded anew
        DataManager.Instance.Get<GameModel>().ResetModel();
        DataManager.Instance.Get<PrefabModel>().ResetModel();

        commandStack = new CommandStack();
        commandStack.Add(new GetGameConfigCommand());
        // The resources are picked from the game data's paths, buildings, units and projectiles
        commandStack.Add(new GetGameDataCommand());
        commandStack.Add(new LoadResourcesCommand());
        commandStack.Add(new GetSaveGameCommand());
        commandStack.Complete += OnLoadingComplete;
        commandStack.Execute();
    }

    private void OnLoadingComplete(object sender, EventArgs e)
    {
        commandStack.Complete -= OnLoadingComplete;

        // The shop (its starter pack and the gem packs sold through billing) starts once, from the game data
        ShopManager.Instance.Init();

        // The home scene starts from the save game loaded here
        GameManager.Instance.isSavegameNeeded = false;
        GameManager.Instance.LoadManagement();
    }
}
