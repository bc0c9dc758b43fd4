/*
 * Query text with its ExpressionType, plus a page number and page size.
 */
namespace com.galnotia.sw.model.core.data
{
    public class Expression
    {
        public string ExpressionString { get; set; }

        public ExpressionType Type { get; set; }

        public int Page { get; set; }

        public int PageSize { get; set; }
    }
}
