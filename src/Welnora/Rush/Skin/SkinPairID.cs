namespace Welnora.Rush.Skin
{
    /// <summary>
    /// One hero/enemy pair, named after its two skins. The names are saved in "SkinPairsData" and
    /// are the keys of the "Heroes" settings; the int value is saved in "CurrentSkin".
    /// </summary>
    public enum SkinPairID
    {
        DroidApple, BottleCactus, MagicHatRabbit, PutinObama, LeoOscar,
        DevilAngel, PopeDalaiLama, ChimneySanta, OctopusMermaid, PirateChest,
        MusicianPiano, TrumpClinton, AlienAstronaut, QueenThrone, SnowmanXmasTree,
        CastroCIA, IcebergTitanic, VampireCoffin, ChickenEgg, DeathDoctor,
        BrideGroom, NursePatient, NinjaSamurai, ArmchairTV, BallerinaSumo,
        ChefPiggy, RefereeSoccerPlayer, BullMatador, SnorkelerShark, KimJongUnMissile,
        ErdoganGoat, JudgeLawyer, SoldierUncleSam, BurglarPoliceman, HitlerStalin,
        PopStarRockStar, NapoleonRussianDoll, FrontCowRearCow, PushkinDantes, MonkeyKingNezha,
        DanPanda
    }
}
