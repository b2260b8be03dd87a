// Stands in for GameSparksSettings of the GameSparks Unity SDK: the game's keys and build flags, kept for the run.
public static class GameSparksSettings
{
    public static string ApiKey { get; set; }

    public static string ApiSecret { get; set; }

    public static bool DebugBuild { get; set; }

    public static bool PreviewBuild { get; set; }
}
