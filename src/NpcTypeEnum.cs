/// <summary>
/// Values begin at 1, so 0 matches no NPC kind.
/// </summary>
public enum NpcTypeEnum
{
    Porter = 1,
    Worker = 2,
    Builder = 3,
    Soldier = 4,
}
