namespace Splash
{
    public enum VictoryEntry
    {
        REMATCH = 0,    //Current stage, current chara selection
        LEVEL_SELECT,   //Level select, current chara selection
        CHARA_SELECT,   //Current stage, character select
        LENGTH          //Length of this structure, used for for loops
    }
}
