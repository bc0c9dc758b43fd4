/*
 * Adds nothing to BaseClass; all its members are inherited.
 */
namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxAttribute : BaseClass
    {
    }
}
