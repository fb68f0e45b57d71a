/// <summary>
/// Values of CardInfo.cardtype: 0 character (unit), 1 upgrade (equipment), 2 spell.
/// </summary>
public static class CardType
{
    public const int Character = 0, Upgrade = 1, Spell = 2;
}
