namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>The groups of a user's stored settings; each is one element under CurrentUser/Settings named after it.</summary>
    public enum SettingType
    {
        GeneralNoteType,
        Favorites,
        FindControlUserBehavior,
        PreferenceSettingBO,
    }
}
