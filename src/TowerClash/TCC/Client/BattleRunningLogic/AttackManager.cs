/// <summary>
/// Chooses the attack, scout or replay battle mode from the scene manager's state when built, and
/// keeps that mode's battle controller. Frame updates, attack items and closing are then passed on
/// to them.
/// </summary>
public class AttackManager
{
    private BattleController battleCtrl;
    private BattleMap battleMap;
    private BattleMode battleMode;

    public AttackManager(BattleMap battleMap)
    {
        this.battleMap = battleMap;
        initBattleMode();
    }

    public void initBattleMode()
    {
        bool isAttack = Singleton<SceneManager>.Instance.isAttack();
        bool isScout = Singleton<SceneManager>.Instance.isScout();
        bool isReplay = Singleton<SceneManager>.Instance.isReplay();

        // The three tests are independent, so if more than one flag is set, the later one wins:
        // replay over scout over attack. One of them must be set, or battleMode stays null when
        // its controller is read.
        if (isAttack)
        {
            battleMode = new BattleAttackMode(this);
        }

        if (isScout)
        {
            battleMode = new BattleScoutMode(this);
        }

        if (isReplay)
        {
            battleMode = new BattleReplayMode(this);
        }

        battleCtrl = battleMode.getBattleCntrl();
    }

    public BattleController getBattleController()
    {
        return battleCtrl;
    }

    public void update(float dt)
    {
        battleCtrl.update(dt);
    }
    
    public void onGameClose()
    {
        // The mode closes before the controller is cleared.
        battleMode.onGameClose();
        battleCtrl.clear();
    }

    public AttackItems getAttackItems()
    {
        return battleCtrl.getAttackItems();
    }

    public BattleMode getBattleMode()
    {
        return battleMode;
    }

    public BattleMap getBattleMap()
    {
        return battleMap;
    }
}
