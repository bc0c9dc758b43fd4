/*
 * Adds nothing to BaseClass; it only gives the Guid Id a type.
 */
namespace com.galnotia.sw.model.core.system
{
    public class ItemIndex : BaseClass
    {
    }
}
