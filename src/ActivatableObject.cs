/*
 * Keeps an on/off state for a Unity object, mirrors it into the Animator's "Active" bool, sends
 * Activate or Deactivate messages to the GameObject's components, and passes the change on to
 * linked objects. Start applies the inspector-set isActive once.
 */
using UnityEngine;
using System.Collections.Generic;
public class ActivatableObject : MonoBehaviour {
	
	private Animator animator;

	public ActivatableObject[] linkedActiveObjects;
	public bool activateOnLight;
	public bool isActive;

	public List<ActivatableObject> prereqActiveObjects = new List<ActivatableObject>();

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void Start()
	{
		if (isActive) {
			TryActivate();
		}
		else {
			TryDeactivate();
		}
	}

	/// <summary>
	/// Light-driven calls do nothing unless activateOnLight is set.
	/// </summary>
	public void TryLightActivate(Directions activationDirection = Directions.None)
	{
		if (activateOnLight)
		{
			TryActivate(activationDirection);
		}
	}

	public void TryLightDeactivate()
	{
		if (activateOnLight)
		{
			TryDeactivate();
		}
	}
	
	public void TryActivate(Directions activationDirection = Directions.None)
	{
		if (prereqActiveObjects.Count == 0)
		{
			isActive = true;
			if (animator)
				animator.SetBool("Active",true);
			SendMessage("Activate",activationDirection,SendMessageOptions.DontRequireReceiver);
			if (linkedActiveObjects != null) {
				// Linked objects are called without a direction, so each still checks its own
				// prerequisites.
				foreach (ActivatableObject a in linkedActiveObjects)
					a.TryActivate();
			}

		}
		else
		{
			// isActive ends true only if every prerequisite is active: for [active, inactive,
			// active] the loop stops at the second and isActive stays false.
			foreach(ActivatableObject ao in prereqActiveObjects)
			{
				isActive = ao.isActive;
				if (!isActive)
					break;
			}
			if (isActive) {
				if (animator)
					animator.SetBool("Active",true);
				SendMessage("Activate",activationDirection,SendMessageOptions.DontRequireReceiver);
				if (linkedActiveObjects != null) {
					foreach (ActivatableObject a in linkedActiveObjects)
						a.TryActivate();
				}
			}
		}

	}

	public void TryDeactivate()
	{
		// Deactivation ignores prerequisites and always cascades to linked objects.
		isActive = false;

		if (animator)
			animator.SetBool("Active",false);

		SendMessage("Deactivate",SendMessageOptions.DontRequireReceiver);

		if (linkedActiveObjects != null) {
			foreach (ActivatableObject a in linkedActiveObjects)
				a.TryDeactivate();
		}
	}
}
