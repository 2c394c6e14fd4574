/// <summary>
/// Named states of a play scenario, from None through toy selection and per-toy steps to Over, with
/// explicit numbers for most entries.
/// </summary>
public enum ScenarioState
{
    None,
    Start,
    CameraCloseTo,
    ToysFlyIn,
    SelectToys,
    Balloon = 41,
    Bear = 42,
    BuildingBlock = 43,
    MusicToy = 44,
    SelectBuildingBlock = 431,
    PlayToy = 5,
    BalloonClear = 511,
    BalloonAirInflation = 512,
    BearClearAsh = 521,
    BearClearGarbage = 522,
    BearCarding = 523,
    CombinBuildingBlock = 531,
    CombinMusicToy = 641,
    Over = 6
}
