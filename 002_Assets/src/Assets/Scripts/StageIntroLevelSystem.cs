// The level of the opponent of a stage's level, as the stage window shows it.
public class StageIntroLevelSystem : Singleton<StageIntroLevelSystem>
{
    public string GetIntroLevel(string strStageID, int n32Index)
    {
        MapDataBase.Level level = Singleton<MapDataBase>.Instance.GetStageData(strStageID).GetLevel(n32Index);
        return level == null ? string.Empty : level.HeroLevel.ToString();
    }
}
