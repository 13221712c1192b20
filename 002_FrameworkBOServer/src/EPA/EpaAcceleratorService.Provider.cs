using AppService.Core.Models.EPA;
using AppService.Frameworks.Validation;

namespace FrameworkBO.Server.EPA
{
    public partial class EpaAcceleratorService
    {
        /// <summary>
        /// Provider mode: the user picks the providers in the accelerator, so the answer is the saved provider list.
        /// </summary>
        private CommandResult<InitEpaAcceleratorDto> LoadProvider(InitEpaAcceleratorDto initEpaAcceleratorDto)
        {
            return CommandResult.Success(initEpaAcceleratorDto);
        }
    }
}
