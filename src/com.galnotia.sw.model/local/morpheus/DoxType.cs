/*
 * Declares no members beyond those inherited from BaseClass.
 */
namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxType : BaseClass
    {
    }
}
