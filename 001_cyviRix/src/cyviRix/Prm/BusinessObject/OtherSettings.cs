namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The named switches of a user's OtherSettings, each with the value used when the user has none.</summary>
    public class OtherSettings
    {
        public static readonly Setting<bool> AllowImperialUnitsInPrescription = new Setting<bool>("AllowImperialUnitsInPrescription", true);
        public static readonly Setting<bool> HCCCategoryValue = new Setting<bool>("HCCCategoryValue", false);

        /// <summary>One setting: the attribute name and its default.</summary>
        public class Setting<T>
        {
            public Setting(string name, T defaultValue)
            {
                Name = name;
                DefaultValue = defaultValue;
            }

            public string Name { get; private set; }
            public T DefaultValue { get; private set; }
        }
    }
}
