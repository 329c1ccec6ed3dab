/// <summary>
/// Shop form type constants as plain ints; TF_NO_BTN_TYPE is 0.
/// </summary>
public static class ShopFormType
{
    public const int TF_NO_BTN_TYPE = 0;
}
