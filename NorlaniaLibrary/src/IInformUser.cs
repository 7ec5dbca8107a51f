namespace Norlania.Library
{
    /// <summary>
    /// A message to the user about a running job, such as Norlania.GUI's OnTopProgressMessage.
    /// </summary>
    public interface IInformUser
    {
        string Text { get; set; }
        void Show();
        void Hide();
    }
}
