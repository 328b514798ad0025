/// <summary>
/// Plain lazy singleton for classes that are not components: the first use of Instance makes the
/// one instance.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = new T();
			return instance;
		}
	}
}
