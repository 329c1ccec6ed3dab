/// <summary>
/// Card star rating codes; its one member has the explicit value 4.
/// </summary>
public enum CARD_STAR_RAITING
{
    CSR_KARMA = 4,
}
