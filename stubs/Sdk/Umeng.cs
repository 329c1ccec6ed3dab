// Stand-in for the Umeng analytics SDK; records nothing.
public static class Umeng
{
    public static class Analytics
    {
        public static void Event(string eventId)
        {
        }
    }

    public static class GA
    {
        public enum Gender
        {
            Unknown,
            Male,
            Female,
        }

        public static void SetUserInfo(string userId, Gender gender, int age, string platform)
        {
        }

        public static void SetUserLevel(string level)
        {
        }

        public static void FinishLevel(string level)
        {
        }
    }
}
