/*
 * Keeps saved object states for a scene, keyed by name. It also has a component that registers
 * itself as the shared instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SceneState
{
    public Dictionary<string, ObjectState> objects;

    public SceneState()
    {
        objects = new Dictionary<string, ObjectState>();
    }

    public void SetObjectState(string name, ObjectState objSt)
    {
        // Assigning through the indexer replaces any state already stored under the name instead
        // of throwing.
        objects[name] = objSt;
        Debug.Log("Set state of '" + name + "'");
    }

    public void PrintSceneStateObjects()
    {
        foreach(KeyValuePair<string, ObjectState> kv in objects)
        {
            Debug.Log("KEY: " + kv.Key + "\nVALUE: (" + kv.Value.xPosition + ", " + kv.Value.yPosition + ", " + kv.Value.zPosition + "), " + kv.Value.initialState);
        }
    }
}

public class ParentObjectLocator : MonoBehaviour
{
    public static ParentObjectLocator Instance;

	void Awake ()
    {
        Debug.Log("Made New: " + gameObject.name);
        Instance = this;
	}

    void OnDestroy()
    {
        // This check keeps an older instance's destruction from clearing a newer instance's
        // reference.
        if (Instance == this)
        {
            Instance = null;
        }
    }

}
