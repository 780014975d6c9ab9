namespace RalviDor.Subscribe2FENBETEC
{
    /// <summary>
    /// The window that hosts a subscription view. The view reports through it whether its input is
    /// valid and asks it to move the focus to the right button.
    /// </summary>
    public interface ISetupController
    {
        void DataValidChanged(bool bValid);
        void SetButtonFocus();
    }
}
