/// <summary>
/// Card race codes with explicit values that are not consecutive (1, 4).
/// </summary>
public enum CARD_RACE
{
    CR_LIANJUN = 1,
    CR_PAOGUN = 4,
}
