/// <summary>
/// Card type numbers as plain ints, for the places that take an int cardtype or gifttype
/// (CardInfo's constructor, GiftInfo): 0 character (unit), 1 upgrade (equipment), 2 spell.
/// </summary>
public static class CardType
{
    public const int Character = 0, Upgrade = 1, Spell = 2;
}
