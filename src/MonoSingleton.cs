using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// Lazy lookup: uses an existing scene object if one is found, otherwise creates a GameObject
	/// named after T. Never returns null.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(T)) as T;
			}
			if (instance == null)
			{
				var gameObject = new GameObject(typeof(T).ToString());
				instance = gameObject.AddComponent(typeof(T)) as T;
			}


			return instance;
		}
	}

	/// <summary>
	/// A second copy destroys its own GameObject; the copy that Instance already found is kept.
	/// Overrides must call base to keep this rule.
	/// </summary>
	public virtual void Awake()
	{
		if (instance != null && instance != this)
			{
			Debug.Log("InstanceNotNull : " + gameObject.name);
			Destroy(gameObject);
			//이미 씬에 싱글톤이 존재한다면, 중복되게 생성된 자신을 파괴.
			
		}
		//자신이 씬에서 유일하다면, 초기화
		if (instance == null)
			{
				instance = FindObjectOfType(typeof(T)) as T;
			}
		if (instance == null)
		{
			var gameObject = new GameObject(typeof(T).ToString());
			instance = gameObject.AddComponent(typeof(T)) as T;
		}
	}

	public void Start()
	{

	}
}
