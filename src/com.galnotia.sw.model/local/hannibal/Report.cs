/*
 * Declares no members of its own; everything comes from BaseClass.
 */
namespace com.galnotia.sw.model.local.hannibal
{
    public class Report : BaseClass
    {
    }
}
