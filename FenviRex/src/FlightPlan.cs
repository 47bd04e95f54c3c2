/*
 * A flight route that also keeps the path of its plan file.
 */
namespace FenviRex
{
	public class FlightPlan : FlightRoute
	{
		public string FileName { get; set; }
	}
}
