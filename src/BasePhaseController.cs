using UnityEngine;
using System.Collections;

public abstract class BasePhaseController : MonoBehaviour
{
    /// <summary>
    /// Subclasses set this true in StartPhaseActions and false in StopPhaseActions.
    /// </summary>
    protected bool running = false;

    //Called by Enemy Fight Sequence when using this phase
    public abstract IEnumerator StartPhaseActions();

    //Called when the phase ends, OR if the phase has a stop condition
    public abstract IEnumerator StopPhaseActions();
}
