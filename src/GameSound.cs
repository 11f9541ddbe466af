/// <summary>
/// Names the sound effects the game can play for taps, pickups, pipes, falls, hits and steps.
/// </summary>
public enum GameSound
{
    ButtonTap,
    Reverse,
    GemCollect,
    HeroFall,
    EnterPipe,
    ExitPipe,
    SliderCollect,
    Hit,
    Step
}
