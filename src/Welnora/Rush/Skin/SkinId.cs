namespace Welnora.Rush.Skin
{
    /// <summary>
    /// One character. The int values are serialized in the skin prefabs (SkinItem.skinId, SkinPair
    /// ids) and the names build the "Hero_" text keys, so neither may change.
    /// </summary>
    public enum SkinId
    {
        Droid, Apple, Bottle, Cactus, MagicHat, Rabbit,
        Obama, Putin, Leo, Oscar, Devil, Pope,
        Chimney, Santa, Octopus, Pirate, Musician, Piano,
        Clinton, Trump, Chest, Angel, Alien, Astronaut,
        Queen, Throne, Snowman, XmasTree, CIA, Coffin,
        Castro, Iceberg, DalaiLama, Mermaid, Snorkeler, Titanic,
        Vampire, Chicken, Egg, Death, Doctor, Bride,
        Groom, Nurse, Patient, Ninja, Samurai, Armchair,
        TV, Ballerina, Sumo, Chef, Piggy, Referee,
        SoccerPlayer, Bull, Matador, Shark, KimJongUn, Missile,
        Erdogan, Dan, Goat, Judge, Lawyer, Soldier,
        UncleSam, Burglar, Policeman, Hitler, Stalin, PopStar,
        RockStar, Napoleon, RussianDoll, FrontCow, RearCow, Pushkin,
        Dantes, MonkeyKing, Nezha, Panda
    }
}
