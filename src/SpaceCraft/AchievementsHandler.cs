/*
 * Polls game state every few seconds and unlocks achievements on both Steam and GOG, remembering
 * in memory which ones it has already sent so each is pushed at most once per run. Start waits for
 * the game settings to exist and launches the polling coroutine only when neither free craft nor
 * everything-unlocked is on. Each poll runs terraform stage checks once world units are inited,
 * build and found-item checks once world objects have loaded, and token checks once trading is
 * activated. Crafted-count checks are pushed in from outside through CraftedNumberVerifications,
 * which does not depend on the polling having started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class AchievementsHandler : MonoBehaviour
    {
        /// <summary>
        /// Each stage is tested against the current world values in TerraStageVerifications, always
        /// with null as the second stage argument; an unassigned stage is passed through as null
        /// too.
        /// </summary>
        public TerraformStage stageSky;
        public TerraformStage stageClouds;
        public TerraformStage stageRain;
        public TerraformStage stageWater;
        public TerraformStage stageLakes;
        public TerraformStage stageMoss;
        public TerraformStage stageHerbs;
        public TerraformStage stageTrees;
        public TerraformStage stageInsects;
        public TerraformStage stageAtmosphere;
        public TerraformStage stageFish;
        public TerraformStage stageAmphibians;
        public TerraformStage stageMammals;
        public TerraformStage stageComplete;

        /// <summary>
        /// Each group is matched in CraftedVerifications, and several groups map to one achievement
        /// (two flower spreaders, three tree spreaders, two nuclear groups), so building any one of
        /// them unlocks it.
        /// </summary>
        public GroupData groupPod;
        public GroupData groupLaunchPlatform;
        public GroupData groupBiodome;
        public GroupData groupFlowerSpreader;
        public GroupData groupFlowerSpreader2;
        public GroupData groupTreeSpreader;
        public GroupData groupTreeSpreader2;
        public GroupData groupTreeSpreader3;
        public GroupData groupFoodGrower;
        public GroupData groupNuclear;
        public GroupData groupNuclear2;
        public GroupData groupDnamanipulator;
        public GroupData groupGoldenSeed;
        public GroupData groupPulsarQuartz;
        public GroupData groupFusionCell;
        public GroupData groupFarm;
        public GroupData groupOreExtractor;
        public GroupData groupDrone;
        public GroupData groupAutocrafter;
        public GroupData groupTradePlatform;
        public GroupData groupSolarQuartz;
        public GroupData groupIridium;
        public GroupData groupOsmium;
        public GroupData groupZeolite;
        public GroupData groupCookie;
        public GroupData groupPortal;
        public GroupData groupAnimalShelter;
        public GroupData groupDNASequence;

        /// <summary>
        /// Seconds between polls; read once when the WaitForSeconds is created, so changing it
        /// after polling starts has no effect on the running loop.
        /// </summary>
        private float autoCheckEvery = 5f;
        /// <summary>
        /// Starts empty every run, so an achievement already unlocked in an earlier session is sent
        /// to the platforms again the first time its condition holds.
        /// </summary>
        private List<AchievementsData.Ids> unlockedAchievements = new List<AchievementsData.Ids>();
        private WorldUnitsHandler worldUnitsHandler;

        /// <summary>
        /// Kept only here and passed by ref to HasNewConstructed, which receives the same variable
        /// on every poll.
        /// </summary>
        private float indexConstructed = 0f;

        /// <summary>
        /// Yields one frame at a time until the manager and its current settings exist, since the
        /// settings calls below would otherwise dereference null. In free craft or
        /// everything-unlocked games the poller never starts, so stage, build, found and token
        /// achievements are not granted.
        /// </summary>
        private IEnumerator Start()
        {
            while (Managers.GetManager<GameSettingsHandler>() == null || Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() == null)
            {
                yield return null;
            }

            if (!Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft() && !Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked())
            {
                StartCoroutine(AutoCheckSuccess());
            }
        }
        /// <summary>
        /// The enum member name becomes the id sent to both platforms. The id is recorded even if a
        /// platform call did nothing (prologue build, Steam not initialized), so it is not retried
        /// later in the same run.
        /// </summary>
        public void UnlockAchievemement(AchievementsData.Ids _pAchievement)
        {
            if (!unlockedAchievements.Contains(_pAchievement))
            {
                string achievementId = _pAchievement.ToString();
                SteamAchievements.UnLockSteamAchievement(achievementId);
                GogAchievements.UnLockGogAchievement(achievementId);
                unlockedAchievements.Add(_pAchievement);
            }
        }
        /// <summary>
        /// Waits before the first check, so nothing is verified until autoCheckEvery seconds after
        /// start. The world units manager is looked up again each pass and stored in the field that
        /// TerraStageVerifications reads, so that method must run only after this assignment.
        /// </summary>
        private IEnumerator AutoCheckSuccess()
        {
            var wait = new WaitForSeconds(autoCheckEvery);
            while (true)
            {
                yield return wait;
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                    TerraStageVerifications();
                if (WorldObjectsHandler.Instance != null && WorldObjectsHandler.Instance.GetHasLoadedData())
                    CraftedVerifications();

                if (TokensHandler.Instance != null)
                {
                    if (TokensHandler.Instance.GetIsTradingActivated())
                        TokensVerifications();
                }
            }
        }

        /// <summary>
        /// Fourteen independent checks with no ordering between them; a world that already
        /// satisfies several stages unlocks all of them in the same poll.
        /// </summary>
        private void TerraStageVerifications()
        {
            //Gauges terraformation stage
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageSky, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_BLUE_SKY);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageClouds, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_CLOUDS);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageRain, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_RAIN);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageWater, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_WATER);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageLakes, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_LAKES);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageMoss, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_MOSS);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageHerbs, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_HERBS);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageTrees, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_TREES);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageInsects, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_INSECTS);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageAtmosphere, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_ATMOSPHERE);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageFish, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_FISH);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageAmphibians, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_AMPHIBIANS);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageMammals, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_MAMMALS);
            }
            if (worldUnitsHandler.IsWorldValuesAreBetweenStages(stageComplete, null))
            {
                UnlockAchievemement(AchievementsData.Ids.REACH_COMPLETE);
            }

        }
        /// <summary>
        /// Build checks run only on polls where HasNewConstructed reports true, while the brace
        /// block after them is an unconditional scope, so the found-item checks run on every poll
        /// once world data has loaded.
        /// </summary>
        private void CraftedVerifications()
        {
            if (WorldObjectsHandler.Instance.HasNewConstructed(ref indexConstructed))
            {
                CheckConstructedAchievement(groupPod, AchievementsData.Ids.CRAFT_POD);
                CheckConstructedAchievement(groupBiodome, AchievementsData.Ids.CRAFT_BIODOME);
                CheckConstructedAchievement(groupLaunchPlatform, AchievementsData.Ids.CRAFT_LAUNCHPAD);

                CheckConstructedAchievement(groupFlowerSpreader, AchievementsData.Ids.CRAFT_FLOWERSPREADER);
                CheckConstructedAchievement(groupFlowerSpreader2, AchievementsData.Ids.CRAFT_FLOWERSPREADER);
                CheckConstructedAchievement(groupTreeSpreader, AchievementsData.Ids.CRAFT_TREESPREADER);
                CheckConstructedAchievement(groupTreeSpreader2, AchievementsData.Ids.CRAFT_TREESPREADER);
                CheckConstructedAchievement(groupTreeSpreader3, AchievementsData.Ids.CRAFT_TREESPREADER);

                CheckConstructedAchievement(groupFoodGrower, AchievementsData.Ids.CRAFT_FOODGROWER);
                CheckConstructedAchievement(groupNuclear, AchievementsData.Ids.CRAFT_NUCLEAR);
                CheckConstructedAchievement(groupNuclear2, AchievementsData.Ids.CRAFT_NUCLEAR);
                CheckConstructedAchievement(groupDnamanipulator, AchievementsData.Ids.CRAFT_DNA);
                CheckConstructedAchievement(groupFarm, AchievementsData.Ids.CRAFT_FARM);
                CheckConstructedAchievement(groupOreExtractor, AchievementsData.Ids.CRAFT_OREEXCTRACTOR);
                CheckConstructedAchievement(groupAutocrafter, AchievementsData.Ids.CRAFT_AUTOCRAFTER);
                CheckConstructedAchievement(groupTradePlatform, AchievementsData.Ids.CRAFT_TRADEPLATFORM);

                CheckConstructedAchievement(groupPortal, AchievementsData.Ids.CRAFT_PORTAL);
                CheckConstructedAchievement(groupAnimalShelter, AchievementsData.Ids.CRAFT_ANIMALSHELTER);
            }
            {
                // CRAFT_COOKIE and CRAFT_DNASEQUENCE are granted here by presence among world
                // objects, not by the constructed-group check.
                CheckWorldObjectAchievment(groupIridium, AchievementsData.Ids.FOUND_IRIDIUM);
                CheckWorldObjectAchievment(groupOsmium, AchievementsData.Ids.FOUND_OSMIUM);
                CheckWorldObjectAchievment(groupZeolite, AchievementsData.Ids.FOUND_ZEOLITE);
                CheckWorldObjectAchievment(groupGoldenSeed, AchievementsData.Ids.FOUND_GOLDENSEED);
                CheckWorldObjectAchievment(groupPulsarQuartz, AchievementsData.Ids.FOUND_PULSARQUARTZ);
                CheckWorldObjectAchievment(groupFusionCell, AchievementsData.Ids.FOUND_FUSIONCELL);
                CheckWorldObjectAchievment(groupDrone, AchievementsData.Ids.FOUND_DRONE);
                CheckWorldObjectAchievment(groupCookie, AchievementsData.Ids.CRAFT_COOKIE);
                CheckWorldObjectAchievment(groupDNASequence, AchievementsData.Ids.CRAFT_DNASEQUENCE);
                CheckWorldObjectAchievment(groupSolarQuartz, AchievementsData.Ids.FOUND_SOLARQUARTZ);
            }
        }
        /// <summary>
        /// Checking the local list first skips the world query for achievements already sent;
        /// UnlockAchievemement repeats the same Contains test.
        /// </summary>
        private void CheckConstructedAchievement(GroupData groupToCheck, AchievementsData.Ids pAchievement)
        {
            if (!unlockedAchievements.Contains(pAchievement) && WorldObjectsHandler.Instance.HasConstructedGroup(groupToCheck))
            {
                UnlockAchievemement(pAchievement);
            }
        }
        private void CheckWorldObjectAchievment(GroupData groupToCheck, AchievementsData.Ids pAchievement)
        {
            if (!unlockedAchievements.Contains(pAchievement) && WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupToCheck, false))
            {
                UnlockAchievemement(pAchievement);
            }
        }

        /// <summary>
        /// Strictly greater than: exactly 100 all-time tokens does not unlock TOKENS_TOTAL_100,
        /// while 101 does. Thresholds are independent, so 1500 tokens unlocks both the 100 and 1000
        /// achievements in one pass.
        /// </summary>
        private void TokensVerifications()
        {
            if (TokensHandler.Instance.GetAllTimeTokensNumber() > 100)
            {
                UnlockAchievemement(AchievementsData.Ids.TOKENS_TOTAL_100);
            }
            if (TokensHandler.Instance.GetAllTimeTokensNumber() > 1000)
            {
                UnlockAchievemement(AchievementsData.Ids.TOKENS_TOTAL_1000);
            }
            if (TokensHandler.Instance.GetAllTimeTokensNumber() > 10000)
            {
                UnlockAchievemement(AchievementsData.Ids.TOKENS_TOTAL_10000);
            }
            if (TokensHandler.Instance.GetAllTimeTokensNumber() > 100000)
            {
                UnlockAchievemement(AchievementsData.Ids.TOKENS_TOTAL_100000);
            }
        }

        /// <summary>
        /// Inclusive thresholds: a total of 100 unlocks both CRAFTED_TOTAL_10 and
        /// CRAFTED_TOTAL_100. Called from CraftManager.AddOneToTotalCraft after each increment,
        /// even when the poller was never started.
        /// </summary>
        public void CraftedNumberVerifications(int craftedItems)
        {
            if (craftedItems >= 10)
            {
                UnlockAchievemement(AchievementsData.Ids.CRAFTED_TOTAL_10);
            }
            if (craftedItems >= 100)
            {
                UnlockAchievemement(AchievementsData.Ids.CRAFTED_TOTAL_100);
            }
            if (craftedItems >= 1000)
            {
                UnlockAchievemement(AchievementsData.Ids.CRAFTED_TOTAL_1000);
            }
        }

    }
}
