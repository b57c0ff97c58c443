/// <summary>
/// Plain mutable record holding several type classifications for an item plus a count, with no
/// logic.
/// </summary>
public class tagItemInfo
{
    public ITEM_TYPE itemType;
    public ACTOR_TYPE actorType;
    public MDStrategy.Strategy_Type strategyType;
    public MDWeapon.WEAPON_TYPE weaponType;
    public MDStrategyItemManager.StrategyItemType strategyItemType;
    public TUNE_TYPE tuneType;
    public int count;
}
