namespace LorleRix.UIMessages
{
    /// <summary>
    /// Shows or hides the busy indicator of one view, with its text.
    /// </summary>
    public class ActivityMessage
    {
        public bool IsActive { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The login sync is done: the view switches to its tabs.
    /// </summary>
    public class LoginMessage
    {
    }

    /// <summary>
    /// The user logged out: the view switches back to the login control.
    /// </summary>
    public class LogoutMessage
    {
    }

    /// <summary>
    /// The local campaign data changed: views showing it reload.
    /// </summary>
    public class UpdateUIMessage
    {
    }
}
