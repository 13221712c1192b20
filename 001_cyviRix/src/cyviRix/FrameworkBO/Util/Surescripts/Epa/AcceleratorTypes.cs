/*
 * Accelerator kinds: None is 0, then ePA is 1 and Worklist is 2.
 */
namespace cyviRix.FrameworkBO.Util.Surescripts.Epa
{
    public enum AcceleratorTypes
    {
        None = 0
        , ePA = 1
        , Worklist = 2
    }

}
