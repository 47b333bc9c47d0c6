/*
 * Saves and restores an object's position, two state flags and an NPC path position. On waking,
 * the component looks up its saved state by name and moves the object there, or starts a fresh
 * alive state. GetState refreshes the fields before returning.
 */
using UnityEngine;

[System.Serializable]
public class ObjectState
{
    public float xPosition;
    public float yPosition;
    public float zPosition;
    public bool initialState;
    public bool secondaryState;
    public float npcPathPosition;

    public ObjectState()
    {
        xPosition = 0;
        yPosition = 0;
        zPosition = 0;
        // The defaults mark the object alive: initialState is true and secondaryState is false.
        initialState = true;
        secondaryState = false;
    }

    public ObjectState(Vector3 pos, bool initSt, bool secoSt)
    {
        SetPosition(pos);
        initialState = initSt;
        secondaryState = secoSt;
    }

    public void SetPosition(Vector3 pos)
    {
        xPosition = pos.x;
        yPosition = pos.y;
        zPosition = pos.z;
    }

    public Vector3 GetPosition()
    {
        return new Vector3(xPosition, yPosition, zPosition);
    }
}


public class SerializedObject : MonoBehaviour
{
    public ObjectState state;

    void Awake()
    {
        ObjectState curState;
        // The lookup is by GameObject name, so two objects with the same name share one saved
        // entry.
        if(Game.current.currentSceneState.objects.TryGetValue(name, out curState))
        {
            Debug.Log(name + " read in state: " + curState.GetPosition());
            // ObjectState is a class, so the component holds the same instance the scene state
            // stores.
            state = curState;
            UpdateFromState();
        }else
        {
            state = new ObjectState(transform.position, true, false);
        }
    }

    public ObjectState GetState()
    {
        state.SetPosition(transform.position);
        if(GetComponent<NPCMovement>())
        {
            state.npcPathPosition = GetComponent<NPCMovement>().currentPathPosition;
        }
        return state;
    }

    void UpdateFromState()
    {
        transform.position = state.GetPosition();
    }

}
