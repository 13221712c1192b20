/*
 * Declares internal saving of zipped bytes, generated CCDA text and response text, with a
 * SaveToFileEnabled flag.
 */
namespace FrameworkBO.Util.DiagnosisOne;

internal interface IFileSaver
{
	bool SaveToFileEnabled { get; }
	void SaveZipContentsToFile(byte[] zipped);
	void SaveGeneratedCcdaToFile(string xmltext, string nameModifier);
	void SaveResponseToFile(string xmltext);
}
