namespace Tender.Model.Response
{
    /// <summary>
    /// Reply to login, subscribe and the username/e-mail checks.
    /// </summary>
    public class LoginResponse : Baseclass
    {
        public string Token { get; set; }
        public int UserID { get; set; }
        public int ALUID { get; set; }
        public string FirstName { get; set; }
        /// <summary>
        /// True once the subscription is paid.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
