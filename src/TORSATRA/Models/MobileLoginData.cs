namespace TORSATRA.Models
{
    /// <summary>
    /// The mobile session that a Token header stands for, as the hub caches it.
    /// </summary>
    public class MobileLoginData
    {
        public string Token { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public bool login { get; set; }
    }
}
