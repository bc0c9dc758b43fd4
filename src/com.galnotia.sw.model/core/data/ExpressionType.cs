/*
 * Two kinds of query text: PLAIN and LINQ.
 */
namespace com.galnotia.sw.model.core.data
{
    public enum ExpressionType
    {
        PLAIN,
        LINQ
    }
}
