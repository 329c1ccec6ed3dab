/// <summary>
/// Lazily creates one shared T on first Instance access, with no locking.
/// </summary>
public class Singleton<T> where T : new()
{
	private static T s_Instance = default(T);
	public static T Instance
	{
		get
		{
			return s_Instance == null ? s_Instance = new T() : s_Instance;
		}
	}
}
