/*
 * Exercises the game's start-up end to end against a scripted GameSparks server, advancing
 * simulated time with Host.Run until a condition holds or the time runs out. Each test resets the
 * host and the server, registers the start scenes, optionally overrides the answers for chosen
 * services, and then starts. The server's Received log records every request in order, so tests
 * can check which services were called and how often. The DataManager models, the PlayerConfig
 * settings, the SoundManager sources and the popups show the resulting state for loading,
 * reloading, idling, rating, maintenance, cycles, pushed messages, sound settings and a tutorial
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Core;
using DG.Model;
using DG.UI;
using DG.VO;
using DungeonPark.Example;
using GameSparks;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace DungeonPark.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Authentication answer flagged as maintenance; it is given to the authentication request
        /// so that the start stops before any game data is asked for.
        /// </summary>
        private const string Maintenance = "{\"Success\": true, \"Data\": {\"IsMaintenance\": true}}";

        /// <summary>
        /// Resets Host and the server first, so requests and objects from an earlier test never
        /// reach Received or the scene, and turns sound and music on so the sound assertions don't
        /// depend on earlier settings. Registration must come before Start.
        /// </summary>
        private static void StartGame(Func<GameSparksServer.Request, string> answers = null)
        {
            Host.Reset();
            GameSparksServer.Reset();
            PlayerConfig.Instance.Sound = true;
            PlayerConfig.Instance.Music = true;
            StartScenes.Register(StartScenes.DefaultServerFolder);
            if (answers != null)
            {
                // The override returns null for services it doesn't handle, and ?? then falls back
                // to the answer file. An override therefore only needs the services it changes,
                // and it stays in place for any later restart within the test.
                GameSparksServer.Responder = request => answers(request) ?? GameSparksServer.ReadAnswerFile(request);
            }
            StartScenes.Start();
        }

        private static IEnumerable<AudioSource> Sources(SoundManager sound)
        {
            // Every AudioSource on the sound manager's object, so tests can count the ones
            // playing.
            return sound.GetComponents(typeof(AudioSource)).Cast<AudioSource>();
        }

        private static List<string> Services()
        {
            // Service names of all requests received so far, in order of arrival.
            return GameSparksServer.Received.Select(request => request.Service).ToList();
        }

        [Fact]
        public void TheStartReachesTheHomeStateWithTheSaveGame()
        {
            StartGame();

            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));

            List<string> services = Services();
            // Keeps only authentication and Get* services and checks the first four, so the load
            // order (authenticate, config, game data, save game) is asserted while other requests
            // in between are ignored.
            Assert.Equal(new[] { "DeviceAuthenticationRequest", "GetGameConfigR", "GetGameDataR", "GetSaveGameR" },
                services.Where(s => s == "DeviceAuthenticationRequest" || s.StartsWith("Get")).Take(4));

            UserModel userModel = DataManager.Instance.Get<UserModel>();
            Assert.Equal("Example Keeper", userModel.DisplayName);
            Assert.Equal(1200, userModel.GetResource(Resource.Gold));
            Assert.Equal(2, DataManager.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.None].Count);
            // The home state plays the manage music on one of the sound manager's sources.
            Assert.Contains(Sources(SoundManager.i), source => source.isPlaying && source.clip == SoundManager.i.music_manage);
        }

        [Fact]
        public void ReloadingTheGameLoadsItsDataAgainAndReturnsHome()
        {
            StartGame();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));

            GameManager.Instance.ReloadGame();

            // Leaving home happens as soon as ReloadGame is called, before any time is run.
            Assert.False(StartScenes.HomeStateReached());
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
            // Two GetGameDataR requests, one for each start, show that the reload fetches the data
            // again instead of keeping it; the unchanged building count shows the map is rebuilt
            // rather than added to.
            Assert.Equal(2, Services().Count(service => service == "GetGameDataR"));
            Assert.Equal(2, DataManager.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.None].Count);
        }

        [Fact]
        public void AnIdlePlayerIsDisconnectedButATouchKeepsTheGameOn()
        {
            StartGame();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
            // Idle limit of 5 s. Traced: the pointer held down for 6 s doesn't count as idle;
            // after release, 4 s is under the limit, so no message appears; 2 more seconds make 6
            // s, so the connection message appears and GameSparks is no longer available.
            DataManager.Instance.Get<ConfigModel>().GameConfig.NoActivityPopupTime = 5;
            AndroidMessage before = AndroidMessage.Last;

            Input.PointerDown(Vector3.zero);
            Host.Run(6f);
            Input.PointerUp();
            Host.Run(4f);
            Assert.Same(before, AndroidMessage.Last);

            Host.Run(2f);
            Assert.Equal("WF_OS_CONNECTION_3", AndroidMessage.Last.title);
            Assert.False(GameSparks.GameSparksApi.isAvailable);
        }

        [Fact]
        public void TheRatePopupWaitsADayAfterANo()
        {
            StartGame();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));

            // ShowRateMe returns true when it shows the popup; after No it returns false, and the
            // next prompt is set to the fixed base value plus 24 * 60 * 60 = 86400 s, one day.
            Assert.True(GameManager.Instance.ShowRateMe());
            RateGameContent content = (RateGameContent)Object.FindObjectOfType(typeof(RateGameContent));
            content.noButton.Click();

            Assert.False(GameManager.Instance.ShowRateMe());
            Assert.Equal(1700000000 + 24 * 60 * 60, PlayerConfig.Instance.NextRatePopupPrompt);
        }

        [Fact]
        public void MaintenanceShowsItsPopupThenReloadsTheFirstScene()
        {
            // The last message is captured before the start, so the wait below only succeeds on a
            // new message.
            AndroidMessage before = AndroidMessage.Last;
            StartGame(request => request.Service == "DeviceAuthenticationRequest" ? Maintenance : null);

            Assert.True(Host.Run(10f, () => AndroidMessage.Last != before));
            Assert.Equal("WF_OS_MAINTENANCE_1", AndroidMessage.Last.title);
            // Only the authentication request was sent: nothing is loaded under maintenance.
            Assert.Single(Services());

            AndroidMessage.Last.Click();

            // The first scene starts again and authenticates again; the models are registered once
            Assert.True(Host.Run(10f, () => Services().Count == 2));
            Assert.Equal("DeviceAuthenticationRequest", Services()[1]);
            // The override still answers maintenance to the second authentication, so loading
            // stops there again and no config is requested.
            Assert.DoesNotContain("GetGameConfigR", Services());
        }

        [Fact]
        public void APreventedConnectionWaitsForTheCycleEndThenReloads()
        {
            // Received already holds the current request when the responder runs, so Count == 1
            // picks only the first authentication; the later one falls back to the files. UTCTime
            // 1000 and EndTime 1003 leave 3 s of cycle.
            StartGame(request => request.Service == "DeviceAuthenticationRequest" && GameSparksServer.Received.Count == 1
                ? "{\"Success\": true, \"Data\": {\"IsCycle\": true, \"IsCycleInitialized\": true, \"PreventConnectionToCycle\": true, "
                  + "\"UTCTime\": 1000, \"Cycle\": {\"EndTime\": 1003}}}" : null);
            Assert.True(Host.Run(10f, () => PopupManager.Instance.CurrentPopup != null));

            PopupManager.Instance.CurrentPopup.okButton.Click();
            // OK pressed with about 2 s of the cycle still left sends nothing new, so the game
            // doesn't reconnect early.
            Host.Run(1f);
            Assert.Single(Services());

            // Once the cycle's remaining 3 s are over, OK starts the game again
            Host.Run(3f);
            PopupManager.Instance.CurrentPopup.okButton.Click();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
            // Two authentications: the blocked one and the one after the cycle ended.
            Assert.Equal(2, Services().Count(service => service == "DeviceAuthenticationRequest"));
        }

        [Fact]
        public void ACycleBeingProcessedGoesThroughTheCleanSceneToTheCycleResults()
        {
            // The first authentication reports a cycle being processed, and the cycle results
            // report 2 s remaining, which keeps the start button hidden.
            StartGame(request => request.Service == "DeviceAuthenticationRequest" && GameSparksServer.Received.Count == 1
                ? "{\"Success\": true, \"Data\": {\"IsCycle\": true, \"IsCycleInitialized\": true, \"IsCycleProcessing\": true}}"
                : request.Service == "GetCycleCompleteInfosR"
                ? "{\"Success\": true, \"Data\": {\"RemainingTime\": 2, \"Resources\": [75, 0, 0, 0], \"PVEsCount\": 3}}" : null);

            Assert.True(Host.Run(10f, () => PopupManager.Instance.CurrentPopup != null));
            Assert.Equal("DungeonParkCycleComplete", GameManager.Instance.NextSceneToLoad);
            DG.UI.Panels.CycleCompletePanelBehaviour panel = (DG.UI.Panels.CycleCompletePanelBehaviour)Object.FindObjectOfType(typeof(DG.UI.Panels.CycleCompletePanelBehaviour));
            Assert.Equal("WFC_GENERAL_UI_9", panel.carryOverGemsLabel.text);
            Assert.False(panel.startButton.gameObject.activeSelf);

            // once the next cycle starts, the start button reloads the game
            Host.Run(3f);
            panel.startButton.Click();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
        }

        [Fact]
        public void ServerMessagesReachTheModelsOnlyWhileActivated()
        {
            StartGame();
            // Waits only until the map model exists, not until home, so the messages below arrive
            // while loading.
            Assert.True(Host.Run(10f, () => DataManager.Instance.Get<MapModel>() != null));
            List<ServiceMessageType> received = new List<ServiceMessageType>();
            GameManager.Instance.MessageReceived += (sender, args) => received.Add(args.Message.Type);

            // With MessageActivated off, the pushed RequestTroops message raises no event. Once it
            // is on, QUEST_UPDATE does, so only QUEST_UPDATE is recorded; each push needs a
            // Host.Step to be dispatched.
            GameManager.Instance.MessageActivated = false;
            GameSparksServer.PushScriptMessage("RequestTroops", "{}");
            Host.Step();
            GameManager.Instance.MessageActivated = true;
            GameSparksServer.PushScriptMessage("QUEST_UPDATE", "{\"id\": 1}");
            Host.Step();

            Assert.Equal(new[] { ServiceMessageType.QUEST_UPDATE }, received);

            // once home, the map owner's resources follow a pushed resources update
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
            GameSparksServer.PushScriptMessage("MAP_UPDATE_RESOURCES", "{\"Resources\": [7, 300, 200, 0], \"Source\": \"Gift\"}");
            Host.Step();
            UserModel user = DataManager.Instance.Get<UserModel>();
            // The pushed array gives 7 for diamonds and 300 for gold, by the order the assertions
            // read.
            Assert.Equal(7, user.GetResource(Resource.Diamond));
            Assert.Equal(300, user.GetResource(Resource.Gold));
        }

        [Fact]
        public void MusicAndLoopingSoundsFollowTheSettings()
        {
            StartGame();
            Host.Step();
            SoundManager sound = SoundManager.i;

            // With music and sound off, neither the music nor the looping sound starts a source.
            PlayerConfig.Instance.Music = false;
            sound.PlayMusic(sound.music_battle);
            PlayerConfig.Instance.Sound = false;
            sound.PlaySound(sound.ambient_loop, true);
            Assert.DoesNotContain(Sources(sound), source => source.isPlaying);

            PlayerConfig.Instance.Music = true;
            PlayerConfig.Instance.Sound = true;
            sound.PlayMusic(sound.music_battle);
            sound.PlaySound(sound.ambient_loop, true);
            sound.PlaySound(sound.ambient_loop, true);
            // Two playing sources after three calls: the music plus a single ambient loop, so
            // playing the same looping clip twice doesn't start a second source.
            Assert.Equal(2, Sources(sound).Count(source => source.isPlaying));

            // Stopping the loop by its clip and stopping the music leave every source silent.
            sound.StopSound(sound.ambient_loop);
            sound.StopMusic();
            Assert.DoesNotContain(Sources(sound), source => source.isPlaying);
        }

        [Fact]
        public void ATutorialStepShowsItsInfoThenWaitsForTheInputItAsksFor()
        {
            // A step: an info popup, a build to confirm, the production of unit 3, then the step saved
            string tutorial = "[{\"id\": 1, \"name\": \"First\", \"Actions\": [{\"Type\": 3, \"Params\": [\"WF_TUTO_TITLE\", \"WF_TUTO_TEXT\"]}, "
                + "{\"Type\": 5, \"Params\": [\"ConfirmBuild\"]}, {\"Type\": 5, \"Params\": [\"UnitProduced\", \"3\"]}, {\"Type\": 10, \"Params\": [\"1\"]}]}]";
            // The step is placed into the save game by replacing the empty Tutorial array in the
            // answer file.
            StartGame(request => request.Service == "GetSaveGameR"
                ? GameSparksServer.ReadAnswerFile(request).Replace("\"Tutorial\": []", "\"Tutorial\": " + tutorial) : null);
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
            Assert.Equal("WF_TUTO_TEXT", PopupManager.Instance.CurrentPopup.GetComponentInChildren<TextContentBehaviour>().text.text);

            // Traced: OK closes the info popup; the block added and unit 3 produced before the
            // build is confirmed don't count; the confirm meets the build action; unit 2 is the
            // wrong unit, so the step isn't saved yet.
            PopupManager.Instance.CurrentPopup.okButton.Click();
            ActionManager.i.OnBlockAdded();
            ActionManager.i.UnitProduced(3);
            ActionManager.i.ConfirmBuildClicked();
            ActionManager.i.UnitProduced(2);
            Host.Run(1f);
            Assert.DoesNotContain("UpdateTutorialStepR", Services());

            // Unit 3 after the confirm completes the last wait, and the save action sends
            // UpdateTutorialStepR.
            ActionManager.i.UnitProduced(3);
            Assert.True(Host.Run(1f, () => Services().Contains("UpdateTutorialStepR")));
        }
    }
}
