/*
 * Holds a deck number and five unit ids, and returns the ids as an array in slot order.
 */
using System.Text.Json.Serialization;

namespace PrincessStudioDefinition.Models;

public class Deck
{
    public int deck_number { get; set; }
    public int unit_id_1 { get; set; }
    public int unit_id_2 { get; set; }
    public int unit_id_3 { get; set; }
    public int unit_id_4 { get; set; }
    public int unit_id_5 { get; set; }
    
    /// <summary>
    /// System.Text.Json deserializes through this constructor, matching parameter names to property
    /// names.
    /// </summary>
    [JsonConstructor]
    public Deck(int deck_number, int unit_id_1, int unit_id_2, int unit_id_3, int unit_id_4, int unit_id_5)
    {
        this.deck_number = deck_number;
        this.unit_id_1 = unit_id_1;
        this.unit_id_2 = unit_id_2;
        this.unit_id_3 = unit_id_3;
        this.unit_id_4 = unit_id_4;
        this.unit_id_5 = unit_id_5;
    }

    /// <summary>
    /// Leaves all five unit ids at 0.
    /// </summary>
    public Deck(int deck_number) => this.deck_number = deck_number;

    public int[] ToArray() => [unit_id_1, unit_id_2, unit_id_3, unit_id_4, unit_id_5];
}
