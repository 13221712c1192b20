namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer when it created an entity: the new entity's id.
    /// </summary>
    public class NewEntityResponse : PollBaseResponse
    {
        public string Id { get; set; }
    }
}
