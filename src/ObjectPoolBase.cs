using UnityEngine;

/// <summary>
/// A pooled object: ObjectPoolManager hands out only Deactivate ones again. Activate shows the
/// object and Deactivate hides it, as EnemyModel.SetState does for enemies.
/// </summary>
public class ObjectPoolBase : MonoBehaviour
{
	private ObjectPoolState _state = ObjectPoolState.Activate;

	public ObjectPoolState State => _state;

	public void SetState(ObjectPoolState state)
	{
		_state = state;
		switch (state)
		{
		case ObjectPoolState.Activate:
			gameObject.SetActive(true);
			break;
		case ObjectPoolState.Deactivate:
			gameObject.SetActive(false);
			break;
		}
	}
}
