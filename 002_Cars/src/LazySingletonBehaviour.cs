/// <summary>
/// A singleton component created on first use of Instance.
/// </summary>
public abstract class LazySingletonBehaviour<T> : SingletonBehaviour<T> where T : UnityEngine.MonoBehaviour
{
}
