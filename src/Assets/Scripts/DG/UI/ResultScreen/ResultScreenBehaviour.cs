/*
 * Shows the end-of-battle screen. BattleResult fills in the title, banner colours, loot and trophy
 * labels, then schedules two delayed steps with Invoke: staggered reward icons after two seconds,
 * and casualty icons plus the action buttons after four. The delayed steps use the battle, config
 * and user models that Start caches, and all three buttons stay hidden until the casualty step
 * picks which to show. From there the player can finish through the done button, which raises
 * OnDone once, or head into another battle through OnNext or a revive command. Every route to a
 * new battle goes through FadeOut, which darkens a shared overlay and then loads the battle.
 */
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.Data;
using DG.UI.Panels.Components;
using DG.VO;
using DG.Stats;
using DG.Utils;
using DG.Commands.Net;
using System;
using Holoville.HOTween;

namespace DG.UI.ResultScreen
{
    public class ResultScreenBehaviour : DGBehaviour
    {
        public tk2dUIItem donebutton;
        public tk2dUIItem nextButton;
        public tk2dUIItem reviveNextButton;
        public tk2dTextMesh reviveCostLabel;
        public tk2dTextMesh nextFreeButtonLabel;
        public tk2dTextMesh nextPaidButtonLabel;
        public tk2dTextMesh nextAmountLabel;
        public tk2dTextMesh goldLabel;
        public tk2dTextMesh foodLabel;
        public tk2dTextMesh manaLabel;
        public tk2dTextMesh gemsLabel;
        public tk2dTextMesh trophyLabel;
        public GameObject trophy;
        public Transform content;
        public UnitInfoIconBehaviour unitIcon;
        public tk2dTextMesh victoryLabel;
        public SpriteRenderer victoryBg;
        public SpriteRenderer victoryArmy;
        public tk2dTextMesh noCasultiesLabel;
        public Transform rewardsAnchor;
        /// <summary>
        /// Indexes 0 to 3 are the loot icons in AttackerLootedResources order (0 gems, 1 gold, 2
        /// food, 3 mana, matching the labels set in BattleResult), and index 4 is the trophy icon.
        /// They should start inactive, because AddRewards lays out every entry that is active.
        /// </summary>
        public GameObject[] rewards;
        public tk2dTextMesh noRewardsLabel;
        /// <summary>
        /// Tinted as a group by ColorBanners with victoryColor or defeatColor.
        /// </summary>
        public tk2dClippedSprite[] bannerSprites;
        public Color victoryColor;
        public Color defeatColor;
        public Transform inner;
        private BattleResult battleResult;
        private BattleModel battleModel;
        private ConfigModel configModel;
        private UserModel userModel;
        /// <summary>
        /// Set only when the revive button is offered. OnAfterBattleComplete reads it to decide
        /// between showing a next button and fading out at once.
        /// </summary>
        private bool hasCasulties;
        /// <summary>
        /// Kept so the popup's click handler can be removed later, both after one click and in
        /// OnDestroy.
        /// </summary>
        private GemsPopupContentBehaviour buyResourcesContent;
        /// <summary>
        /// Raised at most once per subscription set, because ProcessClick unsubscribes itself
        /// before invoking it.
        /// </summary>
        public event Action OnDone;
        private void Start()
        {
            battleModel = DataManager.Instance.Get<BattleModel>();
            configModel = DataManager.Instance.Get<ConfigModel>();
            userModel = DataManager.Instance.Get<UserModel>();

            // All three action buttons stay hidden until AddCasualties decides which one fits the
            // outcome.
            this.donebutton.gameObject.SetActive(false);
            this.nextButton.gameObject.SetActive(false);
            this.reviveNextButton.gameObject.SetActive(false);
            // Only the done and revive handlers are wired here; the next button's handler depends
            // on battle type and is attached later.
            this.donebutton.OnClick += ProcessClick;
            this.reviveNextButton.OnClick += OnReviveNext;
            // Moves the screen to a fixed local position, far out along x and slightly forward in
            // z.
            base.gameObject.transform.localPosition = new Vector3(-14000.0f, 0.0f, -55.0f);
            // While tutorial steps remain, the hint arrow appears after four seconds. That is the
            // same delay as AddCasualties, which in tutorial mode moves the done button to (0,
            // -320), close to where the arrow points.
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
            {
                Invoke("ShowHintArrow", 4);
            }
        }

