/*
 * Pairs a file name with the file's raw content bytes.
 */
namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxFile
    {
        public string DataFileName { get; set; }

        public byte[] Data { get; set; }
    }
}
