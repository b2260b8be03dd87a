/*
 * Event delegate for map input, carrying the sender and MapEventArgs like a standard handler.
 */
namespace DG.Input
{
	public delegate void MapEventHandler (object sender, MapEventArgs e);
}