        void ShowHintArrow()
        {
            // Parented to this screen and put on the popup layer, so it draws with the popup and
            // goes away with the screen.
            GameObject arrow = (GameObject)Instantiate(DungeonGameResources.Load(DungeonGameResources.ResourceType.Paths, "UIArrow"));
            arrow.name = "UIHintArrow";
            arrow.layer = LayerMask.NameToLayer("PopupLayer");
            arrow.transform.parent = gameObject.transform;
            arrow.transform.localEulerAngles = new Vector3(0, 0, 90);
            arrow.transform.localPosition = new Vector3(-200, -315, -10);

            TweenParms parms = new TweenParms();
            parms.Prop("localPosition", arrow.transform.localPosition + new Vector3(40, 0, 0));
            parms.Ease(EaseType.EaseInSine);
            // A loop count of -1 with Yoyo makes the arrow slide 40 units right and back forever,
            // taking 0.7 s each way.
            parms.Loops(-1, LoopType.Yoyo);
            HOTween.To(arrow.transform, 0.7f, parms);
        }

		private void ColorBanners(Color c){
			for (int i = 0; i < bannerSprites.Length; i++) {
				// Fetches the tk2dClippedSprite again through its game object before setting the
				// colour.
				bannerSprites[i].gameObject.GetComponent<tk2dClippedSprite>().color = c;
			}
		}

        /// <summary>
        /// isVictory chooses the visuals, while the analytics call below reports
        /// battleResult.IsVictory. Everything after the labels is deferred: rewards at 2 s,
        /// casualties at 4 s.
        /// </summary>
        public void BattleResult(Boolean isVictory, BattleResult battleResult)
        {
            this.battleResult = battleResult;

            if (!isVictory)
            {
                victoryLabel.text = Language.Get ("WF_COMBAT_REPORT_2");
                victoryLabel.color = defeatColor;
                // Only defeat swaps the castle and army sprites. On victory the sprites already in
                // the scene stay as they are.
                victoryBg.sprite = Resources.Load<Sprite> ("Textures/result_screen_castle_defeat@1x");
                victoryArmy.sprite = Resources.Load<Sprite> ("Textures/result_screen_army_defeat@1x");
				ColorBanners(defeatColor);
            }
            else
            {
                victoryLabel.text = Language.Get ("WF_COMBAT_REPORT_1");
                victoryLabel.color = victoryColor;
				ColorBanners(victoryColor);
                DataManager.Instance.Get<UserModel>().AfterBattleWonTrigger = true;
            }

            AnalyticsManager.i.LogBattleEnd(DataManager.Instance.Get<BattleModel>().Type, DataManager.Instance.Get<BattleModel>().MapId, battleResult.AttackerLootedResources, battleResult.IsVictory);
            // Loot array order is 0 gems, 1 gold, 2 food, 3 mana, so the labels are filled out of
            // index order.
            goldLabel.text = Utils.Utils.FormatPrice(battleResult.AttackerLootedResources[1]);
            foodLabel.text = Utils.Utils.FormatPrice(battleResult.AttackerLootedResources[2]);
            manaLabel.text = Utils.Utils.FormatPrice(battleResult.AttackerLootedResources[3]);
            gemsLabel.text = Utils.Utils.FormatPrice(battleResult.AttackerLootedResources[0]);

            // Zero trophies hides the trophy entirely. A negative count shows its own minus sign
            // in red, so -12 reads "-12". Adding string.Empty just turns the int into text.
            if(battleResult.AttackerEarnedTrophies == 0){
                trophy.SetActive(false);
            }else if(battleResult.AttackerEarnedTrophies < 0){
                trophyLabel.color = Color.red;
                trophyLabel.text = battleResult.AttackerEarnedTrophies + string.Empty;
            }else{
                trophyLabel.text = battleResult.AttackerEarnedTrophies + string.Empty;
            }

            // Stays hidden until AddCasualties decides whether any units died.
            this.noCasultiesLabel.gameObject.SetActive(false);
 
            this.Invoke("AddRewards", 2f);
            this.Invoke("AddCasualties", 4f);
            // Moves the current hierarchy onto the popup layer. AddCasualties repeats this for the
            // icons it creates later.
            Utils.Utils.ChangeLayersRecursively(base.transform, "PopupLayer");

            PlayAnim();
        }

        private void PlayAnim(){
            Animator animator = base.gameObject.GetComponent<Animator>();
            if(animator){
                animator.Play("ResultScreen");
            }
        }

