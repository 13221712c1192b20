namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    /// <summary>
    /// Reads a medical device's data from the device registry's XML and from the UDI parse result's XML.
    /// </summary>
    public interface CyviRixlDeviceXmlExtractor
    {
        /// <summary>The device's names, safety flags, company and model from the device registry XML.</summary>
        MedicalDeviceData GetMedicalDeviceData(string deviceXml);

        /// <summary>The identifier, lot, serial and dates parsed from the unique device identifier.</summary>
        MedicalDeviceUniqueDeviceData GetMedicalDeviceUniqueDeviceData(string uniqueDeviceXml);
    }
}
