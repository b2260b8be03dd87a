/// <summary>
/// Building categories; several names alias one value, so MainHouse, Resource and Stronghold (0)
/// cannot be told apart at run time.
/// </summary>
public enum BuildingCategory
{
	None = -1,
	Stronghold = 0,
	MainHouse = Stronghold,
	Resource = Stronghold,
	Bastion = 1,
	Military = Bastion,
	Storage = 2,
	ResourceBuilding = Storage,
	HoardingPlace = Storage,
	Workshop = 3,
	CollectorHouse = Workshop,
	Tower = 4,
	HouseBuilding = 5,
	Stable = HouseBuilding,
	AntiMagic = 6,
	Academy = 7,
	Wall = 8,
	Hatchery = 9
}
