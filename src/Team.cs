using UnityEngine;

/// <summary>
/// Plain per-match data for one side, not a component.
/// </summary>
public class Team
{
    // Team types:
    public enum TeamType { Neutral, Left, Right }

    // Energy to summon new units and use spells
    public float energy;

    // Resources used as score, for units to play cards with -> Grows over time based on strongholds controlled
    public int mana;

    // Team type
    public TeamType teamtype = TeamType.Left;

    public Team(TeamType teamtype)
    {
        // Overrides the Left default set in the field initializer.
        this.teamtype = teamtype;
    }
}
