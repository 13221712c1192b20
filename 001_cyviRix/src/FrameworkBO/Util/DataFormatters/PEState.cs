namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>Which level of the exam tree a visit PE row starts, compared with the row before it.</summary>
    public enum PEState { Undefined, NextParentSystem, NextSystem, NextSymptom, NextDescription }
}
