namespace Evvavex.Core.Model
{
    /// <summary>
    /// The signed-in user as the plugin service returns it from login.
    /// </summary>
    public class User
    {
        public string Token { get; set; }
        public int EmployeeId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// The service's answer to an access code check. is_valid is "True" or "False".
    /// </summary>
    public class AccessCodeResult
    {
        public string is_valid { get; set; }
        public string message { get; set; }
    }
}
