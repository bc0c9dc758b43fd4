/*
 * Carries a file description and a flag for PDF conversion.
 */
namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxInput
    {
        public string DataFileDescription { get; set; }

        public bool ConvertDataFileInPdf { get; set; }
    }
}
