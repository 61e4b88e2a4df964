/*
 * Holds version info: a numeric code and client id, a display name, a description and a download
 * address.
 */
namespace DorreTor.api
{
    public class ApiVersion:Api
    {
        public int version_code { get; set; }

        public string version_name { get; set; }

        public int client_id { get; set; }

        public string descripation { get; set; }

        public string download { get; set; }
    }
}
