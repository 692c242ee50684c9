/// <summary>
/// Sets up an obstacle on the battle map. init runs the base init, stores the model, snaps the cell
/// and position to the grid, and sets boundingRadius to 0.06875 times the larger side (3x2 gives
/// 0.20625). It then marks the obstacle alive.
/// </summary>
public class Obstacle : BattleMapGameEntity {

    public ObstacleModel obstacleModel = null;

    public Obstacle() {

    }

    void Awake() {
        base.awake ();
    }

    public virtual bool init (BattleMap world, ObstacleModel obsModel, Team team, Point cell, int id) {
        this.init(id, world);
        this.obstacleModel = obsModel;
        this.setCell(cell);
        this.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

        this.boundingRadius = UnityEngine.Mathf.Max (obsModel.Width, obsModel.Height) * 0.275f * 0.25f;

        this.state = Status.alive;
        return true;
    }
}
