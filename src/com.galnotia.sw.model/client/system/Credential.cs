/*
 * A username and password pair, which the test fixture sends to log in.
 */
namespace com.galnotia.sw.model.client.system
{
    public class Credential
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
