namespace Evvavex.Core.JSON
{
    /// <summary>
    /// A do-not-contact entry as the plugin service sends it and the DNC sheet shows it.
    /// </summary>
    public class JsonDnc
    {
        public string contact_name { get; set; }
        public string company_name { get; set; }
        public string email { get; set; }
        public string website { get; set; }
        public string website_domain { get; set; }
    }
}
