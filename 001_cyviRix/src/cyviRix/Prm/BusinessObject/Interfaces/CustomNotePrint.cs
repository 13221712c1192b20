namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>The custom note print groups of the user's settings, by element name.</summary>
    public static class CustomNotePrint
    {
        public const string DemographicsNotePrint = "Patient";
    }
}
