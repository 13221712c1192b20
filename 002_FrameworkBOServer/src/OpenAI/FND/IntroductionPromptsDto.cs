/*
 * Carries an introduction prompt and its JSON-form variant for one transcription language.
 */
using AppService.Core.Models.ValvivexAI;

namespace FrameworkBO.Server.OpenAI.FND
{
    public class IntroductionPromptsDto
    {
        public TranscriptionLanguageType TranscriptionLanguage { get; set; }

        public string IntroductionPrompt { get; set; }

        public string JsonIntroductionPrompt { get; set; }
    }
}
