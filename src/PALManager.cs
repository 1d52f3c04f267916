/*
 * Abstract MonoBehaviour base whose empty virtual hooks PAL-hosted managers override.
 */
using UnityEngine;

public abstract class PALManager : MonoBehaviour
{
    public virtual void Initialize() { }
    protected virtual void Update() { }
    protected virtual void OnDestroy() { }
}
