using LitJson;

public class FunctionCtlSystem
{
    // Feature switches of this release ("Language/function_<language>"), null when there is no table.
    public static JsonData m_objLanguageTable
    {
        get { return Singleton<LanguageSystem>.Instance.GetTable("function"); }
    }
}
