/*
 * Base component with virtual Initialize and Die hooks for subclasses to override.
 */
using UnityEngine;

public class GameManaged : MonoBehaviour
{
    public virtual void Initialize() { }
    public virtual void Die() { }
}
