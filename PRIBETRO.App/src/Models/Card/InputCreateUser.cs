namespace PRIBETRO.App.Models.Card
{
    /// <summary>
    /// What the card holder typed for the new user, with the card it came with (Identifier).
    /// </summary>
    public class InputCreateUser
    {
        public string SocialSecurity { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string PasswordConfirm { get; set; }
        public string Cellphone { get; set; }
        public string Mail { get; set; }
        public string Name { get; set; }
        public string Identifier { get; set; }
    }
}
