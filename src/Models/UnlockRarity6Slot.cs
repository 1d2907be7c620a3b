/*
 * Plain holder for quest_clear and three slot values.
 */
namespace PrincessStudioDefinition.Models;

public class UnlockRarity6Slot
{
    public int quest_clear { get; set; }
    public int slot_1 { get; set; }
    public int slot_2 { get; set; }
    public int slot_3 { get; set; }
}
