/// <summary>
/// Creates an item from the model found by TID and level, then attaches a behaviour chosen by the
/// model's Behavior string.
/// </summary>
public class ItemFactory
{
    public const string BEHAVIOR_SPAWN_UNIT = "SpawnUnit";
    public const string BEHAVIOR_CREATE_BUILDING = "CreateBuilding";
    public const string BEHAVIOR_BUFF = "Buff";

    public Item createNewItem(int id, int fromCaravanID, TID tid, int level = 1)
    {
        ItemModel model = BaseModel<ItemModel>.getByTID(tid, level);
        Item item = new Item(id, fromCaravanID, model);
        item.setBehavior(createBehavior(item));
        return item;
    }

    private IItemBehavior createBehavior(Item item)
    {
        switch (item._model.Behavior)
        {
            case BEHAVIOR_SPAWN_UNIT:
                return new ItemBehaviorSpawnUnit(item);
            case BEHAVIOR_CREATE_BUILDING:
                return new ItemBehaviorCreateBuilding(item);
            case BEHAVIOR_BUFF:
                return new ItemBehaviorBuff(item);
            default:
                // An unknown behaviour string gives the item a null behaviour.
                return null;
        }
    }
}
