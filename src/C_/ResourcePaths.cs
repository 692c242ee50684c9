/*
 * Collects the string constants that name asset locations: full prefab paths, folder prefixes,
 * atlas names and bare image names, grouped by area. Folder prefixes end in a slash so a file name
 * can be appended straight on, while full paths end in the asset's own name and take no suffix.
 * Every path uses forward slashes and carries no file extension. Because these are const fields,
 * C# copies each value into every place that reads it, so renaming an asset folder means changing
 * the value here and rebuilding anything that depends on it.
 */
using UnityEngine;

/// <summary>
/// Static holder with no run-time logic, so the compiler cannot catch a mistyped path.
/// </summary>
public static class ResourcePaths
{
    /// <summary>
    /// The character we use to separate directory names from each other in the path.
    /// </summary>
    public const string pathSeparator = "/";
    //Reference Prefabs Paths
    public const string csv = "cvs1";
    /// <summary>
    /// Each reference path ends in its asset's own name; for example, buildingsPath + "Building"
    /// gives exactly "items/buildings/Building".
    /// </summary>
    public const string buildingRefPath = "items/buildings/Building";
    public const string buildingAttackRefPath = "items/buildings/BuildingAttack";
    /// <summary>
    /// Equals unitsPath with the asset name Unit appended.
    /// </summary>
    public const string unitRefPath = "items/units/Unit";
    /// <summary>
    /// Sits under obstaclesPath; the water, tree and forest entries below share the
    /// items/environment/environment folder instead.
    /// </summary>
    public const string obstacleRefPath = "items/environment/obstacles/Obstacle";
    public const string envWaterPrefab = "items/environment/environment/WaterPrefab";
    public const string envTreePrefab = "items/environment/environment/TreePrefab";
    
    public const string envForestRefPath = "items/environment/environment/ForestPrefab";
    /// <summary>
    /// Only this GUI entry sits in the environment folder; the village and attack GUI entries sit
    /// under items/complements.
    /// </summary>
    public const string envEntityGUIRefPath = "items/environment/environment/EnvGUI";
    public const string villageEntityGUIRefPath = "items/complements/VillageEntityGUI";
    public const string attackEntityGUIRefPath = "items/complements/AttackEntityGUI";
    public const string constructingPostsRefPath = "items/complements/ConstructingPosts";
    public const string HPBarRefPath = "items/complements/hpbar/HPBar";
    /// <summary>
    /// Shares the hpbar subfolder with the plain HP bar and differs from it only in the final name.
    /// </summary>
    public const string heroHPBarRefPath = "items/complements/hpbar/HeroHPBar";
    public const string heroLevelBadgeRef = "items/complements/hero_level_badge/HeroLevelBadge";
    public const string targetCrossRefPath = "items/complements/target_cross/TargetCrossSprite";
    public const string buildingMovingCellsRefPath = "items/complements/building_moving_cell/Cells";
    public const string projectileRefPath= "items/projectiles/Projectile";
    public const string triggerRefPath = "items/triggers/Trigger";
    public const string spellRefPath = "items/spells/Spell";

    public const string trapRefPath = "items/traps/Trap";
    /// <summary>
    /// The round and cone range entries share one folder and differ only in the last segment.
    /// </summary>
    public const string attackRangeRefPath = "items/complements/attackrange/Range";
    public const string attackRangeConeRefPath = "items/complements/attackrange/RangeCone";
    
    //GUI Prefabs Paths
    public const string standardFloatingElementRefPath = "gui/floating_elements/StandardFloatingElement";
    /// <summary>
    /// The floating element entries, including the standard one above, all live under
    /// gui/floating_elements.
    /// </summary>
    public const string criticalDamageFloatingNumberRefPath = "gui/floating_elements/CriticalDamageFloatingNumber";
    public const string imageFloatingElementRefPath = "gui/floating_elements/ImageFloatingElement";
    /// <summary>
    /// Names a single tile prefab; the next entry names big_map_tiles in the same folder, so the
    /// two differ only in the last segment.
    /// </summary>
    public const string bigMapTileRefPath = "items/big_map/big_map_tiles/BigMapTile";
    public const string bigMapTilesRefPath = "items/big_map/big_map_tiles/big_map_tiles";
    public const string tutorialRefPath = "tutorial/Tutorial";
    public const string tutorialRefPath2 = "tutorial/Tutorial2";

    /// <summary>
    /// All march timer entries down to the resource ready button share the gui/buttons/march_timers
    /// prefix.
    /// </summary>
    public const string ResourceMarchButtonRefPath = "gui/buttons/march_timers/ResourceMarchButton";
    public const string ScoutMarchButtonRefPath = "gui/buttons/march_timers/ScoutMarchButton";
    public const string ArmyMarchButtonRefPath = "gui/buttons/march_timers/ArmyMarchButton";
    public const string MoveBaseMarchButtonRefPath = "gui/buttons/march_timers/MoveBaseMarchButton";
    public const string ArmyMarchReadyRefPath = "gui/buttons/march_timers/ArmyReady";
    public const string ArmyMarchRefPath = "gui/buttons/march_timers/ArmyMarch";

    public const string ScoutMarchReadyRefPath = "gui/buttons/march_timers/ScoutReady";
    public const string ScoutMarchRefPath = "gui/buttons/march_timers/ScoutMarch";

    /// <summary>
    /// These two use lowercase snake_case asset names, unlike the army and scout entries above, and
    /// each value must keep its exact spelling.
    /// </summary>
    public const string ResourceMarchRefPath = "gui/buttons/march_timers/village_resource_march_btn";
    public const string ResourceMarchReadyRefPath = "gui/buttons/march_timers/village_resource_ready_btn";

