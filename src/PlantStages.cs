// Growth stage of a plant cell (PlantObject.plantStage holds it as a byte).
public enum PlantStages
{
	PLOWED = 0,
	START = 1,
	MIDDLE = 2,
	END = 3,
	ELEVATOR = 4,
	HARVESTED = 5,
	EMPTY = 6,
	WINDROW = 7
}
