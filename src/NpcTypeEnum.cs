/// <summary>
/// Values begin at 1, so 0 matches no NPC kind.
/// </summary>
public enum NpcTypeEnum
{
    Porter = 1,
    Worker = 2,
    Builder = 3,
    Soldier = 4,
    /// <summary>
    /// A slime that picked up a tool is a builder, one with a weapon a soldier.
    /// </summary>
    Tool = Builder,
    Weapon = Soldier,
}
