/// <summary>
/// Named states, with Running first, so Running is the enum's default value.
/// </summary>
public enum LevelManagerState
{
    Running,
    SucessPause,
    Waiting,
    Respawning
}