        /// <summary>
        /// Credits the loot to the user model at the same moment it is shown. A pending Invoke is
        /// dropped when the object is destroyed, so closing the screen within two seconds skips
        /// this credit.
        /// </summary>
        private void AddRewards()
        {
            userModel.IncreaseResources(battleResult.AttackerLootedResources);
            int rewardCount = 0;
            float slot = 1;
            int deltaX = 140;
            int i;

            // Add loot
            for (i = 0; i < 4; i++)
            {
                // Only positive amounts get an icon. Each one pops from scale 0 to 1.2, then
                // settles to 1, and each starts 0.25 s after the previous one. For example, the
                // third shown item (rewardCount 2) grows from 0.6 s and settles between 0.85 s and
                // 1.1 s.
                if (battleResult.AttackerLootedResources[i] > 0)
                {
                    rewards[i].transform.localScale = new Vector3(0, 0, 0);

                    TweenParms tween = new TweenParms();
                    tween.Prop("localScale", new Vector3(1.2f, 1.2f, 1));
                    tween.Ease(EaseType.EaseOutSine);
                    tween.Delay(0.1f + (rewardCount * 0.25f));
                    HOTween.To(rewards[i].transform, 0.25f, tween);

                    TweenParms tween2 = new TweenParms();
                    tween2.Prop("localScale", new Vector3(1, 1, 1));
                    tween2.Ease(EaseType.EaseOutSine);
                    tween2.Delay(0.1f + (rewardCount * 0.25f) + 0.25f);
                    HOTween.To(rewards[i].transform, 0.25f, tween2);

                    rewards[i].SetActive(true);
                    rewardCount++;
                }
            }

            // Add medals
            i = 4;

            // Any non-zero trophy change, including a loss, adds the trophy icon after the loot
            // icons in the same stagger.
            if (battleResult.AttackerEarnedTrophies != 0)
            {
                rewards[i].transform.localScale = new Vector3(0, 0, 0);

                TweenParms tween = new TweenParms();
                tween.Prop("localScale", new Vector3(1.2f, 1.2f, 1));
                tween.Ease(EaseType.EaseOutSine);
                tween.Delay(0.1f + (rewardCount * 0.25f));
                HOTween.To(rewards[i].transform, 0.25f, tween);

                TweenParms tween2 = new TweenParms();
                tween2.Prop("localScale", new Vector3(1, 1, 1));
                tween2.Ease(EaseType.EaseOutSine);
                tween2.Delay(0.1f + (rewardCount * 0.25f) + 0.25f);
                HOTween.To(rewards[i].transform, 0.25f, tween2);

                rewards[i].SetActive(true);
                rewardCount++;
            }

            // Integer maths centres the row around x = 0. With three rewards, delta = 3*140/2 +
            // 140/2 = 280, and slots 1 to 3 land at -140, 0 and 140.
            float delta = rewardCount * deltaX / 2 + deltaX / 2;

            for (i = 0; i < rewards.Length; i++)
            {
                // Uses activeInHierarchy, so it places every active entry, not only those counted
                // above. The centring holds only if the rest started inactive and the screen
                // itself is active.
                if (rewards[i].gameObject.activeInHierarchy)
                {
                    rewards[i].gameObject.transform.parent = this.rewardsAnchor;
                    rewards[i].transform.localPosition = new Vector3(slot * deltaX - delta, 75f, 0.0f);
                    slot++;
                }
            }

            // With nothing looted and no trophy change, a message replaces the empty row.
            if (rewardCount == 0)
            {
                this.noRewardsLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Adds one icon per unit type with deaths, totals their revive cost in food, then shows
        /// exactly one follow-up button. i counts the icons and doubles as the has-casualties test.
        /// </summary>
        private void AddCasualties()
        {
            int i = 0;
            int totalCost = 0;
            // When AttackerUnits is null, i stays 0, so the no-casualty branch runs but the "no
            // casualties" label is not switched on here.
            if(battleResult.AttackerUnits != null)
            {
                foreach (BattleResultUnit unit in battleResult.AttackerUnits)
                {
                    if (unit.Dead > 0)
                    {
                        UnitVO unitInfo = DataManager.Instance.Get<GameModel>().Get<UnitVO>(unit.Id);
                        GameObject casualtyIcon = Instantiate(unitIcon.gameObject);
                        casualtyIcon.transform.parent = content.transform;
                        casualtyIcon.transform.localScale = new Vector3(1, 1, 1);
                        // Icons run left to right from x = 80, 100 units apart: the third is at x
                        // = 280.
                        casualtyIcon.transform.localPosition = new Vector3(80 + (i * 100), 80, -15.0f);
                        if (unitInfo.Category == (int)UnitCategory.Dragon)
                        {
                            casualtyIcon.GetComponent<UnitInfoIconBehaviour>().unitIcon.SetSprite("icon_unit_dragon");
                            // Egg colour is stored as 0-255 channels and divided into Unity's 0-1
                            // range, so (255, 128, 0) becomes (1, about 0.5, 0).
                            casualtyIcon.GetComponent<UnitInfoIconBehaviour>().eggIcon.color = new Color(unitInfo.eggColor[0] / 255f, unitInfo.eggColor[1] / 255f, unitInfo.eggColor[2] / 255f);
                            casualtyIcon.GetComponent<UnitInfoIconBehaviour>().eggIcon.transform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            casualtyIcon.GetComponent<UnitInfoIconBehaviour>().unitIcon.SetSprite(unitInfo.IconName);
                        }
                        casualtyIcon.GetComponent<UnitInfoIconBehaviour>().countLabel.text = "x" + unit.Dead;
                        i = i + 1;
                        // Uses the food cost at the unit's current user level, times the dead
                        // count. For example, 3 dead at a food cost of 20 adds 60.
                        totalCost += unitInfo.Levels[userModel.GetUnitLevel(unitInfo.id)].Cost[(int)Resource.Food] * unit.Dead;
                    }
                }

                this.noCasultiesLabel.gameObject.SetActive(i == 0);
                Utils.Utils.ChangeLayersRecursively(base.transform, "PopupLayer");
            }

            donebutton.gameObject.SetActive(true);
            // The tutorial shows only the done button, moved to a fixed spot, and skips every next
            // and revive option.
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
            {
                donebutton.gameObject.transform.localPosition = new Vector3(0, -320, -2);
            }
            // if no dead units, show a button to fight again
            else if (i == 0)
            {
                nextButton.gameObject.SetActive(true);
                if (battleModel.Type == BattleModel.BattleType.PVE) {
                    if (!battleResult.IsVictory) {
                        nextFreeButtonLabel.text = Language.Get("WF_GENERAL_BUTTON_77");
                    } else {
                        nextFreeButtonLabel.text = Language.Get("WF_GENERAL_BUTTON_4");
                    }

                    nextFreeButtonLabel.gameObject.SetActive(true);
                    nextPaidButtonLabel.gameObject.SetActive(false);
                    
                    nextAmountLabel.gameObject.transform.parent.gameObject.SetActive(false);
                    // In PVE, a free next still goes through OnReviveNext, so the after-battle
                    // command runs before the fade.
                    nextButton.OnClick += OnReviveNext;
                } else if (battleModel.Type == BattleModel.BattleType.PVP) {
                    nextFreeButtonLabel.gameObject.SetActive(false);
                    nextPaidButtonLabel.gameObject.SetActive(true);

                    nextAmountLabel.gameObject.transform.parent.gameObject.SetActive(true);
                    // Scout cost is indexed by stronghold level, so the cost table needs an entry
                    // for every level the user can reach.
                    nextAmountLabel.text = configModel.GameConfig.BattleScoutCosts[userModel.StrongholdLevel].ToString();
                    nextButton.OnClick += OnNext;
                }
            }
            // casualties, show revive button
            else
            {
                if (battleModel.Type == BattleModel.BattleType.PVE) {
                    if (!battleResult.IsVictory) {
                        nextFreeButtonLabel.text = Language.Get("WF_GENERAL_BUTTON_77");
                    } else {
                        nextFreeButtonLabel.text = Language.Get("WF_GENERAL_BUTTON_4");
                    }
                }

                hasCasulties = true;
                reviveNextButton.gameObject.SetActive(true);
                // The food total is shown as its gem price from ResourceToGems. ProcessRevive
                // later logs this label text as the cost.
                reviveCostLabel.text = Utils.Utils.ResourceToGems(totalCost).ToString();
            }
        }
        
        /// <summary>
        /// Detaches from both buttons first, so repeated clicks cannot send the after-battle
        /// command twice.
        /// </summary>
        private void OnReviveNext() {
            this.reviveNextButton.OnClick -= OnReviveNext;
            this.nextButton.OnClick -= OnReviveNext;
            ProcessRevive();
        }
        
        private void OnNext() {
            if (battleModel.Type == BattleModel.BattleType.PVP) {
                // PVP resets the battle model before the next battle is set up.
                battleModel.ResetModel();
            }

            int[] costs = configModel.GameConfig.BattleScoutCosts;
            // The scout cost goes in slot 1, gold in the loot order used above; the other
            // resources are requested as zero.
            int[] amounts = new int[] {
                0, 
                costs[userModel.StrongholdLevel], 
                0, 
                0
            };

            // Only a result of exactly 1 counts as affordable. Otherwise the buy-resources popup
            // is shown, and the battle continues from its click.
            if ( userModel.HasEnoughResources( amounts ) == 1 ) {
                AnalyticsManager.i.LogRevive(battleModel.Type, battleResult.IsVictory, amounts[1].ToString(), AnalyticsManagerEvents.BATTLE_Next);
                FadeOut();
            } else {
                buyResourcesContent = PopupHelper.DisplayBuyResourcesPopup( amounts, "BattleNext" );
                buyResourcesContent.OnClick += BuyResourcesPopupClicked;
            }
        }
        
        private void BuyResourcesPopupClicked() {
            buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
            buyResourcesContent = null;

            // Sets byPass on the battle model before fading, so the next load can tell it came
            // through the purchase popup.
            battleModel.byPass = 1;

            FadeOut();
        }
        
        /// <summary>
        /// If an object named BlackOverlay exists, its sprite is set to transparent black and faded
        /// to opaque over one second, and the battle loads when that finishes. If it is missing,
        /// the battle loads at once.
        /// </summary>
        private void FadeOut() {
            GameObject blackOverlay = GameObject.Find("BlackOverlay");
            if (blackOverlay != null){
                tk2dSprite sprite = blackOverlay.GetComponent<tk2dSprite>();

                sprite.color = new Color(0,0,0,0);

                TweenParms tween = new TweenParms();
                
                tween.Prop("color", new Color(0,0,0,1.0f));
                tween.OnComplete(OnBgFadeComplete);

                Holoville.HOTween.HOTween.To(sprite, 1.0f, tween);                
            }else{
                GameManager.Instance.LoadBattle();
            }
        }

        private void OnBgFadeComplete(TweenEvent p_callbackData) {
            GameManager.Instance.LoadBattle();
        }
        
        private void ProcessRevive() {
            AnalyticsManager.i.LogRevive(battleModel.Type, battleResult.IsVictory, reviveCostLabel.text, AnalyticsManagerEvents.BATTLE_Revive);

            // The command is built from the battle model's own BattleResult id, not from the
            // battleResult field passed to BattleResult.
            AfterBattleCommand command = new AfterBattleCommand(battleModel.BattleResult.BattleId);
            command.Completed += OnAfterBattleComplete;
            command.Execute();
        }
        
        /// <summary>
        /// Runs when the revive command completes. Revived units no longer count as losses, so the
        /// casualty icons are hidden and the "no casualties" label shown.
        /// </summary>
        private void OnAfterBattleComplete(object sender, EventArgs e) {
            // Hide the casualty icons
            foreach (Transform child in this.content)
            {
                child.gameObject.SetActive(false);
            }
            this.noCasultiesLabel.gameObject.SetActive(true);

            // PVP switches to the paid scout button wired to OnNext. PVE either offers a free next
            // button that fades straight out, or fades at once when there were no casualties.
            if (battleModel.Type == BattleModel.BattleType.PVP) {
                nextFreeButtonLabel.gameObject.SetActive(false);
                nextPaidButtonLabel.gameObject.SetActive(true);

                nextAmountLabel.gameObject.transform.parent.gameObject.SetActive(true);
                nextAmountLabel.text = configModel.GameConfig.BattleScoutCosts[userModel.StrongholdLevel].ToString();

                reviveNextButton.gameObject.SetActive(false);
                nextButton.gameObject.SetActive(true);
                nextButton.OnClick += OnNext;
            } else {
                nextFreeButtonLabel.gameObject.SetActive(true);
                nextPaidButtonLabel.gameObject.SetActive(false);

                nextAmountLabel.gameObject.transform.parent.gameObject.SetActive(false);

                if(hasCasulties){
                    reviveNextButton.gameObject.SetActive(false);
                    nextButton.gameObject.SetActive(true);
                    nextButton.OnClick += FadeOut;
                }else{
                    FadeOut();
                }
            }
        }

        private void ProcessClick()
        {
            // Unsubscribes before raising OnDone, so a second click does nothing.
            this.donebutton.OnClick -= this.ProcessClick;

            if (OnDone != null) {
                OnDone.Invoke();
            }
        }

        private void OnDestroy()
        {
            // Removing handlers that were never attached is harmless in C#, so every handler this
            // screen may have wired is removed regardless of which path ran.
            OnDone = null;
            this.donebutton.OnClick -= ProcessClick;
            this.nextButton.OnClick -= OnNext;
            this.nextButton.OnClick -= FadeOut;
            this.reviveNextButton.OnClick -= OnReviveNext;

            if (buyResourcesContent != null) {
                buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
            }
            
        }
    }
}
