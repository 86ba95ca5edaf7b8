using System;

namespace Evvavex.Core.Events
{
    /// <summary>
    /// Raised through PluginManager.OnLogin once the access code is accepted. IsValidSheet is the
    /// employee type check passed to NotifyLogin; the handler decides IsFirstLogin.
    /// </summary>
    public class FirstLoginEvent : EventArgs
    {
        public FirstLoginEvent(bool isValidSheet)
        {
            IsValidSheet = isValidSheet;
        }

        public bool IsFirstLogin { get; set; }
        public bool IsValidSheet { get; private set; }
    }
}
