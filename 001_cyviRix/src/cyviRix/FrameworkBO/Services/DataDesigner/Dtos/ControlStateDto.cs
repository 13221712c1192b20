namespace cyviRix.FrameworkBO.Services.DataDesigner.Dtos
{
    /// <summary>
    /// One control's state as the data designer maps it to and from control-state XML.
    /// </summary>
    public class ControlStateDto
    {
    }
}
