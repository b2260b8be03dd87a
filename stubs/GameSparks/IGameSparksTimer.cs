// Stands in for GameSparks.Platforms.IGameSparksTimer of the GameSparks Unity SDK (the SDK's timer interface).
namespace GameSparks.Platforms
{
    public interface IGameSparksTimer
    {
    }
}
