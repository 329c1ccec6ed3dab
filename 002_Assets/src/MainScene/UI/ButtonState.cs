/// <summary>
/// Button results; Cancel is 0, the same number as MessageBox.ButtonOperation.Cancel.
/// </summary>
public enum ButtonState
{
    Cancel = 0,
    RightButton = 1,
    LeftButton = 2,
    Destroyed = 3,
}