    public const string effectImageRefPath = "items/effects/EffectImage";
    /// <summary>
    /// Three graph node prefab variants sit side by side in items/big_map.
    /// </summary>
    public const string graphNodePrefabRefPath = "items/big_map/GraphNodePrefab";
    public const string graphNodeQGPrefabRefPath = "items/big_map/GraphNodeQGPrefab";
    public const string graphNodePrefaLightbRefPath = "items/big_map/GraphNodeLightPrefab";
    public const string bigMapMovableItemPrefabRefPath = "items/big_map/BigMapMovableItem";

    public const string movableItemLinePrefabRefPath = "items/big_map/BigMapQuadStepsLine";
    public const string hrchyCellRefPath = "items/cell/hrchy_cell";

    /// <summary>
    /// The _all entries end in a name rather than a slash, so they are full paths, not folder
    /// prefixes.
    /// </summary>
    public const string obstacleAllPath = "items/environment/obstacles/obstacle_all";
    public const string environmentAllPath = "items/environment/environment_all";
    public const string treesAllPath = "items/environment/trees/trees_all";
    public const string cageBuildingGuyPath = "items/tutorial/cage_building_guy";
    public const string guiAllPath = "gui/gui_all";
    public const string bigMapTilesAllPath = "items/big_map/big_map_tiles/big_map_tiles_all";
    public const string kartsAllPath = "items/karts_base/karts_all";
    public const string destoyedBuildingsAllPath = "items/buildings/destroyed_buildings/destroyed_buildings";
    public const string bigMapNodeAllPath = "items/big_map/big_map_nodes/big_map_node_all";
    public const string bigMapNodeQuestGuyAllPath = "items/big_map/big_map_nodes/big_map_node_quest_guy_all";

    // Big map node images
    public const string questBtnNextChapterLock = "gui_big_grey_button";
    /// <summary>
    /// From here to questEdgeGrey the values are bare image names with no folder or slash in them.
    /// </summary>
    public const string questBtnNextChapterUnLock = "gui_big_green_button";
    public const string questBtnUnAvaliable = "gui_quest_grey_button";
    public const string questBtnDoing = "gui_quest_dark_green_button";
    public const string questBtnComplted = "gui_quest_green_button";
    public const string questBtnAvaliable = "gui_quest_orange_button";

    //Edges
    public const string questEdgeGreen = "gui_quest_green_connector";
    public const string questEdgeGrey = "gui_quest_grey_connector";

    public const string TESTINGPath = "testing/";
    /// <summary>
    /// Ends in a slash, so an atlas name can follow it directly; FullAtlasPath + FullAtlasGui gives
    /// "FullAtlas/gui".
    /// </summary>
    public const string FullAtlasPath = "FullAtlas/";
    /// <summary>
    /// Atlas names carry no slash, so appending one to FullAtlasPath needs no extra separator.
    /// </summary>
    public const string FullAtlasBuildingsAndEnv = "buildings_and_misc";
    public const string FullAtlasGui = "gui";
    public const string FullAtlasBigMap = "Big_Map";
    public const string FullAtlasPveMonsters = "pve_monsters";
    public const string FullAtlasUnitsAndProjectiles = "units_projectiles_carts";

    //Paths in Resources folder
    public const string hrchyGroundPath = "items/grounds";
    
    /// <summary>
    /// Folder prefixes from here on end in a slash, so a file name can be appended straight on;
    /// hrchyGroundPath above has no trailing slash and needs pathSeparator before any appended
    /// name.
    /// </summary>
    public const string buildingsPath = "items/buildings/";
    public const string unitsPath = "items/units/";
    /// <summary>
    /// Nested in the GUI units folder: guiUnitsPath + "unit_big_picture/" gives this value.
    /// </summary>
    public const string unitsBigPicturePath = "gui/units/unit_big_picture/";
    /// <summary>
    /// obstaclesPath and treesPath are each environmentPath plus one more folder.
    /// </summary>
    public const string obstaclesPath = "items/environment/obstacles/";
    public const string environmentPath = "items/environment/";
    public const string treesPath = "items/environment/trees/";
    public const string projectilesPath = "items/projectiles/";
    public const string triggersPath = "items/triggers/";
    public const string trapsPath = "items/traps/";
    public const string particleEmittersPath = "items/particle_emitters/";
    public const string mapPath = "map/";
    public const string questGuyQuestImgagesPath = "items/quest_guy_scene/quest_images/";
    /// <summary>
    /// Root shared by most item paths; the graphics folder adds a second items folder beneath it.
    /// </summary>
    public const string itemsFolderRefPath = "items/";
    public const string itemsGraphicsFolderRefPath = "items/items/";
    public const string itemsGUI = "gui/Dialogs/Items/";
    public const string AudioPath = "Audio/";
    /// <summary>
    /// No trailing slash, because these three are full sprite paths; the village and map entries
    /// hold the same value.
    /// </summary>
    public const string mapVillageSpritePath = "items/map/GridWithSmallSquares";
    public const string mapEnemySpritePath = "items/map/GridWithSmallSquaresEnemy";
    public const string mapMapSpritePath = "items/map/GridWithSmallSquares";

    //GUI   
    public const string resourcesPath = "gui/resources/";
    /// <summary>
    /// Capitalisation differs between folders (Signals and Spells versus abilities, quest and
    /// units), and each value keeps its own case exactly.
    /// </summary>
    public const string signalsPath = "gui/Signals/";
    public const string guiAbilitiesPath = "gui/abilities/";
    public const string guiSpellsPath = "gui/Spells/";
    public const string guiQuestPath = "gui/quest/";
    public const string guiUnitsPath = "gui/units/";
    public const string guiItemCategories = "gui/ItemCategories/";
}
