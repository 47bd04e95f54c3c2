/*
 * Plain holder of four settable strings: an ID, a URL, and an external name and URL.
 */
namespace FenviRex
{
    public class FlightReport
    {
        public string ID { get; set; }

        public string URL { get; set; }

        public string ExternalName { get; set; }

        public string ExternalURL { get; set; }
    }
}
