// How a tool hitches to a vehicle (FarmVehicle.connectionTypes); a tool attaches when both share a type.
public enum FarmVehicleConnectionType
{
	DEFAULT,
	TRAILER,
	THREE_POINT,
	HEADER
}
