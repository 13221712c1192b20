namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    /// <summary>The prior-authorization portal's answer to a token request: the token, or why there is none.</summary>
    public class EPAAuthTokenMessage
    {
        public string Token { get; set; }

        public string ErrorMessage { get; set; }
    }
}
